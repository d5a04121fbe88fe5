/*
 * A month page of the menu-bar month navigator, whose date is its first day. MenuBarMonthsVM fills
 * its weeks and date range, and SetSelectedDate marks the chosen day in whichever week holds it.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Views.MenuBar;

namespace XCalendarApp.ViewModels.Views.MenuBar.Months
{
    public class MenuBarMonthVM : ContentViewPageBase
    {
        public override AppDate Date
        {
            get
            {
                return FirstDayOfMonth;
            }
        }

        public AppDate FirstDayOfMonth { get; set; }

        /// <summary>
        /// FillWeeks sets this to the start of the first shown week, which can fall in the previous
        /// month. LastDayOfMonthLastWeek holds the day after the last shown week.
        /// </summary>
        public AppDate FirstDayOfMonthFirstWeek { get; set; }

        public AppDate LastDayOfMonthLastWeek { get; set; }

        public WeekHeaderDescription WeekHeaderDescription { get; set; }

        /// <summary>
        /// Six slots, with the trailing ones null when the month needs fewer weeks.
        /// </summary>
        public MenuBarMonthWeekVM[] Weeks { get; set; }

        public string MonthName { get; set; }


        public static Color HeaderTextColor
        {
            get
            {
                return Color.White;
            }
        }


        public static bool ShowWeekNumbers
        {
            get
            {
                return ApplicationSettings.Instance.ShowWeekNumbers;
            }
        }

        public static Color ChromeTransparentBackgroundColor
        {
            get
            {
                return Color.Gainsboro;
            }
        }

        internal void SetSelectedDate(AppDate date)
        {
            foreach (var week in Weeks)
            {
                if (week == null) continue;
                // Weeks that do not hold the date get -1, so a week that no longer contains the
                // selection loses its highlight.
                var currentDayIndex = GetSelectedDayIndex(week, date);
                week.SelectedDayIndex = currentDayIndex;
            }
        }

        private int GetSelectedDayIndex(MenuBarMonthWeekVM week, AppDate date)
        {
            for(int i = 0;i < week.Days.Length;i++)
            {
                if (week.Days[i].Day == date) return i;
            }
            return -1;
        }
    }
}
