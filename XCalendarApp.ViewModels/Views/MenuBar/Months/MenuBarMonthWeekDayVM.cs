/*
 * One day cell in a month-week row. It derives its number, today flag and header colour from Day,
 * and forwards a tap to MenuBarVM to move the list to that day.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.MenuBar.Months
{
    public class MenuBarMonthWeekDayVM
    {
        private MenuBarVM menuBarVM;

        public MenuBarMonthWeekDayVM(MenuBarVM menuBarVM)
        {
            this.menuBarVM = menuBarVM;
        }

        public AppDate Day { get; set; }

        public int DayNumber
        {
            get
            {
                return Day.Day;
            }
        }

        public bool IsDayInMonth { get; set; }

        public bool IsToday
        {
            get
            {
                // Evaluated on each read, so the flag follows the current day rather than the day
                // the cell was built.
                return Day == AppDate.Today;
            }
        }

        /// <summary>
        /// Today takes precedence over month membership. Days outside the page's month get the
        /// disabled chrome colour.
        /// </summary>
        public Color DayHeaderTextColor
        {
            get
            {
                if (IsToday)
                    return ThemeController.Instance.SignalColor;
                if (IsDayInMonth)
                    return ThemeController.XColorDark;
                return ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        public void OnDaySelectedCommand()
        {
            menuBarVM.NavigateInListToNewDate(Day);
        }

        public static Color DayBackgroundColor
        {
            get
            {
                return ThemeController.Instance.ChromeTransparentBackgroundColor;
            }
        }
    }
}
