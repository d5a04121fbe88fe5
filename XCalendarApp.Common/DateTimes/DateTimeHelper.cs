
/*
 * Holds a shared day-first date-time format pattern that ends in a UTC offset.
 */
namespace XCalendarApp.Common.DateTimes
{
    public static class DateTimeHelper
    {
        public const string FormatCompleteDate = @"dd-MM-yyyyTHH:mm:sszzz";

    }
}
