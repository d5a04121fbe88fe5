/*
 * Sync state of an appointment: None is 0 and Error is 2.
 */
namespace XCalendarApp.Model.Data
{
    public enum AppointmentSyncStatus
    {
        None,
        Error = 2,
    }
}
