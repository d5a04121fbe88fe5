// Stands in for AndroidX CursorAdapter's CursorAdapter and SimpleCursorAdapter: rows of a cursor shown through a
// layout whose views (to) get the texts of the cursor's columns (from).
using Android.Content;
using Android.Database;
using Android.Views;
using Android.Widget;

namespace AndroidX.CursorAdapter.Widget
{
    public abstract class CursorAdapter : BaseAdapter
    {
        protected CursorAdapter(Context context, ICursor c, int flags)
        {
            Context = context;
            Cursor = c;
        }

        protected Context Context { get; }

        public ICursor Cursor { get; private set; }

        public override int Count => Cursor?.Count ?? 0;

        public override Java.Lang.Object GetItem(int position) => Cursor != null && Cursor.MoveToPosition(position) ? Cursor as Java.Lang.Object : null;

        public override long GetItemId(int position)
        {
            if (Cursor == null || !Cursor.MoveToPosition(position)) return 0;
            var column = Cursor.GetColumnIndex("_id");
            // A cursor without an _id column gives the position as the id, while AndroidX's
            // CursorAdapter requires that column and throws when the cursor lacks it.
            return column < 0 ? position : Cursor.GetLong(column);
        }

        /// <summary>Replaces the cursor (the old one is closed) and tells the observers.</summary>
        public void ChangeCursor(ICursor cursor)
        {
            var old = Cursor;
            Cursor = cursor;
            if (old != null && old != cursor) old.Close();
            NotifyDataSetChanged();
        }

        public virtual Java.Lang.ICharSequence ConvertToStringFormatted(ICursor cursor) => cursor == null ? new Java.Lang.String("") : new Java.Lang.String(cursor.ToString());

        public abstract View NewView(Context context, ICursor cursor, ViewGroup parent);

        public abstract void BindView(View view, Context context, ICursor cursor);

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (Cursor == null || !Cursor.MoveToPosition(position)) throw new Java.Lang.IllegalStateException("couldn't move cursor to position " + position);
            var view = convertView ?? NewView(Context, Cursor, parent);
            BindView(view, Context, Cursor);
            return view;
        }
    }

    public class SimpleCursorAdapter : CursorAdapter
    {
        private readonly int _layout;
        private readonly string[] _from;
        private readonly int[] _to;

        public SimpleCursorAdapter(Context context, int layout, ICursor c, string[] from, int[] to, int flags) : base(context, c, flags)
        {
            _layout = layout;
            _from = from;
            _to = to;
        }

        public override View NewView(Context context, ICursor cursor, ViewGroup parent) => LayoutInflater.From(context).Inflate(_layout, parent, false);

        public override void BindView(View view, Context context, ICursor cursor)
        {
            for (int i = 0; i < _to.Length; i++)
            {
                // Only TextView targets are filled and any other view is skipped, where AndroidX's
                // SimpleCursorAdapter also sets ImageViews and throws for any other view type.
                if (view.FindViewById(_to[i]) is TextView text) text.Text = cursor.GetString(cursor.GetColumnIndex(_from[i])) ?? "";
            }
        }
    }
}
