// Stands in for Mono.Android's Android.Database: cursors over rows of values (MatrixCursor holds its rows in
// memory) and the data-set observers adapters notify.
namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        int Position { get; }
        bool IsClosed { get; }
        string[] GetColumnNames();
        int GetColumnIndex(string columnName);
        string GetString(int columnIndex);
        long GetLong(int columnIndex);
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToPosition(int position);
        void Close();
    }

    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] _columns;
        private readonly List<object[]> _rows = new List<object[]>();

        public MatrixCursor(string[] columnNames) { _columns = columnNames; }

        public int Count => _rows.Count;
        public int Position { get; private set; } = -1;
        public bool IsClosed { get; private set; }

        public void AddRow(Java.Lang.Object[] columnValues)
        {
            if (columnValues.Length != _columns.Length) throw new ArgumentException("columnNames.length = " + _columns.Length + ", columnValues.length = " + columnValues.Length);
            _rows.Add(columnValues.Cast<object>().ToArray());
        }

        public string[] GetColumnNames() => _columns;

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        private object Value(int columnIndex)
        {
            if (Position < 0 || Position >= _rows.Count) throw new IndexOutOfRangeException("Index " + Position + " requested, with a size of " + _rows.Count);
            return _rows[Position][columnIndex];
        }

        public string GetString(int columnIndex) => Value(columnIndex)?.ToString();

        /// <summary>
        /// A null value throws here; Android's MatrixCursor gives 0.
        /// </summary>
        public long GetLong(int columnIndex) => long.Parse(GetString(columnIndex), System.Globalization.CultureInfo.InvariantCulture);

        public bool MoveToPosition(int position)
        {
            Position = Math.Max(-1, Math.Min(position, _rows.Count));
            return Position >= 0 && Position < _rows.Count;
        }

        public bool MoveToFirst() => MoveToPosition(0);

        public bool MoveToNext() => MoveToPosition(Position + 1);

        public void Close() { IsClosed = true; }
    }

    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}
