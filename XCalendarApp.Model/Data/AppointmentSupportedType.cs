using System;

namespace XCalendarApp.Model.Data
{
    /// <summary>
    /// Capability bits; test a combination with IsSet. Value 2048 is not used.
    /// </summary>
    [Flags]
    public enum AppointmentSupportedType
    {
        None = 0,

        Edit = 1,
        Delete = 2,

        // Appointment fields
        Subject = 4,
        StartEndDateTime = 8,
        WholeDay = 16,
        CategoryColor = 32,
        RecurrencePattern = 64,
        Location = 128,
        Reminder = 256,
        Description = 512,
        RecurrencePatternMultipleYears = 1024,
        Invitees = 4096,

        Respond = 8192,
        /// <summary>
        /// Answering happens through a web page, not through the account.
        /// </summary>
        RespondByUrl = 16384,      // Shows a popup with accept/decline/tentative buttons
        MeetingUrl = 32768,        // Shows a meeting url link at the top of appointment detail

        Emoji = 65536,

        // Provider capabilities the views do not show yet
        BusyStatus = 131072,       // Free/busy state (show as)
        Visibility = 262144,       // Public or private
        Share = 524288,
        Pin = 1048576,
        Single = 2097152,
        Occurrence = 4194304,
    }
}
