/*
 * Turns a task from the task app into the fields of a read-only appointment. The task is placed on
 * its due date, and the appointment links back to the task.
 */
using BraneLin.Apps.Common.Extensions;
using PrideTia.Apps.Common;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider.Dto;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.TaskAppProvider;

public class CachedTaskAppAppointment : CachedAppointment<EventDto>
{
    public override CalendarItemType CalendarItemType => CalendarItemType.Task;
    /// <summary>
    /// Enabled and OccurrenceEnabled both report None, so neither the appointment nor any
    /// occurrence can be edited. ReadOnlyReason supplies the localized explanation.
    /// </summary>
    public override AppointmentSupportedType Enabled => AppointmentSupportedType.None;
    protected override AppointmentSupportedType OccurrenceEnabled => AppointmentSupportedType.None;
    public override string ReadOnlyReason => Localizer.GetString("ReadOnlyReasonReadOnlyCalendar");

    protected override CachedAppointmentFields MapToAppointmentFieldValues(EventDto value)
    {
        CachedAppointmentFields fields = new CachedAppointmentFields();
        fields.Subject = value.Title;

        var endDate = value.EndDate.FromDateString();
        var endTime = value.EndTime.FromTimeString();

        // A task with no due time becomes an all-day entry covering its due day. A task with a due
        // time becomes a 30-minute slot starting at that time, so a task due at 14:00:00 runs from
        // 14:00 to 14:30.
        if (endTime == null)
        {
            fields.StartDateTime = new TZDateTime(endDate.Year, endDate.Month, endDate.Day);
            fields.EndDateTime = fields.StartDateTime.AddDays(1);
            fields.IsAllDay = true;
        }
        else
        {
            var start = new TZDateTime(endDate.Year, endDate.Month, endDate.Day, endTime.Value.Hour, endTime.Value.Minute, endTime.Value.Second);
            fields.StartDateTime = start;
            fields.EndDateTime = start.AddMinutes(30);
            fields.IsAllDay = false;
        }

        fields.RecurrenceType = RecurrenceType.None;
        fields.IsMeeting = false;
        fields.MeetingUrl = null;
        fields.IsUserOrganizer = false;

        // Url is a URI built from the task's Id, so each appointment refers back to its own task.
        fields.Url = XUri.CreateOpenTaskUri(value.Id.ToString()).ToString();
        fields.RsvpStatus = RsvpType.None;

        return fields;
    }
}
