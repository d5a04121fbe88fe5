namespace XCalendarApp.Common.Timezones.DateTimes
{
    /// <summary>
    /// Time zone ids as web service dates carry them.
    /// </summary>
    public static class WdsDateTime
    {
        public const short AllDayTimeZoneId = TimeZoneId.AllDay;
    }
}
