namespace XCalendarApp.Model.Data
{
    /// <summary>
    /// What a calendar of a standard calendar server supports: every field, recurrence, invitees
    /// and answering invitations; no answering by URL and no meeting link.
    /// </summary>
    public static class AppointmentSupportedTypeDefaults
    {
        public const AppointmentSupportedType Supported =
            AppointmentSupportedType.Edit |
            AppointmentSupportedType.Delete |
            AppointmentSupportedType.Subject |
            AppointmentSupportedType.StartEndDateTime |
            AppointmentSupportedType.WholeDay |
            AppointmentSupportedType.CategoryColor |
            AppointmentSupportedType.RecurrencePattern |
            AppointmentSupportedType.Location |
            AppointmentSupportedType.Reminder |
            AppointmentSupportedType.Description |
            AppointmentSupportedType.RecurrencePatternMultipleYears |
            AppointmentSupportedType.Invitees |
            AppointmentSupportedType.Respond |
            AppointmentSupportedType.Emoji;
    }
}
