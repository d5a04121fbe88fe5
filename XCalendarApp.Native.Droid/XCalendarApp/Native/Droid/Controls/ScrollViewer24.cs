/*
 * Scroll view that scrolls its first child to the configured day start hour. It can do this at
 * once, or just before the next draw, after layout has given the child a height.
 */
using System;
using Android.Content;
using Android.Widget;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Controls
{
    public class ScrollViewer24 : ScrollView
    {
        public ScrollViewer24(Context context) : base(context)
        {
        }

        public void ScrollToStartHourPreDraw()
        {
            PreDrawListenerAction listener = new PreDrawListenerAction();
            listener.Action = () =>
            {
                // The listener removes itself on its first call, so the scroll happens once per
                // request.
                this.ViewTreeObserver.RemoveOnPreDrawListener(listener);
                ScrollToStartHour();
            };
            this.ViewTreeObserver.AddOnPreDrawListener(listener);
        }

        public void ScrollToStartHour()
        {
            var view = this.GetChildAt(0);
            if (view != null)
            {
                // Maps the hour to a share of the child's height, rounded up. A 2400 px child with
                // start hour 8 scrolls to 2400 * 8 / 24 = 800.
                var scrollHeight = (int)Math.Ceiling((double)view.Height * ApplicationSettings.Instance.DayStartHour / 24);
                this.ScrollTo(0, scrollHeight);
            }
        }
    }
}
