/*
 * Builds day-view calendar item buttons: the factory sets a view model, gravity and an optional
 * line limit on a button whose base is set up with true and the day-view appointment text style.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.DayView
{
  public class DayCalendarItemButton : CalendarItemButton<DayViewCalendarItemVM>
  {
    public static DayCalendarItemButton Create(Context context, DayViewCalendarItemVM calendarItemVM, GravityFlags gravity, int? maxLines = null)
    {
      var cell = new DayCalendarItemButton(context);
      cell.CalendarItemVM = calendarItemVM;
      cell.Gravity = gravity;
      // With no value given, SetMaxLines is never called, so the line limit stays as the base
      // class leaves it.
      if (maxLines.HasValue)
      {
        cell.SetMaxLines(maxLines.Value);
      }
      return cell;
    }

    public DayCalendarItemButton(Context context) : base(context, true, Resource.Style.Text_DayViewAppointment)
    { }
  }
}
