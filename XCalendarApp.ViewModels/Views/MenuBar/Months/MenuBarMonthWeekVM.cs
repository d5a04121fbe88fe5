/*
 * One week row of a month page. It holds seven day cells sharing one MenuBarVM, the index of the
 * selected day and the week's entries. The index and the entries are assigned through SetProperty
 * when MenuBarMonthVM or MenuBarMonthsVM updates them.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ViewModels.Views.MenuBar.Months
{
    public class MenuBarMonthWeekVM : BindableBase
    {      
        /// <summary>
        /// -1 means no day of this week is selected. Otherwise the value is an index from 0 to 6
        /// into Days.
        /// </summary>
        public int selectedDayIndex = -1;
        public List<MenuBarMonthWeekCalendarItemVM> calendarItems = new List<MenuBarMonthWeekCalendarItemVM>();

        public MenuBarMonthWeekVM(MenuBarVM menuBarVM)
        {
            Days = new MenuBarMonthWeekDayVM[7];
            for (int i = 0; i < 7; i++)
                Days[i] = new MenuBarMonthWeekDayVM(menuBarVM);
        }
        public AppDate FirstDayOfWeek { get;set; }

        public string WeekNumber { get; set; }

        public int MonthNumber { get; set; }

        /// <summary>
        /// The constructor creates seven cells, and BuildWeek fills them in order starting from
        /// FirstDayOfWeek.
        /// </summary>
        public MenuBarMonthWeekDayVM[] Days { get; set; }

        public int SelectedDayIndex
        {
            get
            {
                return selectedDayIndex;
            }
            set
            {
                SetProperty(ref selectedDayIndex, value);
            }
        }

        public List<MenuBarMonthWeekCalendarItemVM> CalendarItems
        {
            get
            {
                return calendarItems;
            }

            set
            {
                SetProperty(ref calendarItems, value);
            }
        }

        public override string ToString()
        {
            return FirstDayOfWeek.ToString();
        }
    }
}
