/*
 * Button for one item in the month view, built on the shared calendar item button with the
 * month-view style; its text is vertically centered and left aligned.
 */
using Android.Content;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.MonthView
{
    public class MonthCalendarItemButton : CalendarItemButton<MonthWeekCalendarItemVM>
    {
        public MonthCalendarItemButton(Context context, bool clickable) : base(context, clickable, Resource.Style.MonthViewCalendarItemButton)
        {
            // uniformly style appointments
            Gravity = Android.Views.GravityFlags.Center | Android.Views.GravityFlags.Left;

            // set date styling
            this.SetIncludeFontPadding(false);
        }
    }
}
