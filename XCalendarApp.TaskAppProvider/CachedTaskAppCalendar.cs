/*
 * Represents one task account as a cached calendar. The calendar refuses new appointments and has
 * no default reminder.
 */
using System;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider.Dto;

namespace XCalendarApp.TaskAppProvider;

public class CachedTaskAppCalendar : CachedCalendar<CalendarDto, CachedTaskAppAppointment, EventDto>, ICalendar
{
    public override bool IsAddAllowed => false;
    public override int? DefaultReminderMinutesBeforeStart => null;

    public override AppointmentSupportedType Supported =>
        AppointmentSupportedType.Single | AppointmentSupportedType.Occurrence | AppointmentSupportedType.Invitees |
        AppointmentSupportedType.Reminder | AppointmentSupportedType.Reminder;

    /// <summary>
    /// Only a change of the account name counts as a change to the calendar. No other field is
    /// compared.
    /// </summary>
    public override bool HasChanged(CalendarDto lastProviderCalendarItem)
    {
        return lastProviderCalendarItem.CalendarName != ProviderCalendarItem.CalendarName;
    }
}
