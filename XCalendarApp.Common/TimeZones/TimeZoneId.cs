namespace XCalendarApp.Common.Timezones.DateTimes
{
    /// <summary>
    /// Special values of TZDateTime.TimeZoneId.
    /// </summary>
    public static class TimeZoneId
    {
        /// <summary>
        /// An all-day date, not bound to any time zone.
        /// </summary>
        public const short AllDay = TZDateTime.TZ_ALLDAY;

        /// <summary>
        /// The zone is not known, as XTimeZone.UnknownID.
        /// </summary>
        public const short Undefined = XTimeZone.UnknownID;
    }
}
