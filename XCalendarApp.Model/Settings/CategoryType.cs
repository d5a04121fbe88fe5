namespace XCalendarApp.Model.Settings
{
    /// <summary>
    /// Defines category type
    /// In some Calendar project versions it was
    /// possible to use different categories for
    /// calendar, appointments and tasks. This flag
    /// is used to distinct categories for different 
    /// usage. If this flag does not match category 
    /// its not shown.
    /// </summary>
    public enum CategoryType
    {
        /// <summary>
        /// This category can be used for calendar displaying
        /// usage
        /// </summary>
        CalendarCategory = 1,

        /// <summary>
        /// This category can be used for appointment
        /// manipulation.
        /// </summary>
        AppointmentCategory = 2,

        /// <summary>
        /// This category can be used for task
        /// manipulation.
        /// </summary>
        TaskCategory = 3,
    }
}
