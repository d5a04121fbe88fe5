namespace XCalendarApp.Model.Data
{
    /// <summary>
    /// Numbers start at 1, so 0 is no valid item type.
    /// </summary>
    public enum CalendarItemType
    {
        Appointment = 1,
        Birthday = 2,
        /// <summary>
        /// An open task with a due date, read from the task app; it opens through its Url.
        /// </summary>
        Task = 3
    }
}
