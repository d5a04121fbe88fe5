/*
 * Lays out child views in a grid of rows and columns, where a size is either a fixed pixel value
 * or Star, which takes a share of the space left over. Each child is registered with a cell range
 * and an optional margin in ViewPositions, and the remove overrides keep that dictionary in step
 * with the children. OnMeasure turns the definitions into edge arrays and measures every
 * registered child to the exact size of its cells less its margins. OnLayout rebuilds the edge
 * arrays from the measured size and places each child that is not Gone. Children added through the
 * base AddView alone have no entry in the dictionary, so the grid neither measures nor places
 * them.
 */
using Android.Content;
using Android.Views;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Controls;

public struct RowDefinition
{
    public int Height;
    /// <summary>
    /// int.MaxValue is used as a marker meaning "share the remaining height" rather than as a real
    /// size. The column Star below works the same way.
    /// </summary>
    public static readonly int Star = int.MaxValue;
}
public struct ColumnDefinition
{
    public int Width;
    public static readonly int Star = int.MaxValue;
}

public class ViewMargin
{
    public int Left;
    public int Right;
    public int Top;
    public int Bottom;

    /// <summary>
    /// These presets are single shared instances with writable fields, so changing one changes
    /// every view that uses it.
    /// </summary>
    public static readonly ViewMargin AllMargin = new ViewMargin { Top = LayoutManagerBase.Size1dp, Bottom = LayoutManagerBase.Size1dp, Left = LayoutManagerBase.Size1dp, Right = LayoutManagerBase.Size1dp };
    public static readonly ViewMargin RightMargin = new ViewMargin { Right = LayoutManagerBase.Size1dp };
    public static readonly ViewMargin BottomMargin = new ViewMargin { Bottom = LayoutManagerBase.Size1dp };
    public static readonly ViewMargin BottomRightMargin = new ViewMargin { Bottom = LayoutManagerBase.Size1dp, Right = LayoutManagerBase.Size1dp };
    public static readonly ViewMargin TopRightBottomMargin = new ViewMargin { Top = LayoutManagerBase.Size1dp, Right = LayoutManagerBase.Size1dp, Bottom = LayoutManagerBase.Size1dp };
    public static readonly ViewMargin LeftBottomRightMargin = new ViewMargin { Left = LayoutManagerBase.Size1dp, Bottom = LayoutManagerBase.Size1dp, Right = LayoutManagerBase.Size1dp };
}

public class CustomGridLayout : ViewGroup
{
    public RowDefinition[] RowDefinitions;
    public ColumnDefinition[] ColumnDefinitions;
    /// <summary>
    /// When no definitions are given, the grid has one Star row and one Star column, so the single
    /// cell fills the whole view.
    /// </summary>
    public static readonly RowDefinition[] DefaultRowDefinition = new RowDefinition[] { new RowDefinition { Height = RowDefinition.Star } };
    public static readonly ColumnDefinition[] DefaultColumnDefinition = new ColumnDefinition[] { new ColumnDefinition { Width = ColumnDefinition.Star } };

    private int[] RowPositions;
    private int[] ColumnPositions;
    /// <summary>
    /// Maps each child to its cell range. An entry must exist before the child is measured or laid
    /// out, which is why the add methods register it before calling AddView.
    /// </summary>
    private Dictionary<View, ViewPosition> ViewPositions = new Dictionary<View, ViewPosition>();

    public CustomGridLayout(Context context, RowDefinition[] rowDefinitions = null, ColumnDefinition[] columnDefinitions = null)
        : base(context)
    {
        Initialize(rowDefinitions, columnDefinitions);
    }

    public CustomGridLayout(Context context, Android.Util.IAttributeSet attrs)
        : base (context, attrs)
    {
        Initialize(null, null);
    }

    public CustomGridLayout(Context context, Android.Util.IAttributeSet attrs, int defStyle)
        : base (context, attrs, defStyle)
    {
        Initialize(null, null);
    }

    void Initialize(RowDefinition[] rowDefinitions, ColumnDefinition[] columnDefinitions)
    {
        RowDefinitions = rowDefinitions ?? DefaultRowDefinition ;
        ColumnDefinitions = columnDefinitions ?? DefaultColumnDefinition;
    }

    public void SetDefinitions(RowDefinition[] rowDefinitions = null, ColumnDefinition[] columnDefinitions = null)
    {
        RowDefinitions = rowDefinitions ?? DefaultRowDefinition;
        ColumnDefinitions = columnDefinitions ?? DefaultColumnDefinition;
        // The cached edge arrays are cleared because they no longer match the new definitions.
        // Both are rebuilt on the next measure or layout pass.
        RowPositions = null;
        ColumnPositions = null;
    }

    public void AddViewInGrid (View view, short row, short column, short rowspan = 1, short columnspan = 1, ViewMargin margin = null)
    {
        AddOrInsertSubView(view, row, column, rowspan, columnspan, margin);
        // The MATCH_PARENT (-1) layout params are not used when sizing children. The grid sizes
        // every child from its cells in OnMeasure.
        AddView(view, new ViewGroup.LayoutParams(-1, -1));
    }

    public void InsertViewInGrid (View view, int index, short row, short column, short rowspan = 1, short columnspan = 1, ViewMargin margin = null)
    {
        AddOrInsertSubView(view, row, column, rowspan, columnspan, margin);
        AddView(view, index, new ViewGroup.LayoutParams(-1, -1));
    }

    void AddOrInsertSubView(View view, short row, short column, short rowspan, short columnspan, ViewMargin margin)
    {
        // The end row and end column are exclusive, so a span may reach the last edge. With 3
        // columns, column 1 with columnspan 2 gives 1+2=3, which is allowed, but columnspan 3
        // gives 4 and throws.
        if (column + columnspan <= ColumnDefinitions.Length && row + rowspan <= RowDefinitions.Length)
        {
            var viewPosition = new ViewPosition
            {
                StartRow = row, 
                StartColumn = column, 
                EndRow = (short)(row + rowspan), 
                EndColumn = (short)(column + columnspan),
                Margin = margin
            };

            // Dictionary.Add throws when the view is already registered. It throws before AddView
            // runs, so the view is not added twice.
            ViewPositions.Add(view, viewPosition);
        }
        else
        {
            throw new ArgumentException("GridViewLayout AddSubView, illegal position");
        }

    }

    public override void RemoveAllViews()
    {
        ViewPositions.Clear();
        base.RemoveAllViews();
    }

    public override void RemoveView(View view)
    {
        ViewPositions.Remove(view);
        base.RemoveView(view);
    }

    public override void RemoveViewAt(int index)
    {
        // The child is looked up by its index before the base removal, while that index still
        // points to it.
        var view = GetChildAt(index);
        ViewPositions.Remove(view);
        base.RemoveViewAt(index);
    }

    public override void RemoveViews(int start, int count)
    {
        var last = start + count;
        // The entries are removed first because the base call shifts the remaining children, and
        // after that the indices would point to different views.
        for (int i = start; i < last; i++)
        {
            var child = GetChildAt(i);
            ViewPositions.Remove(child);
        }
        base.RemoveViews(start, count);
    }

    public void SetViewPosition(View view, short row, short column, short rowspan = 1, short columnspan = 1, ViewMargin margin = null)
    {
        if (column + columnspan <= ColumnDefinitions.Length && row + rowspan <= RowDefinitions.Length)
        {
            var viewPosition = new ViewPosition
            {
                StartRow = row,
                StartColumn = column,
                EndRow = (short)(row + rowspan),
                EndColumn = (short)(column + columnspan),
                Margin = margin
            };

            // The indexer replaces an existing entry or adds a new one, and RequestLayout makes
            // the new cells take effect in the next measure and layout pass.
            ViewPositions[view] = viewPosition;
            RequestLayout();           
        }
        else
        {
            throw new ArgumentException("GridViewLayout SetViewPosition, illegal position");
        }
    }

    protected override void OnLayout(bool changed, int l, int t, int r, int b)
    {
        try
        { 
            // The edges are rebuilt from the measured size, so the positions are relative to the
            // grid's own top-left corner, which is the space a child's Layout call uses. The l, t,
            // r and b arguments are not used.
            ColumnPositions = CalculateColumnPositions(ColumnDefinitions, MeasuredWidth);
            RowPositions = CalculateRowPositions(RowDefinitions, MeasuredHeight);

            foreach (var kv in ViewPositions)
            {
                var view = kv.Key;
                var viewPosition = kv.Value;
                // Gone children are skipped here but are still measured in OnMeasure.
                if(view.Visibility != ViewStates.Gone)
                    { 
                        var (cl, ct, cr, cb) = GetPosition(viewPosition);
                        view.Layout(cl, ct, cr, cb);
                    }
                }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            return;
        }
    }

    (int, int, int, int) GetPosition(ViewPosition viewPosition)
    {

        var left = ColumnPositions[viewPosition.StartColumn];
        var right = ColumnPositions[viewPosition.EndColumn];
        var top = RowPositions[viewPosition.StartRow];
        var bottom = RowPositions[viewPosition.EndRow];

        if (viewPosition.Margin != null)
        {
            var margin = viewPosition.Margin;
            left += margin.Left;
            right -= margin.Right;
            top += margin.Top;
            bottom -= margin.Bottom;
        }

        return (left, top, right, bottom);
    }

    private int[] CalculateRowPositions(RowDefinition[] rowDefinitions, int measuredHeight)
    {
        int[] rowPositions = new int[rowDefinitions.Length + 1];
        int starCount = rowDefinitions.Count(cd => cd.Height == RowDefinition.Star);
        int sumDefinedHeights = rowDefinitions.Where(cd => cd.Height != RowDefinition.Star).Sum(cd => cd.Height);
        // This is the height left over for the Star rows after all fixed heights are taken off.
        int remainingHeight = measuredHeight - sumDefinedHeights;

        // Calculate the star height
        float starHeight = 0;
        if (starCount > 0)
        {
            starHeight = (float)remainingHeight / starCount;
        }

        float currentPosition = 0;
        var i = 0;
        for (i = 0; i < rowDefinitions.Length; i++)
        {
            // The running position is a float and each edge is rounded up, so the fractional star
            // sizes add up without drift. The row sizes can therefore differ by one pixel.
            rowPositions[i] = (int)Math.Ceiling(currentPosition);
            if (rowDefinitions[i].Height == RowDefinition.Star)
            {
                currentPosition += starHeight;
            }
            else
            {
                currentPosition += rowDefinitions[i].Height;
            }
        }

        // The last edge is always set to the full measured height, so the final row ends exactly
        // at the bottom whatever the rounding gave.
        rowPositions[i] = measuredHeight;

        return rowPositions;
    }

    /// <summary>
    /// Works the same way as the row calculation. For example, with width 300 and columns [100,
    /// Star, Star], the remaining width is 200 and each star is 100, so the edges are
    /// [0,100,200,300]. With width 301 and three Star columns, each star is 100.33, so the edges
    /// are [0,101,201,301].
    /// </summary>
    private int[] CalculateColumnPositions(ColumnDefinition[] columnDefinitions, int measuredWidth)
    {
        int[] columnPositions = new int[columnDefinitions.Length + 1];
        int starCount = columnDefinitions.Count(cd => cd.Width == ColumnDefinition.Star);
        int sumDefinedWidths = columnDefinitions.Where(cd => cd.Width != ColumnDefinition.Star).Sum(cd => cd.Width);
        int remainingWidth = measuredWidth - sumDefinedWidths;

        // Calculate the star width
        float starWidth = 0;
        if (starCount > 0)
        {
            starWidth = (float)remainingWidth / starCount;
        }

        float currentPosition = 0;
        var i = 0;
        for (i = 0; i < columnDefinitions.Length; i++)
        {
            columnPositions[i] = (int)Math.Ceiling(currentPosition);
            if (columnDefinitions[i].Width == ColumnDefinition.Star)
            {
                currentPosition += starWidth;
            }
            else
            {
                currentPosition += columnDefinitions[i].Width;
            }
        }

        columnPositions[i] = measuredWidth;

        return columnPositions;
    }

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        // Only the size part of each measure spec is used, whatever its mode, so the grid always
        // takes the full size it is offered.
        var measuredViewWidth = MeasureSpec.GetSize(widthMeasureSpec);
        var measuredViewHeight = MeasureSpec.GetSize(heightMeasureSpec);

        ColumnPositions = CalculateColumnPositions(ColumnDefinitions, measuredViewWidth);
        RowPositions = CalculateRowPositions(RowDefinitions, measuredViewHeight);

        foreach (var kv in ViewPositions)
        {
            var view = kv.Key;
            var viewPosition = kv.Value;

            var (l, t, r, b) = GetPosition(viewPosition);

            var width = r - l;
            var height = b - t;

            // Each child gets an EXACTLY spec equal to its cell rectangle after margins, so a
            // child cannot ask for a different size.
            view.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                            View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }

        SetMeasuredDimension(measuredViewWidth, measuredViewHeight);
    }
}
