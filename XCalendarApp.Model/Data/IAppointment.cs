/*
 * Adds account-side state to the appointment fields: the pending sync operation and status, which
 * edits are enabled and why the item is read-only, the owning account and calendar, and recurrence
 * data with a UTC date-range test.
 */
using System;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.Model.Data
{
    public interface IAppointment : IAppointmentFields, ICalendarItem
    {
        SyncOperation SyncOperation { get; }

        AppointmentSyncStatus SyncStatus { get; }

        string SyncStatusMessage { get; }

        AppointmentSupportedType Enabled { get; }

        string ReadOnlyReason { get; }

        Guid AccountID { get; }

        ICalendar Calendar { get; }

        bool IsRecurrence { get; }

        TZDateTime? RecurrenceEndDate { get; }

        bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate);

        string GetRecurrenceDebugData();
    }
}
