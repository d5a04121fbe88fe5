/*
 * Holds the seconds in one day: 24 * 60 * 60 = 86400.
 */
namespace XCalendarApp.Common.Timezones.DateTimes
{
    public static class AppTime
    {
        public const int SecondsInDay = 24 * 60 * 60;
    }
}
