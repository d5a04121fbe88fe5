/*
 * Computes a fixed span around AppDate.Today and publishes its bounds and counts as static
 * properties shared by all readers. The static constructor runs Reset once, and a later call
 * recomputes every value from the current day. The span starts five years before the current month
 * and ends ten years after FirstDayOfApplication.
 */
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Native.ViewModels.Common
{
    /// <summary>
    /// These are the first and last day of this application that can be (scrolled to) in the UI
    /// </summary>
    public static class ApplicationDates
    {
        const int YearsOfHistory = 5;
        const int YearsInFuture = 5;

        public static AppDate FirstDayOfApplication { get; private set; }
        public static AppDate LastDayOfApplication { get; private set; }

        public static AppDate FirstMonthOfApplication { get; private set; }
        public static AppDate LastMonthOfApplication { get; private set; }

        public static int TotalDayCount { get; private set; }

        public static int TotalWeekCount { get; private set; }

        public static int TotalMonthCount { get; private set; }

        public static int TotalYearCount { get; private set; }
        public static int FirstYearOfApplication { get; private set; }

        static ApplicationDates()
        {
            Reset();
        }

        public static void Reset()
        {
            var first = AppDate.Today.AddYears(-YearsOfHistory);
            FirstMonthOfApplication = new AppDate(first.Year, first.Month, 1);
            FirstDayOfApplication = FirstMonthOfApplication.GetFirstDayOfWeek();

            // The end is measured from FirstDayOfApplication, not FirstMonthOfApplication. So if
            // GetFirstDayOfWeek returns a day in the previous month, LastMonthOfApplication lands
            // one month earlier as well.
            var last = FirstDayOfApplication.AddYears(YearsOfHistory).AddYears(YearsInFuture);
            LastMonthOfApplication = new AppDate(last.Year, last.Month, 1);
            // AddMonths(1).AddDays(-1) turns the first of the last month into that month's final
            // day before GetLastDayOfWeek is applied.
            LastDayOfApplication = LastMonthOfApplication.AddMonths(1).AddDays(-1).GetLastDayOfWeek();

            int diffOfCal_Years = LastMonthOfApplication.Year - FirstMonthOfApplication.Year;
            int diffOfCal_Months = LastMonthOfApplication.Month - FirstMonthOfApplication.Month;
            // The day difference leaves out one end of the span. The week count adds that day
            // back, so a difference of 34 days gives 35 / 7 = 5 weeks.
            TotalDayCount = (int)(LastDayOfApplication - FirstDayOfApplication).TotalDays;
            TotalWeekCount = ((int)(LastDayOfApplication - FirstDayOfApplication).TotalDays + 1) / 7;
            // For first month 6 of year Y and last month 6 of year Y+10, this gives 10 * 12 + 0 =
            // 120 months and 11 years.
            TotalMonthCount = diffOfCal_Years * 12 + diffOfCal_Months;
            TotalYearCount = diffOfCal_Years + 1;
            FirstYearOfApplication = FirstMonthOfApplication.Year;
        }
    }
}
