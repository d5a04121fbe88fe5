/*
 * Represents one day cell in a menu bar week: its date, whether it belongs to the displayed month,
 * the text colour that follows from those, and a tap command that sends the date to
 * MenuBarVM.NavigateInListToNewDate.
 */
namespace XCalendarApp.Native.ViewModels.MenuBar
{
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Themes;
    using XCalendarApp.Native.ViewModels.Views.MenuBar;
    using XCalendarApp.Common.Colors;

    public class MenuBarMonthWeekDayVM
    {

        public AppDate Day { get; set; }
        public int DayNumber { get => Day.Day; }
        public bool IsDayInMonth { get; set; }
        /// <summary>
        /// Recomputed on every read against the current day, not fixed when the cell is built.
        /// </summary>
        public bool IsToday => this.Day == AppDate.Today;

        private MenuBarVM menuBarVM;
        /// <summary>
        /// All seven cells of a week share the MenuBarVM passed to their week.
        /// </summary>
        public MenuBarMonthWeekDayVM(MenuBarVM menuBarVM)
        {
            this.menuBarVM = menuBarVM;
        }

        #region GUI

        public XColor DayHeaderTextColor
        {
            get
            {
                // Today takes priority: a today falling in a neighbouring month's trailing days
                // still gets the signal colour.
                if (this.IsToday)
                {
                    return ThemeController.Instance.SignalColor;
                }
                if (this.IsDayInMonth)
                {
                    return ThemeController.XColorDark;
                }
                return ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        public static XColor DayBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

        public void OnDaySelectedCommand()
        {
            this.menuBarVM.NavigateInListToNewDate(Day);
        }

        #endregion


    }
}
