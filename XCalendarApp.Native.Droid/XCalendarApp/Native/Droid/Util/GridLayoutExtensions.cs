/*
 * Sets GridLayout cell specs from a start index, a span and a weight.
 */
using AndroidX.GridLayout.Widget;

namespace XCalendarApp.Native.Droid.Util
{
    public static class GridLayoutExtensions
    {
        public static void SetRowSpec(this GridLayout.LayoutParams layoutParams, int start, int size, float weight)
        {
            layoutParams.RowSpec = GridLayout.InvokeSpec(start, size, GridLayout.FillAlignment, weight);
        }

        public static void SetColumnSpec(this GridLayout.LayoutParams layoutParams, int start, int size, float weight)
        {
            // Only the row spec passes FillAlignment; the column spec uses GridLayout's default
            // alignment.
            layoutParams.ColumnSpec = GridLayout.InvokeSpec(start, size, weight);
        }
    }
}
