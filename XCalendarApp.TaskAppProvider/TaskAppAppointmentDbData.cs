/*
 * Storage record type for task appointments. It closes AppointmentDbData over EventDto and is
 * named in the SQL storage registration.
 */
using System.Text.Json;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Timezones;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider.Dto;

namespace XCalendarApp.TaskAppProvider;

public class TaskAppAppointmentDbData : AppointmentDbData<EventDto>
{
}
