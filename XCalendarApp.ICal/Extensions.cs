using CalDav.iCalendar;
using System;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ICal
{
    public static class Extensions
    {
        public static TZDateTime CalendarDateTimeToTZ(this CalendarDateTime cdt, string calendarTimeZoneId)
        {
            // All-day values carry no time zone, so they are built with zone id 0 instead of a
            // looked-up zone.
            if (cdt.IsDate)
            {
                return new TZDateTime(cdt.DateTime, 0);
            }
            // Zone falls back from the value's own zone to the calendar's zone to the app default
            // Olson id.
            var xtz = TimeZoneHelper.Instance.GetTimeZone(cdt.TimeZone ?? calendarTimeZoneId ?? AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId);
                
            return new TZDateTime(cdt.DateTime, xtz.DallaLinId);
        }

        public static CalendarDateTime ToCalendarDateTime(this TZDateTime tzDateTime, string calendarTimeZoneId)
        {
            // All-day values are written as dates, without a zone.
            if (tzDateTime.TimeZoneId == TZDateTime.TZ_ALLDAY)
            {
                return new CalendarDateTime(true, null, tzDateTime.UnspecifiedDateTime);
            }
            // Timed values are written as the wall-clock time in the calendar's zone, or in the app
            // default Olson id when the calendar has none.
            var timeZoneId = calendarTimeZoneId ?? AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId;
            var xtz = TimeZoneHelper.Instance.GetTimeZone(timeZoneId);
            var local = new TZDateTime(tzDateTime.ToUtcDateTime().Ticks, xtz.DallaLinId);
            return new CalendarDateTime(false, timeZoneId, local.UnspecifiedDateTime);
        }
    }
}
