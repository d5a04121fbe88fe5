/*
 * One month page of the date picker. It holds the month's first day, its grid of weeks built by
 * DatePickerMonthsVM, and a selected-day marker for each week.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.ContentView;

namespace XCalendarApp.Native.ViewModels.DatePicker
{
	public class DatePickerMonthVM : ContentViewPageBase
    {
		/// <summary>
		/// A page is identified by the first day of its month.
		/// </summary>
		public override AppDate Date => FirstDayOfMonth;
		public AppDate FirstDayOfMonth { get; set; }
		public AppDate FirstDayOfMonthFirstWeek { get; set; }
		public AppDate LastDayOfMonthLastWeek { get; set; }
		public WeekHeaderDescription WeekHeaderDescription { get; set; }
		public DatePickerMonthWeekVM[] Weeks { get; set; }
		public string MonthName { get; set; }
		public string YearName { get; set; }

		public static XColor HeaderTextColor
		{
			get
			{
				return ThemeController.XColorDark;
			}
		}

		/// <summary>
		/// Sets the selection in each week: the week that contains the date gets that day's index,
		/// and every other week gets -1. Null padding weeks are skipped.
		/// </summary>
		internal void SetSelectedDate(AppDate date)
		{
			foreach (var week in Weeks)
			{
				if (week != null)
				{
					var dayOfWeek = GetSelectedDayIndex(week, date);
					week.SelectedDayIndex = dayOfWeek;
				}
			}
		}

		/// <summary>
		/// Searches the week's days in order and returns -1 when the date is not among them.
		/// </summary>
		private int GetSelectedDayIndex(DatePickerMonthWeekVM week, AppDate date)
		{
			for (var i = 0; i < week.Days.Length; i++)
			{
				if (week.Days[i].Day == date)
					return i;
			}
			return -1;
		}
	}
}
