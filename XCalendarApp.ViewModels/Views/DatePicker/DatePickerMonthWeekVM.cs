/*
 * Holds one row of seven day cells for a date-picker month, along with the week's start date, its
 * week number text, the month it belongs to, and the calendar items drawn across it.
 * SelectedDayIndex and CalendarItems raise change notifications through SetProperty, so the view
 * redraws the highlight and the items when they are replaced.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;


namespace XCalendarApp.ViewModels.Views.DatePicker
{
    /// <summary>
    /// Wrapper class to hold information for a week in a calendar control.
    /// </summary>
    public class DatePickerMonthWeekVM : BindableBase
    {
        /// <summary>
        /// -1 means no day of this week is selected.
        /// </summary>
        public int selectedDayIndex = -1;

        public List<DatePickerMonthWeekCalendarItemVM> calendarItems = new List<DatePickerMonthWeekCalendarItemVM>();



        /// <summary>
        /// All seven cells are created up front with the parent so each can report a selection.
        /// BuildWeek fills in their dates afterwards.
        /// </summary>
        public DatePickerMonthWeekVM(DatePickerMonthsVM parentVM)
        {
            Days = new DatePickerMonthWeekDayVM[7];

            for (int i = 0; i < 7; i++)            
                Days[i] = new DatePickerMonthWeekDayVM(parentVM);            
        }


        #region Properties

        public AppDate FirstDayOfWeek { get; set; }

        /// <summary>
        /// Empty when week numbers are turned off in the settings.
        /// </summary>
        public string WeekNumber { get; set; } = null!;

        public int MonthNumber { get; set; }

        public DatePickerMonthWeekDayVM[] Days { get; set; }

        public int SelectedDayIndex
        {
           set => SetProperty(ref selectedDayIndex, value);

            get => selectedDayIndex;
        }

        public List<DatePickerMonthWeekCalendarItemVM> CalendarItems 
        {
            get => calendarItems; 
            // Notifies only when a new list is assigned. Adding to the existing list raises
            // nothing.
            set => SetProperty(ref calendarItems, value);
        }

        #endregion  Properties


              
        public override string ToString() => FirstDayOfWeek.ToString();
                
        public static Color TextColor => ThemeController.XColorDark;

        public static Color ChromeGrayTextColor => ThemeController.Instance.GetDisabledChromeTextColor();
    }
}
