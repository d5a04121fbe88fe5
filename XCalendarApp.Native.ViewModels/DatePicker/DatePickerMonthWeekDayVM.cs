/*
 * One day cell of a date-picker week. Tapping it passes the date to the owning DatePickerMonthsVM,
 * unless the day lies before the minimum date.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.DatePicker
{
    public class DatePickerMonthWeekDayVM
    {
		private DatePickerMonthsVM parentVM;
		public AppDate Day { get; set; }
		public int DayNumber
		{
			get { return Day.Day; }
		}
		public bool IsLessThanMinimumDate { get; set; }
		public bool IsToday { get; set; }

		/// <summary>
		/// Today is checked first, so today keeps the signal color even when it lies before the
		/// minimum date.
		/// </summary>
		public XColor DayHeaderTextColor
		{
			get
			{
				if (IsToday)
					return ThemeController.Instance.SignalColor;
				if (!IsLessThanMinimumDate)
					return ThemeController.XColorDark;
				return ThemeController.XColorDarkDisabled;
			}
		}

		public DatePickerMonthWeekDayVM(DatePickerMonthsVM parentVM)
		{
			this.parentVM = parentVM;
		}

		public void OnDaySelectedCommand()
		{
			if (!IsLessThanMinimumDate)
			{
				// When parentVM is null, the tap does nothing.
				parentVM?.SetSelectedDate(Day);
			}
		}

		public static XColor DayBackgroundColor
		{
			get
			{
				return ThemeController.Instance.ChromeTransparentBackgroundColor;
			}
		}
	}
}
