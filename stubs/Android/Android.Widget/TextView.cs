// Stands in for Mono.Android's Android.Widget text views: TextView keeps its text and styling and raises
// TextChanged whenever its text changes (programmatic or typed); EditText takes typed text (host hook Type(text)
// sets the text as the keyboard does, only while a key listener is set); Button; AutoCompleteTextView offers
// suggestions from its adapter.
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        private string _text = "";
        private ColorStateList _textColors = ColorStateList.ValueOf(new Color(unchecked((int)0xde000000)));

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null) return;
            var text = Attr("text");
            if (text != null) _text = LayoutInflater.ResolveText(context, text) ?? "";
            var hint = Attr("hint");
            if (hint != null) Hint = LayoutInflater.ResolveText(context, hint);
            var gravity = Attr("gravity");
            if (gravity != null) Gravity = ViewGroup.ParseGravity(gravity);
            if (int.TryParse(Attr("maxLines"), out var maxLines)) MaxLines = maxLines;
            var textSize = Attr("textSize");
            if (textSize != null) TextSize = Resources.ToPixels(Android.Runtime.ResourceIdManager.ResolveValue(textSize));
            // Only the exact value "bold" is read here, so "italic" or "bold|italic" leave the
            // typeface unset, whereas Android applies every style flag given.
            if (Attr("textStyle") == "bold") Typeface = Typeface.Create(Typeface.Default, TypefaceStyle.Bold);
            var inputType = Attr("inputType");
            if (inputType != null) InputType = (InputTypes)inputType.Split('|').Sum(t => t switch
            {
                "text" => 0x1, "number" => 0x2, "textUri" => 0x11, "textEmailAddress" => 0x21, "textPassword" => 0x81,
                "textMultiLine" => 0x20001, _ => 0
            });
        }

        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public virtual string Text
        {
            get => _text;
            set
            {
                var old = _text;
                _text = value ?? "";
                // Raised only when the new text differs from the old, whereas Android's setText
                // notifies text watchers even when the same text is set again.
                if (old != _text) TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            }
        }

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public InputTypes InputType { get; set; }

        public IKeyListener KeyListener { get; set; }

        public TextUtils.TruncateAt Ellipsize { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public Typeface Typeface { get; set; }

        public int CurrentTextColor => _textColors.DefaultColor;

        public ColorStateList HintTextColors { get; private set; }

        /// <summary>The text size in pixels.</summary>
        public float TextSize { get; private set; } = 14 * Resources.App.DisplayMetrics.ScaledDensity;

        public bool AllCaps { get; private set; }
        public int MaxLines { get; private set; } = int.MaxValue;
        public int MinHeight { get; private set; }
        public int MinWidth { get; private set; }
        public bool TextIsSelectable { get; private set; }
        public int TextAppearance { get; private set; }

        /// <summary>The left, top, right and bottom compound drawables.</summary>
        public Drawable[] CompoundDrawables { get; private set; } = new Drawable[4];

        public void SetTextColor(Color color) { _textColors = ColorStateList.ValueOf(color); }

        public void SetTextColor(ColorStateList colors) { _textColors = colors; }

        public void SetHintTextColor(Color color) { HintTextColors = ColorStateList.ValueOf(color); }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Resources.DisplayMetrics;
            TextSize = unit switch
            {
                ComplexUnitType.Px => size,
                ComplexUnitType.Dip => size * metrics.Density,
                _ => size * metrics.ScaledDensity
            };
        }

        public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = Typeface.Create(tf ?? Typeface.Default, style); }

        public void SetAllCaps(bool allCaps) { AllCaps = allCaps; }

        public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; }

        public void SetMaxLines(int maxLines) { MaxLines = maxLines; }

        /// <summary>
        /// Only MaxLines is set here, whereas Android's setLines sets both the minimum and the
        /// maximum line count to the given number.
        /// </summary>
        public void SetLines(int lines) { MaxLines = lines; }

        /// <summary>
        /// Only MinHeight is set here, whereas Android's setHeight makes the view exactly this many
        /// pixels tall by fixing both its minimum and maximum height.
        /// </summary>
        public void SetHeight(int pixels) { MinHeight = pixels; }

        public void SetMinHeight(int minPixels) { MinHeight = minPixels; }

        public void SetMinWidth(int minPixels) { MinWidth = minPixels; }

        /// <summary>
        /// The flag is ignored in this stub, whereas Android's TextView lets its text run past the
        /// view's width and scroll rather than wrap.
        /// </summary>
        public void SetHorizontallyScrolling(bool whether) { }

        /// <summary>
        /// The flag is ignored in this stub, whereas Android's TextView adds or removes the extra
        /// top and bottom padding for accents and descenders.
        /// </summary>
        public void SetIncludeFontPadding(bool includepad) { }

        public void SetTextIsSelectable(bool selectable) { TextIsSelectable = selectable; }

        public void SetTextAppearance(int resId) { TextAppearance = resId; }

        /// <summary>
        /// Only the resource id is stored here, whereas Android applies the style's text color,
        /// size, typeface and other attributes to the view.
        /// </summary>
        public void SetTextAppearance(Context context, int resId) { TextAppearance = resId; }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new[] { left, top, right, bottom };
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            Drawable Get(int id) => id == 0 ? null : Resources.GetDrawable(id);
            CompoundDrawables = new[] { Get(left), Get(top), Get(right), Get(bottom) };
        }

        /// <summary>Measures as one line of text per line (the width at 0.5 em a character): enough for layouts that
        /// size to their content.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var lines = Math.Max(1, Math.Min(MaxLines, (Text ?? "").Split('\n').Length));
            var longest = (Text ?? "").Split('\n').Max(l => l.Length);
            var width = (int)(longest * TextSize * 0.5f) + PaddingLeft + PaddingRight;
            var height = (int)(lines * TextSize * 1.2f) + PaddingTop + PaddingBottom;
            SetMeasuredDimension(
                ViewGroup.ResolveSize(Math.Max(width, Math.Max(MinWidth, MinimumWidth)), widthMeasureSpec),
                ViewGroup.ResolveSize(Math.Max(height, Math.Max(MinHeight, MinimumHeight)), heightMeasureSpec));
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { KeyListener = new TextKeyListener(); }

        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { KeyListener = new TextKeyListener(); }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { KeyListener = new TextKeyListener(); }

        protected EditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { KeyListener = new TextKeyListener(); }

        /// <summary>Host hook: the user types this text in place of the current text (refused while the view is
        /// disabled or has no key listener, as a read-only field refuses keys).</summary>
        public bool Type(string text)
        {
            if (!Enabled || KeyListener == null) return false;
            Text = text;
            return true;
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; Focusable = true; }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; Focusable = true; }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Clickable = true; Focusable = true; }

        protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class AutoCompleteTextView : EditText
    {
        public AutoCompleteTextView(Context context) : base(context) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public AutoCompleteTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected AutoCompleteTextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public IListAdapter Adapter { get; set; }

        public int Threshold { get; set; } = 2;

        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;

        /// <summary>Puts a picked suggestion's text into the field.</summary>
        protected virtual void ReplaceText(Java.Lang.ICharSequence text) => Text = text.ToString();

        /// <summary>Host hook: the user picks suggestion <paramref name="position"/> of the adapter: the text becomes the
        /// suggestion's (a cursor adapter's ConvertToStringFormatted; see ReplaceText), then ItemClick is raised.</summary>
        public void PerformCompletion(int position)
        {
            var text = Adapter is AndroidX.CursorAdapter.Widget.CursorAdapter cursorAdapter && cursorAdapter.Cursor?.MoveToPosition(position) == true
                ? cursorAdapter.ConvertToStringFormatted(cursorAdapter.Cursor)?.ToString()
                : Adapter?.GetItem(position)?.ToString();
            if (text != null) ReplaceText(new Java.Lang.String(text));
            var view = Adapter?.GetView(position, null, null);
            ItemClick?.Invoke(this, new AdapterView.ItemClickEventArgs(null, view, position, Adapter?.GetItemId(position) ?? position));
        }
    }
}
