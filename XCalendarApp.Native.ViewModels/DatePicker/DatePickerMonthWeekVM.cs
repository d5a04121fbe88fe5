/*
 * One seven-day row of a date-picker month. The constructor creates all seven day view models up
 * front. DatePickerMonthsVM then sets their dates and flags, the week's selected index and its
 * calendar items.
 */
using System.Collections.Generic;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.DatePicker
{
	public class DatePickerMonthWeekVM : BindableBase
	{
		public DatePickerMonthWeekVM(DatePickerMonthsVM parentVM)
		{
			this.Days = new DatePickerMonthWeekDayVM[7];
			for (var day = 0; day < 7; day++)
			{
				Days[day] = new DatePickerMonthWeekDayVM(parentVM);
			}
		}

		public AppDate FirstDayOfWeek { get; set; }
		public string WeekNumber { get; set; }
		public DatePickerMonthWeekDayVM[] Days { get; set; }
		public int MonthNumber { get; set; }

		/// <summary>
		/// -1 means no day of this week is selected; otherwise it is an index from 0 to 6 into
		/// Days. Changes go through SetProperty so bound views are notified.
		/// </summary>
		public int selectedDayIndex = -1;
		public int SelectedDayIndex
		{
			get { return selectedDayIndex; }
			set { SetProperty(ref selectedDayIndex, value); }
		}

		/// <summary>
		/// Replaced as a whole list when items are recalculated, so the setter's notification
		/// reaches the view.
		/// </summary>
		public List<DatePickerMonthWeekCalendarItemVM> calendarItems = new List<DatePickerMonthWeekCalendarItemVM>();
		public List<DatePickerMonthWeekCalendarItemVM> CalendarItems
		{
			get { return calendarItems; }
			set { SetProperty(ref calendarItems, value); }
		}

		public override string ToString()
		{
			return FirstDayOfWeek.ToString();
		}

		public static XColor TextColor
		{
			get
			{
				return ThemeController.XColorDark;
			}
		}


		public static XColor ChromeGrayTextColor
		{
			get
			{
				return ThemeController.Instance.GetDisabledChromeTextColor();
			}
		}
	}
}
