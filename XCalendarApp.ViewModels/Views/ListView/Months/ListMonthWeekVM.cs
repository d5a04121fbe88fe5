/*
 * One week row of the month strip. It owns exactly seven day cells, created up front so that week
 * building fills them in place. Its selected day index and its calendar items raise change
 * notifications when replaced, so a bound view can redraw a week on its own.
 */
using PrideTia.Apps.ViewModels.Common;
using BraneLin.Apps.Common.Drawing;
using System.Collections.Generic;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.ListView.Months
{
    public class ListMonthWeekVM : BindableBase
    {
        public ListMonthWeekVM()
        {
            // Always seven cells, one for each position from the configured first day of the week.
            Days = new ListMonthWeekDayVM[7];

            for (var i = 0; i < 7; i++)
            {
                Days[i] = new ListMonthWeekDayVM();
            }
        }

        public AppDate FirstDayOfWeek { get; set; }
        /// <summary>
        /// Kept as text as well as the first day of the week.
        /// </summary>
        public string WeekNumber { get; set; }
        /// <summary>
        /// The month this row was built for. Cells from other months compare against it.
        /// </summary>
        public int MonthNumber { get; set; }

        public ListMonthWeekDayVM[] Days { get; set; }

        public override string ToString()
        {
            return FirstDayOfWeek.ToString();
        }

        #region Static Properties

        public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();
        public static Color ChromeGrayTextColor => ThemeController.Instance.GetDisabledChromeTextColor();
        public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
        public static bool ShowDayLines => ThemeController.Instance.ShowDayLines;

        #endregion Static Properties

        #region Selected Day

        /// <summary>
        /// -1 means no day in this week is selected.
        /// </summary>
        public int selectedDayIndex = -1;
        public int SelectedDayIndex
        {
            get => selectedDayIndex;
            set => SetProperty(ref selectedDayIndex, value);
        }

        #endregion Selected Day

        #region Calendar Items

        /// <summary>
        /// The whole list is replaced on each update and never changed in place, so the setter's
        /// notification is the only signal a binding gets.
        /// </summary>
        public List<ListMonthWeekCalendarItemVM> calendarItems = new List<ListMonthWeekCalendarItemVM>();
        public List<ListMonthWeekCalendarItemVM> CalendarItems
        {
            get => calendarItems;
            set => SetProperty(ref calendarItems, value);
        }

        #endregion Calendar Items
    }
}
