// Stands in for AndroidX GridLayout: children placed in rows and columns by their row/column specs (from code or
// from app:layout_row / layout_column / layout_rowSpan / layout_columnSpan / layout_*Weight in layout files).
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.GridLayout.Widget
{
    public class GridLayout : ViewGroup
    {
        public static readonly Alignment FillAlignment = new Alignment("FILL");

        public GridLayout(Context context) : base(context) { }

        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // A missing or unreadable app:columnCount gives 1 here, so children without a position
            // go one per row, and app:orientation is not read; the real GridLayout leaves the
            // count undefined by default and can also place children column by column.
            ColumnCount = int.TryParse((attrs as XmlAttributeSet)?.GetApp("columnCount"), out var columns) ? columns : 1;
        }

        public int ColumnCount { get; set; } = 1;

        public static Spec InvokeSpec(int start, int size, Alignment alignment, float weight) => new Spec(start, size, alignment, weight);

        public static Spec InvokeSpec(int start, int size, float weight) => new Spec(start, size, null, weight);

        protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams();

        internal override ViewGroup.LayoutParams CreateXmlLayoutParams(int width, int height) => new LayoutParams { Width = width, Height = height };

        /// <summary>A child without a position takes the next free cell, row by row.</summary>
        private (int Row, int Column, int RowSpan, int ColumnSpan, float RowWeight, float ColumnWeight)[] Cells()
        {
            var cells = new List<(int, int, int, int, float, float)>();
            int nextRow = 0, nextColumn = 0;
            foreach (var child in Children)
            {
                var lp = child.LayoutParameters as LayoutParams ?? new LayoutParams();
                var xml = child.Attributes as XmlAttributeSet;
                int Int(string name, int fallback) => int.TryParse(xml?.GetApp(name), out var v) ? v : fallback;
                float Float(string name, float fallback) => float.TryParse(xml?.GetApp(name), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : fallback;
                var row = lp.RowSpec?.Start ?? Int("layout_row", -1);
                var column = lp.ColumnSpec?.Start ?? Int("layout_column", -1);
                if (row < 0) row = nextRow;
                if (column < 0) column = nextColumn;
                var rowSpan = lp.RowSpec?.Size ?? Int("layout_rowSpan", 1);
                var columnSpan = lp.ColumnSpec?.Size ?? Int("layout_columnSpan", 1);
                cells.Add((row, column, rowSpan, columnSpan, lp.RowSpec?.Weight ?? Float("layout_rowWeight", 0), lp.ColumnSpec?.Weight ?? Float("layout_columnWeight", 0)));
                // The next position only follows the previous child and never checks which cells
                // earlier spans cover, so an auto-placed child can land on a taken cell; the real
                // GridLayout skips occupied cells.
                nextColumn = column + columnSpan;
                nextRow = row;
                if (nextColumn >= ColumnCount)
                {
                    nextColumn = 0;
                    nextRow = row + 1;
                }
            }
            return cells.ToArray();
        }

        private int[] _columnX = new int[0], _rowY = new int[0];

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var cells = Cells();
            var columns = Math.Max(ColumnCount, cells.Length == 0 ? 0 : cells.Max(c => c.Column + c.ColumnSpan));
            var rows = cells.Length == 0 ? 0 : cells.Max(c => c.Row + c.RowSpan);
            var widths = new int[columns];
            var heights = new int[rows];
            for (int i = 0; i < cells.Length; i++)
            {
                var child = Children[i];
                if (child.Visibility == ViewStates.Gone) continue;
                MeasureChildWithMargins(child, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 0, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 0);
                var (ml, mt, mr, mb) = Margins(child);
                var c = cells[i];
                widths[c.Column] = Math.Max(widths[c.Column], (child.MeasuredWidth + ml + mr) / c.ColumnSpan);
                heights[c.Row] = Math.Max(heights[c.Row], (child.MeasuredHeight + mt + mb) / c.RowSpan);
            }
            var width = ResolveSize(widths.Sum() + PaddingLeft + PaddingRight, widthMeasureSpec);
            var height = ResolveSize(heights.Sum() + PaddingTop + PaddingBottom, heightMeasureSpec);
            Distribute(widths, width - PaddingLeft - PaddingRight, cells.Select(c => (c.Column, c.ColumnWeight)));
            Distribute(heights, height - PaddingTop - PaddingBottom, cells.Select(c => (c.Row, c.RowWeight)));
            _columnX = Offsets(widths, PaddingLeft);
            _rowY = Offsets(heights, PaddingTop);
            for (int i = 0; i < cells.Length; i++)
            {
                var c = cells[i];
                var (ml, mt, mr, mb) = Margins(Children[i]);
                // Every child is measured exactly to its cell less margins, as with fill
                // alignment, whatever alignment its spec holds; the real GridLayout places each
                // child by its spec's alignment.
                Children[i].Measure(
                    MeasureSpec.MakeMeasureSpec(Math.Max(0, _columnX[c.Column + c.ColumnSpan] - _columnX[c.Column] - ml - mr), MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(Math.Max(0, _rowY[c.Row + c.RowSpan] - _rowY[c.Row] - mt - mb), MeasureSpecMode.Exactly));
            }
            SetMeasuredDimension(width, height);
        }

        /// <summary>Space left over goes to the weighted rows/columns in proportion to their weights.</summary>
        private static void Distribute(int[] sizes, int total, IEnumerable<(int Index, float Weight)> weights)
        {
            var byIndex = new float[sizes.Length];
            foreach (var (index, weight) in weights) byIndex[index] = Math.Max(byIndex[index], weight);
            var sum = byIndex.Sum();
            var left = total - sizes.Sum();
            if (sum <= 0 || left <= 0) return;
            for (int i = 0; i < sizes.Length; i++) sizes[i] += (int)(left * byIndex[i] / sum);
        }

        private static int[] Offsets(int[] sizes, int start)
        {
            var offsets = new int[sizes.Length + 1];
            offsets[0] = start;
            for (int i = 0; i < sizes.Length; i++) offsets[i + 1] = offsets[i] + sizes[i];
            return offsets;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var cells = Cells();
            for (int i = 0; i < cells.Length && i < Children.Count; i++)
            {
                var c = cells[i];
                if (c.Column + c.ColumnSpan >= _columnX.Length || c.Row + c.RowSpan >= _rowY.Length) continue;
                var (ml, mt, _, _) = Margins(Children[i]);
                var x = _columnX[c.Column] + ml;
                var y = _rowY[c.Row] + mt;
                Children[i].Layout(x, y, x + Children[i].MeasuredWidth, y + Children[i].MeasuredHeight);
            }
        }

        public class Alignment : Java.Lang.Object
        {
            internal Alignment(string name) { Name = name; }

            public string Name { get; }
        }

        public class Spec : Java.Lang.Object
        {
            internal Spec(int start, int size, Alignment alignment, float weight)
            {
                Start = start;
                Size = size;
                Alignment = alignment;
                Weight = weight;
            }

            public int Start { get; }
            public int Size { get; }
            public Alignment Alignment { get; }
            public float Weight { get; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : base(WrapContent, WrapContent) { }

            public Spec RowSpec { get; set; }
            public Spec ColumnSpec { get; set; }
        }
    }
}
