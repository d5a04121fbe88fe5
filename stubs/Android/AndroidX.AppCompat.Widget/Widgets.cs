// Stands in for AndroidX AppCompat's widgets the app uses: AppCompatCheckBox, AppCompatSpinner and SearchView (a
// query text field, id search_src_text, that raises QueryTextChange as it changes; suggestions from a cursor adapter,
// a picked one raises SuggestionClick).
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;
using AndroidX.CursorAdapter.Widget;

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }

        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AppCompatCheckBox(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public ColorStateList SupportButtonTintList
        {
            get => ButtonTintList;
            set => ButtonTintList = value;
        }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context) : base(context) { }

        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AppCompatSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AppCompatSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class SearchView : LinearLayout
    {
        private readonly AutoCompleteTextView _query;

        public SearchView(Context context) : this(context, null) { }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _query = new SearchAutoComplete(context) { Id = Android.Runtime.ResourceIdManager.GetOrCreateId("id", "search_src_text") };
            // A tapped suggestion goes to SuggestionClick, as Android's SearchView does.
            _query.ItemClick += (s, e) => PerformSuggestionClick(e.Position);
            _query.TextChanged += (s, e) =>
            {
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, _query.Text));
                // The suggestions adapter reaches the query field only here, on the next text
                // change, whereas AppCompat's SearchView hands a new suggestions adapter to the
                // field at once.
                _query.Adapter = SuggestionsAdapter;
            };
            AddView(_query);
        }

        public AndroidX.CursorAdapter.Widget.CursorAdapter SuggestionsAdapter { get; set; }

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<SuggestionClickEventArgs> SuggestionClick;

        public void SetQuery(string query, bool submit)
        {
            _query.Text = query;
            // A submit here raises QueryTextSubmit even for an empty query, while AppCompat's
            // SearchView submits only a non-empty one.
            if (submit) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, query));
        }

        /// <summary>The user taps suggestion <paramref name="position"/>; without a handler that takes it, the query
        /// becomes the suggestion's text.</summary>
        private bool PerformSuggestionClick(int position)
        {
            var args = new SuggestionClickEventArgs(false, position);
            SuggestionClick?.Invoke(this, args);
            if (args.Handled) return true;
            var cursor = SuggestionsAdapter?.Cursor;
            // An unhandled tap only sets the query to the suggestion's text, without submitting,
            // where AppCompat's SearchView launches the suggestion's intent and closes the list.
            if (cursor != null && cursor.MoveToPosition(position)) SetQuery(SuggestionsAdapter.ConvertToStringFormatted(cursor)?.ToString(), false);
            return false;
        }

        /// <summary>The query field: a picked suggestion leaves its text as it is.</summary>
        public class SearchAutoComplete : AutoCompleteTextView
        {
            public SearchAutoComplete(Context context) : base(context) { }

            protected override void ReplaceText(Java.Lang.ICharSequence text) { }
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText)
            {
                Handled = handled;
                NewText = newText;
            }

            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query)
            {
                Handled = handled;
                Query = query;
            }

            public bool Handled { get; set; }
            public string Query { get; }
        }

        public class SuggestionClickEventArgs : EventArgs
        {
            public SuggestionClickEventArgs(bool handled, int position)
            {
                Handled = handled;
                Position = position;
            }

            public bool Handled { get; set; }
            public int Position { get; }
        }
    }
}
