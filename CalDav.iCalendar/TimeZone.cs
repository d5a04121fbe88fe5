namespace CalDav.iCalendar
{
    /// <summary>
    /// A VTIMEZONE, known only by its TZID; its rules are neither read nor written.
    /// </summary>
    public class TimeZone
    {
        public string TZID { get; set; }
    }
}
