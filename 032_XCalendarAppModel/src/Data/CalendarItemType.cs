namespace XCalendarApp.Model.Data
{
    /// <summary>
    /// Numbers start at 1, so 0 is no valid item type.
    /// </summary>
    public enum CalendarItemType
    {
        Appointment = 1,
        Birthday = 2
    }
}
