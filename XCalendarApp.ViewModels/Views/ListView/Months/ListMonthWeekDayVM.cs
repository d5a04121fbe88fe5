/*
 * One day cell of a month-strip week. It picks the cell's text color from the today and in-month
 * flags, and forwards taps and drops on the day to the main navigation and drag-and-drop handlers.
 */
using BraneLin.Apps.Common.Drawing;
using System;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.ListView.Months
{
   public class ListMonthWeekDayVM
    {
        public AppDate Day { get; set; }
        public int DayNumber => Day.Day;
        public bool IsDayInMonth { get; set; }
        public bool IsToday { get; set; }
        public Color DayHeaderTextColor
        {
            get
            {
                // Today wins over in-month. Days from neighbouring months get the disabled color.
                if (IsToday)
                    return ThemeController.Instance.SignalColor;
                else if (IsDayInMonth)
                    return ThemeController.Instance.GetChromeTextColor();
                else
                    return ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        public void OnDaySelectedCommand()
        {
            MainVM.Instance.RequestNavigateToDate(Day);
        }

        public void OnDropCommand(string modelId, Action onCloseAction)
        {
            // The dropped item's id, the close callback and this cell's date are passed on, so the
            // drop targets this day.
            DragAndDropOptionPickerVM.HandleDropOnDay(modelId, onCloseAction, Day);
        }

        public static Color DayBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
    }
}
