/*
 * Represents one row of a month page, holding exactly seven day cells that are created up front
 * and then dated by MenuBarMonthsVM.BuildWeek. SelectedDayIndex and CalendarItems raise change
 * notifications through SetProperty, so the view follows selection moves and refreshed item lists.
 */
namespace XCalendarApp.Native.ViewModels.MenuBar
{
    using System.Collections.Generic;
    using XCalendarApp.Native.ViewModels.Common;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Native.ViewModels.Views.MenuBar;

    public class MenuBarMonthWeekVM : BindableBase
    {
        /// <summary>
        /// -1 means no day in this week is selected.
        /// </summary>
        public int selectedDayIndex = -1;
        public List<MenuBarMonthWeekCalendarItemVM> calendarItems = new List<MenuBarMonthWeekCalendarItemVM>();

        public MenuBarMonthWeekVM(MenuBarVM menuBarVM)
        {
            this.Days = new MenuBarMonthWeekDayVM[7];
            for (int k = 0; k < 7; k++)
            {
                this.Days[k] = new MenuBarMonthWeekDayVM(menuBarVM);
            }
        }

        public AppDate FirstDayOfWeek { get; set; }
        public string WeekNumber { get; set; }
        public int MonthNumber { get; set; }
        public MenuBarMonthWeekDayVM[] Days { get; set; }        

        public int SelectedDayIndex
        {
            get { return this.selectedDayIndex; }
            set { this.SetProperty(ref this.selectedDayIndex, value); }
        }

        /// <summary>
        /// Replaced as a whole list once layout is computed, so the view is notified of each
        /// refresh.
        /// </summary>
        public List<MenuBarMonthWeekCalendarItemVM> CalendarItems
        {
            get { return this.calendarItems; }
            set { this.SetProperty(ref this.calendarItems, value); }
        }

        public override string ToString()
        {
            return this.FirstDayOfWeek.ToString();
        }
    }
}
