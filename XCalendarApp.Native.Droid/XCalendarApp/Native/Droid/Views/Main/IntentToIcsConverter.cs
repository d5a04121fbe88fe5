/*
 * Turns the extras of a calendar Intent (title, begin and end times, all-day flag, location and
 * description) into iCalendar text holding one event. Times are read as longs and converted to
 * UTC. All-day events are then cut to plain dates, and other events are expressed as local times
 * in the app's default time zone. The calendar is then serialized and decoded as UTF-8.
 */
using System.IO;
using Android.Content;
using Android.Views;
using Android.Widget;
using CalDav.iCalendar;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Views.Main;

public class IntentToIcsConverter
{
    private UtcDateTime IntentGetExtraDateTime(Intent intent, string name)
    {
        // A missing extra reads as 0.
        var i = intent.GetLongExtra(name, 0);
        return i.ToUtcDateTime();
    }

    private CalendarDateTime ToCalendarDateTime(UtcDateTime dt, XTimeZone timeZone)
    {
        // The UTC ticks are read again as a date-time in the given zone. Its unspecified local
        // value is then paired with the zone's Olson id.
        var localDateTime = new TZDateTime(dt.Ticks, timeZone.DallaLinId);
        return new CalendarDateTime(false, timeZone.DefaultOlsonId, localDateTime.UnspecifiedDateTime);
    }

    public string Convert(Intent intent)
    {
        string title = intent.GetStringExtra("title");
        var beginTime = IntentGetExtraDateTime(intent, "beginTime");
        var endTime = IntentGetExtraDateTime(intent, "endTime");
        // An all-day event comes as midnight UTC of its first day and of the day after its last.
        var allDay = intent.GetBooleanExtra("allDay", false);
        var eventLocation = intent.GetStringExtra("eventLocation");
        var description = intent.GetStringExtra("description");

        var calendar = new Calendar();
        var ev = new Event();
        calendar.Events.Add(ev);

        ev.Summary = title;
        ev.Location = eventLocation;
        ev.Description = description;

        var timeZone = AppTimeZone.Instance.DefaultTimeZone;

        // All-day bounds become floating dates with no zone id, while timed bounds carry the
        // default zone.
        ev.Start = allDay ? new CalendarDateTime(true, null, beginTime.Date.DateTime) : ToCalendarDateTime(beginTime, timeZone);
        ev.End = allDay ? new CalendarDateTime(true, null, endTime.Date.DateTime) : ToCalendarDateTime(endTime, timeZone);
        
        // The using declaration disposes the stream when Convert returns, after ToArray has copied
        // its bytes.
        using var stream = new MemoryStream();
        var s = new global::CalDav.iCalendar.Serializer();
        s.Serialize(stream, calendar);

        var buffer = stream.ToArray();
        return System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
    }
}
