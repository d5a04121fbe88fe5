using System;
using Android.Content;
using Controls;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.Droid.Controls
{
    /// <summary>
    /// One-row grid for the 24-hour part of the day and week views: the columns sit side by side
    /// and the row is 24 hours high. Each hour gets at least the minimum hour height of the
    /// HourSize setting, and more when the viewport is taller.
    /// </summary>
    public class Horizontal24GridLayout : CustomGridLayout
    {
        public Horizontal24GridLayout(Context context, ColumnDefinition[] columnDefinitions)
            : base(context, null, columnDefinitions)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // In a scroll viewer the offered height is the viewport (FillViewport) or nothing, so
            // the grid grows to 24 minimum hour heights and the viewer scrolls over it.
            int minimumHeight = 24 * LayoutManager.GetMinUurHoogte(ApplicationSettings.Instance.HourSize);
            int height = Math.Max(MeasureSpec.GetSize(heightMeasureSpec), minimumHeight);

            base.OnMeasure(widthMeasureSpec, MeasureSpec.MakeMeasureSpec(height, Android.Views.MeasureSpecMode.Exactly));
        }
    }
}
