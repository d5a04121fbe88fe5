/*
 * Represents one month page of the menu bar calendar: the month's first day, the date span covered
 * by its week grid, and up to six week rows that MenuBarMonthsVM fills, with null entries padding
 * short months. SetSelectedDate marks the selected day in whichever week holds it and clears the
 * mark in every other week.
 */
namespace XCalendarApp.Native.ViewModels.MenuBar
{
    using XCalendarApp.Model;
    using XCalendarApp.Model.Updates;
    using XCalendarApp.Common.Responsiveness;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Common;
    using XCalendarApp.Native.ViewModels.Colors;
    using XCalendarApp.Common.Settings;
    using XCalendarApp.Native.ViewModels.Views.ContentView;
    using XCalendarApp.Native.ViewModels.Themes;
    using XCalendarApp.Common.Colors;

    public class MenuBarMonthVM : ContentViewPageBase
    {
        public override AppDate Date => this.FirstDayOfMonth;
        public AppDate FirstDayOfMonth { get; set; }
        /// <summary>
        /// First date shown in the grid, which may fall in the previous month.
        /// </summary>
        public AppDate FirstDayOfMonthFirstWeek { get; set; }
        /// <summary>
        /// Day after the grid's last shown day, used as an exclusive end when checking whether an
        /// update touches this page.
        /// </summary>
        public AppDate LastDayOfMonthLastWeek { get; set; }        
        public WeekHeaderDescription WeekHeaderDescription { get; set; }
        public MenuBarMonthWeekVM[] Weeks { get; set; }
        public string MonthName { get; set; }

        #region GUI

        public static XColor HeaderTextColor => XColors.White;

        public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;

        public static XColor ChromeTransparentBackgroundColor => XColors.Gainsboro;

        #endregion

        /// <summary>
        /// Change the UI for the selected index.
        /// </summary>
        internal void SetSelectedDate(AppDate date)
        {
            // Null entries are padding rows and are skipped.
            foreach (MenuBarMonthWeekVM week in this.Weeks)
            {
                if (week != null)
                {
                    // Weeks not containing date get -1, which also clears any earlier selection.
                    int selectedDayIndex = GetSelectedDayIndex(week, date);
                    week.SelectedDayIndex = selectedDayIndex;
                }
            }
        }

        private int GetSelectedDayIndex(MenuBarMonthWeekVM week, AppDate date)
        {
            for (int i = 0; i < week.Days.Length; i++)
            {
                if (week.Days[i].Day == date)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
