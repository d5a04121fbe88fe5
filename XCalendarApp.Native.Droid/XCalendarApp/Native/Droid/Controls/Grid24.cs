using System;
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.Native.Droid.Controls
{
    /// <summary>
    /// One column of the 24-hour timeline: 24 equal hour cells over the full height, separated by
    /// 1dp lines. A cell takes taps and drops for its hour and can show an hour label. Calendar
    /// item buttons added with AddView are placed by the relative location and size of their
    /// item within the day. When a time ticker is set, a line in the signal colour marks the
    /// current time.
    /// </summary>
    public class Grid24 : ViewGroup
    {
        private readonly TextView[] hourCells = new TextView[24];
        private readonly TextView timeTicker;
        private TimeTickerVM timeTickerVM;
        private bool showsHours;

        public event Action<int> OnHourClick;
        public event Action<View, View.DragEventArgs, int> OnDrag;

        public Grid24(Context context) : base(context)
        {
            var backgroundColor = ThemeController.Instance.ChromeTransparentBackgroundColor.ToPlatformColor();
            var textColor = ThemeController.Instance.GetChromeTextColor().ToPlatformColor();

            for (int i = 0; i < 24; i++)
            {
                // Each handler needs its own copy of the hour.
                int hour = i;

                var cell = new TextView(context);
                cell.SetBackgroundColor(backgroundColor);
                cell.SetTextColor(textColor);
                cell.Gravity = GravityFlags.Right | GravityFlags.Top;
                cell.SetPadding(0, 0, PixelHelper.DipToPixels(5), 0);
                cell.Click += (o, a) =>
                {
                    try
                    {
                        OnHourClick?.Invoke(hour);
                    }
                    catch (Exception e)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                    }
                };
                cell.Drag += (s, e) => OnDrag?.Invoke((View)s, e, hour);

                hourCells[i] = cell;
                AddView(cell);
            }

            timeTicker = new TextView(context);
            timeTicker.SetBackgroundColor(ThemeController.Instance.GetSignalColor().ToPlatformColor());
            timeTicker.SetTextColor(textColor);
            timeTicker.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
            timeTicker.Visibility = ViewStates.Gone;
            AddView(timeTicker);
        }

        /// <summary>
        /// Shows one label per hour (24 labels) and turns the time ticker into a label with the
        /// current time.
        /// </summary>
        public void SetHours(string[] hours)
        {
            showsHours = true;
            for (int i = 0; i < 24; i++)
            {
                hourCells[i].Text = hours[i];
            }
        }

        /// <summary>
        /// Null hides the ticker; pages that do not show today get null.
        /// </summary>
        public void SetTimeTicker(TimeTickerVM tickerVM)
        {
            if (timeTickerVM != null)
            {
                timeTickerVM.PropertyChanged -= TimeTickerVM_PropertyChanged;
            }

            timeTickerVM = tickerVM;

            if (timeTickerVM != null)
            {
                timeTickerVM.PropertyChanged += TimeTickerVM_PropertyChanged;
                timeTicker.Text = showsHours ? timeTickerVM.TimeString : null;
                timeTicker.Visibility = ViewStates.Visible;
            }
            else
            {
                timeTicker.Visibility = ViewStates.Gone;
            }

            RequestLayout();
        }

        private void TimeTickerVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // RelativeLocationY changes together with TimeString.
                if (e.PropertyName == nameof(TimeTickerVM.TimeString))
                {
                    timeTicker.Text = showsHours ? timeTickerVM.TimeString : null;
                    RequestLayout();
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Removes the calendar item buttons and keeps the hour cells and the ticker.
        /// </summary>
        public void RemoveAllCalendarItems()
        {
            for (int i = ChildCount - 1; i >= 0; i--)
            {
                if (GetChildAt(i) is CalendarItemButton<DayViewCalendarItemVM>)
                {
                    RemoveViewAt(i);
                }
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The grid takes the full size it is offered; the hour rows divide the height.
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            var height = MeasureSpec.GetSize(heightMeasureSpec);

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var (l, t, r, b) = GetPosition(child, width, height);
                child.Measure(MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly),
                              MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly));
            }

            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            try
            {
                for (int i = 0; i < ChildCount; i++)
                {
                    var child = GetChildAt(i);
                    if (child.Visibility != ViewStates.Gone)
                    {
                        var (cl, ct, cr, cb) = GetPosition(child, MeasuredWidth, MeasuredHeight);
                        child.Layout(cl, ct, cr, cb);
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Example: with a height of 2400 px an hour is 100 px, so hour 9 spans 900 to 999 (the
        /// last pixel is the line), and an item from 9:30 to 10:00 spans 950 to 1000.
        /// </summary>
        private (int, int, int, int) GetPosition(View child, int width, int height)
        {
            float hourHeight = height / 24f;

            if (child is CalendarItemButton<DayViewCalendarItemVM> button)
            {
                var item = button.CalendarItemVM;
                int left = (int)(item.RelativeLocationX * width);
                int top = (int)(item.RelativeLocationY * height);
                int right = (int)((item.RelativeLocationX + item.RelativeWidth) * width);
                int bottom = (int)((item.RelativeLocationY + item.RelativeHeight) * height);
                return (left, top, right, bottom);
            }

            if (child == timeTicker)
            {
                int center = timeTickerVM == null ? 0 : (int)(timeTickerVM.RelativeLocationY * height);
                // The label in the hour column is one third of an hour high, the line 2dp.
                int tickerHeight = showsHours ? (int)(hourHeight / 3) : LayoutManager.Size2dp;
                return (0, center - tickerHeight / 2, width, center - tickerHeight / 2 + tickerHeight);
            }

            int hour = Array.IndexOf(hourCells, child);
            return (0, (int)Math.Round(hour * hourHeight), width, (int)Math.Round((hour + 1) * hourHeight) - LayoutManager.Size1dp);
        }
    }
}
