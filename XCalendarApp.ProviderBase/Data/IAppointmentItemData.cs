/*
 * Read-only view of one appointment item's ID and its sync operation, status and status message.
 */
using PrideTia.Apps.Model.Domain.Sync;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase.Data
{
    public interface IAppointmentItemData
    {
        Guid AppointmentItemID { get; }
        SyncOperation SyncOperation { get; }
        AppointmentSyncStatus SyncStatus { get; }
        string SyncStatusMessage { get; }
    }
}
