namespace CalDav.iCalendar
{
    /// <summary>
    /// A property of the calendar object itself, e.g. Name "X-WR-CALNAME" with its text Value.
    /// </summary>
    public class CalendarProperty
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
