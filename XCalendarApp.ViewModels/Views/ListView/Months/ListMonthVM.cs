/*
 * One month page of the list view's month strip. It holds the first day of the month, the bounds
 * of the weeks shown, and a fixed array of weeks in which unused slots are null. Setting the
 * selected date gives each week either the index of the matching day or -1, so only the week that
 * contains the date shows a selection.
 */
using XCalendarApp.Common.Settings;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.ListView.Months
{
    public class ListMonthVM : ContentViewPageBase
    {
        override public AppDate Date => FirstDayOfMonth;
        public AppDate FirstDayOfMonth { get; set; }
        /// <summary>
        /// The first shown day, which can fall in the previous month.
        /// </summary>
        public AppDate FirstDayOfMonthFirstWeek { get; set; }
        /// <summary>
        /// Exclusive end: the day after the last shown day.
        /// </summary>
        public AppDate LastDayOfMonthLastWeek { get; set; }

        public WeekHeaderDescription WeekHeaderDescription { get; set; }

        public ListMonthWeekVM[] Weeks { get; set; }

        public string MonthName { get; set; }

        #region Static Properties

        public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
        public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;
        public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

        #endregion Static Properties

        #region Selected Day

        internal void SetSelectedDate(AppDate date)
        {
            // Null entries are the padding slots added when a month needs fewer than six weeks.
            foreach (var week in Weeks)
            {
                if (week != null)
                {
                    var dayIndex = GetSelectedDayIndex(week, date);
                    week.SelectedDayIndex = dayIndex;
                }
            }
        }

        /// <summary>
        /// Returns the date's position within the week's seven days, or -1 when the week doesn't
        /// contain it.
        /// </summary>
        private int GetSelectedDayIndex(ListMonthWeekVM week, AppDate date)
        {
            for (var i = 0; i < week.Days.Length; i++)
            {
                if (week.Days[i].Day == date)
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion Selected Day
    }
}
