/*
 * Feeds a list of strings into an Android auto-complete drop-down by wrapping them in an in-memory
 * cursor. SetItems builds a SuggestionsCursor with one row per string and swaps it into the
 * adapter. The adapter shows the suggestion-text column in the platform's one-line drop-down item.
 * ConvertToStringFormatted returns that same text when a suggestion is picked.
 */
namespace XCalendarApp.Native.Droid.Util {
    using System.Collections.Generic;
    using Android.App;
    using Android.Content;
    using Android.Database;
    using AndroidX.CursorAdapter.Widget;
    using Java.Lang;
    using String = System.String;

    public class AutoCompleteSuggestionsAdapter : SimpleCursorAdapter {

        public AutoCompleteSuggestionsAdapter(Context context) : base(context, Android.Resource.Layout.SimpleDropDownItem1Line, null, new string[] { SearchManager.SuggestColumnText1 }, new int[] { Android.Resource.Id.Text1 }, 0) {
        }

        public void SetItems(List<string> items) {
            SuggestionsCursor cursor = new SuggestionsCursor(items);
            // ChangeCursor also closes the previous cursor.
            ChangeCursor(cursor);
        }

        public override ICharSequence ConvertToStringFormatted(ICursor cursor) {
            // Column 1 is the suggestion text, since column 0 is _id.
            return new Java.Lang.String(cursor.GetString(1));
        }

        public class SuggestionsCursor : MatrixCursor {
            /// <summary>
            /// CursorAdapter requires an _id column, so each row carries its list index as the id.
            /// </summary>
            private static string[] sAutocompleteColNames = new string[] { "_id", SearchManager.SuggestColumnText1 };

            private List<string> suggestions;

            public SuggestionsCursor(List<string> suggestions) : base(sAutocompleteColNames) {
                this.suggestions = suggestions;

                for(int i = 0; i < suggestions.Count; i++) {
                    Java.Lang.Object[] records = new Java.Lang.Object[] { i, suggestions[i] };
                    AddRow(records);
                }
            }
        }
    }
}
