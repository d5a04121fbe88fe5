/*
 * Extends an appointment with a time-zone-aware start time for the occurrence.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase
{
    public interface IAppointmentOccurence : IAppointment
    {
        TZDateTime OriginalStartDateTime { get; }
    }
}
