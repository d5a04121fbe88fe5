/*
 * Holds the fixed span the calendar views cover, from the month five years before today to the
 * month five years after, each end widened to whole weeks. The static constructor runs Reset, so
 * all values exist before first use, and calling Reset again re-anchors every bound and total on
 * the current day.
 */
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;

namespace XCalendarApp.ViewModels.Common;

public static class ApplicationDates
{
	const int YearsOfHistory = 5;
	const int YearsInFuture = 5;

	static ApplicationDates()
	{
		Reset();
	}

	public static AppDate FirstDayOfApplication { get; private set; }
	public static AppDate LastDayOfApplication { get; private set; }
	public static AppDate FirstMonthOfApplication { get; private set; }
	public static AppDate LastMonthOfApplication { get; private set; }
	public static int TotalDayCount { get; private set; }
	public static int TotalWeekCount { get; private set; }
	public static int TotalMonthCount { get; private set; }
	public static int TotalYearCount { get; private set; }
	public static int FirstYearOfApplication { get; private set; }

	public static void Reset()
	{
		// anchor at 5 years in the past with an empty margin
		var past = AppDate.Today.AddYears(-YearsOfHistory);
		FirstMonthOfApplication = new AppDate(past.Year, past.Month, 1);
		FirstDayOfApplication = FirstMonthOfApplication.GetFirstDayOfWeek();

		// anchor at a future date with an empty margin
		var future = FirstMonthOfApplication.AddYears(YearsOfHistory).AddYears(YearsInFuture);
		LastMonthOfApplication = new AppDate(future.Year, future.Month, 1);
		// Adding a month to the first of the last month and stepping back one day gives that
		// month's last day, which is then moved out to the end of its week.
		LastDayOfApplication = future.AddMonths(1).AddDays(-1).GetLastDayOfWeek(); // add margin

		// sync totals
		var deltaYears = LastMonthOfApplication.Year - FirstMonthOfApplication.Year;
		var deltaMonths = LastMonthOfApplication.Month - FirstMonthOfApplication.Month;

		TotalDayCount = (int)(LastDayOfApplication - FirstDayOfApplication).TotalDays;
		TotalWeekCount = ((int)(LastDayOfApplication - FirstDayOfApplication).TotalDays + 1) / 7;
		// When both anchors fall in the same month, deltaMonths is 0 and deltaYears is 10, so this
		// gives 120 and TotalYearCount becomes 11.
		TotalMonthCount = (deltaYears * 12) + deltaMonths;
		TotalYearCount = deltaYears + 1;

		FirstYearOfApplication = FirstMonthOfApplication.Year;
	}
}
