namespace XCalendarApp.Model.Recurrences
{
    /// <summary>
    /// The day a relative monthly or yearly pattern falls on: a named day of the week, or any day,
    /// any weekday (Monday to Friday) or any weekend day, as in the EWS DayOfWeekType.
    /// </summary>
    public enum RecurrenceDayOfWeekType
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Day,
        Weekday,
        WeekendDay
    }
}
