/*
 * Holds a pending change to one occurrence of a series: the new field values, the original start
 * that identifies the occurrence within the series, and whether the occurrence is to be updated or
 * deleted.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.ProviderBase
{
    public class CachedAppointmentOccurrenceFields : CachedAppointmentFields
    {
        public CachedAppointmentOccurrenceFields()
        {
        }

        public CachedAppointmentOccurrenceFields(TZDateTime originalStartDateTime, SyncOperation syncOperation, IAppointmentFields newAppointmentFields)
            : base(newAppointmentFields)
        {
            this.OriginalStartDateTime = originalStartDateTime;
            this.SyncOperation = syncOperation;
        }

        #region Common
        public TZDateTime OriginalStartDateTime { get; set; }
        public SyncOperation SyncOperation { get; set; }
        #endregion
    }
}
