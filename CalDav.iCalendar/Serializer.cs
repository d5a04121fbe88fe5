/*
 * Converts between iCalendar text and the plain Calendar, Event and CalendarDateTime model, using
 * the Ical.Net object model in between. Reading loads the text into Ical.Net calendars, and
 * ToCalendar and ToEvent copy the supported values across; ToCalendarDateTime turns each date into
 * a wall-clock time plus TZID. Writing runs the other way: ToIcalCalendar and ToIcalEvent rebuild
 * Ical.Net objects, ToCalDateTime and ToIcalTrigger map dates and alarm triggers back, and
 * CalendarSerializer renders the text. Several write steps restore what was read, such as a
 * missing SEQUENCE or the old DTSTAMP, instead of taking the library's defaults. The class keeps
 * no state, so each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using IcalAlarm = Ical.Net.CalendarComponents.Alarm;
using IcalCalendar = Ical.Net.Calendar;
using IcalCalendarCollection = Ical.Net.CalendarCollection;
using IcalEvent = Ical.Net.CalendarComponents.CalendarEvent;
using IcalTimeZone = Ical.Net.CalendarComponents.VTimeZone;
using IcalTrigger = Ical.Net.DataTypes.Trigger;

namespace CalDav.iCalendar
{
    /// <summary>
    /// Reads and writes iCalendar text (RFC 5545). Calendar properties are kept as text; of a time
    /// zone only its TZID and of an event only what Event holds is carried over, so any other
    /// component, property or parameter in the data is dropped.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Read uses this to format Event.DtStamp, and write uses it to parse that string back. A
        /// DtStamp in any other shape does not parse and is not carried over.
        /// </summary>
        const string DtStampFormat = "yyyyMMdd'T'HHmmss'Z'";
        /// <summary>
        /// Write adds this prefix before the invariant-culture id, and GetCategoryID strips it on
        /// read, so a category id survives a round trip.
        /// </summary>
        const string CategoryPrefix = "#OC";

        /// <summary>
        /// Reads every VCALENDAR object of the text. Malformed data throws.
        /// </summary>
        public T Deserialize<T>(TextReader reader) where T : CalendarCollection, new()
        {
            // Creating T lets callers get a subclass of CalendarCollection back. Calendars are
            // added in the order Load yields them.
            var result = new T();
            foreach (var icalCalendar in IcalCalendarCollection.Load(reader))
            {
                result.Add(ToCalendar(icalCalendar));
            }
            return result;
        }

        /// <summary>
        /// Writes the calendar to the stream without a byte order mark; a null encoding means UTF-8.
        /// The stream is left open.
        /// </summary>
        public void Serialize(Stream stream, Calendar calendar, Encoding encoding = null)
        {
            var text = new CalendarSerializer().SerializeToString(ToIcalCalendar(calendar));
            // Encoding.GetBytes never emits a preamble, so no byte order mark is written for any
            // encoding. A null encoding falls back to UTF-8.
            var bytes = (encoding ?? new UTF8Encoding(false)).GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        #region Reading

        private static Calendar ToCalendar(IcalCalendar icalCalendar)
        {
            var calendar = new Calendar();
            foreach (var property in icalCalendar.Properties)
            {
                // Every property is kept as text, PRODID and VERSION included; ToIcalCalendar
                // later skips those so they are not duplicated.
                calendar.Properties.Add(new CalendarProperty { Name = property.Name, Value = property.Value?.ToString() });
            }
            foreach (var timeZone in icalCalendar.TimeZones)
            {
                // Only the TZID is kept, so the zone's STANDARD and DAYLIGHT rules are lost on a
                // round trip.
                calendar.TimeZones.Add(new TimeZone { TZID = timeZone.TzId });
            }
            foreach (var icalEvent in icalCalendar.Events)
            {
                calendar.Events.Add(ToEvent(icalEvent));
            }
            return calendar;
        }

        private static Event ToEvent(IcalEvent icalEvent)
        {
            var evt = new Event();
            evt.UID = icalEvent.Uid;
            evt.Summary = icalEvent.Summary;
            evt.Description = icalEvent.Description;
            evt.Location = icalEvent.Location;
            evt.Start = ToCalendarDateTime(icalEvent.DtStart);
            // A DTEND in the data wins. Without one the end is derived: a date start of 20240301
            // with no DURATION gives an end of 20240302.
            evt.End = icalEvent.DtEnd != null ? ToCalendarDateTime(icalEvent.DtEnd) : GetEndFromDuration(evt.Start, icalEvent.Duration);
            // An event that is not an override has no RecurrenceIdentifier. The ?. then passes
            // null, and ToCalendarDateTime turns that into a null RecurrenceID.
            evt.RecurrenceID = ToCalendarDateTime(icalEvent.RecurrenceIdentifier?.StartTime);

            foreach (var recurrenceRule in icalEvent.RecurrenceRules)
            {
                evt.Recurrences.Add(recurrenceRule.ToString());
            }
            foreach (var date in icalEvent.RecurrenceDates.GetAllDates())
            {
                evt.RDates.Add(ToCalendarDateTime(date));
            }
            // RDATE;VALUE=PERIOD adds an occurrence at the start of each period.
            foreach (var period in icalEvent.RecurrenceDates.GetAllPeriods())
            {
                evt.RDates.Add(ToCalendarDateTime(period.StartTime));
            }
            foreach (var date in icalEvent.ExceptionDates.GetAllDates())
            {
                evt.ExDates.Add(ToCalendarDateTime(date));
            }

            foreach (var icalAlarm in icalEvent.Alarms)
            {
                // A trigger holds a Duration for a relative alarm or a DateTime for an absolute
                // one. Both are copied so ToIcalTrigger can write back whichever is set.
                evt.Alarms.Add(new Alarm
                {
                    Action = icalAlarm.Action,
                    Description = icalAlarm.Description,
                    Trigger = icalAlarm.Trigger == null ? null : new Trigger
                    {
                        Duration = icalAlarm.Trigger.Duration?.ToTimeSpanUnspecified(),
                        DateTime = ToCalendarDateTime(icalAlarm.Trigger.DateTime),
                    }
                });
            }

            foreach (var attendee in icalEvent.Attendees)
            {
                // GetEmail strips a "mailto:" prefix. An address without that prefix is kept
                // exactly as written.
                evt.Attendees.Add(new Contact(GetEmail(attendee.Value), attendee.CommonName)
                {
                    ParticipationStatus = attendee.ParticipationStatus,
                    Role = attendee.Role,
                });
            }
            if (icalEvent.Organizer != null)
            {
                // Only the address and common name of the organizer are read. Its PARTSTAT and
                // ROLE stay null.
                evt.Organizer = new Contact(GetEmail(icalEvent.Organizer.Value), icalEvent.Organizer.CommonName);
            }

            // A STATUS other than the three event values becomes null and is not written back.
            evt.Status = ToStatus(icalEvent.Status);
            // The library reads a missing SEQUENCE as 0; null keeps "not given" apart.
            evt.Sequence = HasProperty(icalEvent, "SEQUENCE") ? icalEvent.Sequence : (int?)null;
            // AsUtc converts a zoned stamp to UTC first, so the string always fits DtStampFormat.
            evt.DtStamp = icalEvent.DtStamp?.AsUtc.ToString(DtStampFormat, CultureInfo.InvariantCulture);
            evt.LastModified = icalEvent.LastModified?.AsUtc;
            // Events with no "#OC" category get a null CategoryID.
            evt.CategoryID = GetCategoryID(icalEvent.Categories);

            return evt;
        }

        private static CalendarDateTime ToCalendarDateTime(CalDateTime calDateTime)
        {
            // Optional values such as RECURRENCE-ID or an alarm's absolute time come in as null,
            // and they stay null.
            if (calDateTime == null)
            {
                return null;
            }
            // Values ending in Z come with the TZID "UTC"; dates and floating times have none.
            return new CalendarDateTime(!calDateTime.HasTime, calDateTime.TzId, DateTime.SpecifyKind(calDateTime.Value, DateTimeKind.Unspecified));
        }

        /// <summary>
        /// RFC 5545 3.6.1: without DTEND the event lasts DURATION; without both, a date lasts one
        /// day and a date-time takes no time. The duration is added to the wall-clock start.
        /// </summary>
        private static CalendarDateTime GetEndFromDuration(CalendarDateTime start, Duration? duration)
        {
            // An event without DTSTART has no end either.
            if (start == null)
            {
                return null;
            }

            TimeSpan length;
            if (duration.HasValue)
            {
                // The length is added to the wall-clock time in the same TZID. For example, a
                // 10:00 start with PT1H30M gives 11:30.
                length = duration.Value.ToTimeSpanUnspecified();
            }
            else
            {
                length = start.IsDate ? TimeSpan.FromDays(1) : TimeSpan.Zero;
            }
            // The end keeps the start's kind and zone, so a date start always gives a date end.
            return new CalendarDateTime(start.IsDate, start.TimeZone, start.DateTime + length);
        }

        private static string GetEmail(Uri calAddress)
        {
            if (calAddress == null)
            {
                return null;
            }

            // OriginalString keeps the address as it was written, not in the form Uri would
            // normalize it to.
            var address = calAddress.OriginalString;
            // The prefix match ignores case, so "MAILTO:a@b" also gives "a@b".
            if (address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring("mailto:".Length);
            }
            return address;
        }

        private static Statuses? ToStatus(string status)
        {
            // Uppercasing means "confirmed" also matches. A null status hits the default and gives
            // null.
            switch (status?.ToUpperInvariant())
            {
                case "TENTATIVE":
                    return Statuses.Tentative;
                case "CONFIRMED":
                    return Statuses.Confirmed;
                case "CANCELLED":
                    return Statuses.Cancelled;
                default:
                    return null;
            }
        }

        private static bool HasProperty(IcalEvent icalEvent, string name)
        {
            // Property names are compared ignoring case.
            return icalEvent.Properties.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The first category of the form "#OC" plus a number, e.g. "#OC7" gives 7; null when
        /// there is none.
        /// </summary>
        private static int? GetCategoryID(IEnumerable<string> categories)
        {
            foreach (var category in categories)
            {
                // NumberStyles.Integer allows a sign and surrounding spaces, so "#OC-3" gives -3.
                // "#OCx" fails to parse, and the loop goes on to the next category.
                if (category != null && category.StartsWith(CategoryPrefix)
                    && int.TryParse(category.Substring(CategoryPrefix.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out int categoryID))
                {
                    return categoryID;
                }
            }
            return null;
        }

        #endregion

        #region Writing

        private static IcalCalendar ToIcalCalendar(Calendar calendar)
        {
            var icalCalendar = new IcalCalendar();

            // PRODID and VERSION are always written by the library itself, so a read-in copy of
            // them is not added a second time.
            var ownProperties = new List<string>();
            foreach (var property in icalCalendar.Properties)
            {
                ownProperties.Add(property.Name);
            }
            foreach (var property in calendar.Properties)
            {
                // The name match ignores case, so "prodid" read from the data is also skipped.
                if (!ownProperties.Contains(property.Name, StringComparer.OrdinalIgnoreCase))
                {
                    icalCalendar.AddProperty(property.Name, property.Value);
                }
            }
            // Time zones go before the events that use them.
            foreach (var timeZone in calendar.TimeZones)
            {
                icalCalendar.TimeZones.Add(new IcalTimeZone(timeZone.TZID));
            }
            foreach (var evt in calendar.Events)
            {
                icalCalendar.Events.Add(ToIcalEvent(evt));
            }
            return icalCalendar;
        }

        private static IcalEvent ToIcalEvent(Event evt)
        {
            var icalEvent = new IcalEvent();
            // A null UID leaves whatever UID the new IcalEvent was created with.
            if (evt.UID != null)
            {
                icalEvent.Uid = evt.UID;
            }
            icalEvent.Summary = evt.Summary;
            icalEvent.Description = evt.Description;
            icalEvent.Location = evt.Location;
            icalEvent.DtStart = ToCalDateTime(evt.Start);
            // End is always written as DTEND, even when the read data gave a DURATION instead.
            icalEvent.DtEnd = ToCalDateTime(evt.End);
            if (evt.RecurrenceID != null)
            {
                icalEvent.RecurrenceIdentifier = new RecurrenceIdentifier(ToCalDateTime(evt.RecurrenceID), null);
            }

            foreach (var recurrence in evt.Recurrences)
            {
                // The RRULE text is parsed back from the form ToString produced on read.
                icalEvent.RecurrenceRules.Add(new RecurrencePattern(recurrence));
            }
            foreach (var date in evt.RDates.TZDateTimes)
            {
                icalEvent.RecurrenceDates.Add(ToCalDateTime(date));
            }
            foreach (var date in evt.ExDates.TZDateTimes)
            {
                icalEvent.ExceptionDates.Add(ToCalDateTime(date));
            }

            foreach (var alarm in evt.Alarms)
            {
                icalEvent.Alarms.Add(new IcalAlarm
                {
                    Action = alarm.Action,
                    Description = alarm.Description,
                    Trigger = ToIcalTrigger(alarm.Trigger),
                });
            }

            foreach (var attendee in evt.Attendees)
            {
                icalEvent.Attendees.Add(new Attendee("mailto:" + attendee.Email)
                {
                    CommonName = attendee.CommonName,
                    ParticipationStatus = attendee.ParticipationStatus,
                    Role = attendee.Role,
                });
            }
            if (evt.Organizer != null)
            {
                icalEvent.Organizer = new Organizer("mailto:" + evt.Organizer.Email) { CommonName = evt.Organizer.CommonName };
            }

            if (evt.Status != null)
            {
                // The enum name is uppercased, so Statuses.Cancelled is written as "CANCELLED",
                // which matches what ToStatus reads.
                icalEvent.Status = evt.Status.Value.ToString().ToUpperInvariant();
            }
            if (evt.Sequence != null)
            {
                icalEvent.Sequence = evt.Sequence.Value;
            }
            else
            {
                // The library writes SEQUENCE:0 by default; an event read without one stays
                // without it.
                icalEvent.Properties.Remove("SEQUENCE");
            }
            // Without a readable DtStamp the library stamps the current time.
            if (DateTime.TryParseExact(evt.DtStamp, DtStampFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dtStamp))
            {
                // The parsed time carries no zone of its own. UtcTzId marks it as UTC, so it is
                // written with a trailing Z.
                icalEvent.DtStamp = new CalDateTime(dtStamp, CalDateTime.UtcTzId, true);
            }
            if (evt.LastModified != null)
            {
                // Local times are converted to UTC. Utc and Unspecified times are taken as already
                // UTC, which matches the way the read side stores LastModified.
                var lastModified = evt.LastModified.Value.Kind == DateTimeKind.Local ? evt.LastModified.Value.ToUniversalTime() : evt.LastModified.Value;
                icalEvent.LastModified = new CalDateTime(DateTime.SpecifyKind(lastModified, DateTimeKind.Unspecified), CalDateTime.UtcTzId, true);
            }
            if (evt.CategoryID != null)
            {
                // Only this one category is written, so any other CATEGORIES text from the data is
                // not kept.
                icalEvent.Categories.Add(CategoryPrefix + evt.CategoryID.Value.ToString(CultureInfo.InvariantCulture));
            }

            return icalEvent;
        }

        private static IcalTrigger ToIcalTrigger(Trigger trigger)
        {
            // When both are set, the duration wins and the absolute time is dropped.
            if (trigger?.Duration != null)
            {
                return new IcalTrigger(Duration.FromTimeSpanExact(trigger.Duration.Value));
            }
            if (trigger?.DateTime != null)
            {
                var icalTrigger = new IcalTrigger { DateTime = ToCalDateTime(trigger.DateTime) };
                // Without VALUE=DATE-TIME the library writes the trigger as an empty duration.
                icalTrigger.SetValueType("DATE-TIME");
                return icalTrigger;
            }
            // An alarm whose trigger has neither value gets a null trigger.
            return null;
        }

        private static CalDateTime ToCalDateTime(CalendarDateTime calendarDateTime)
        {
            if (calendarDateTime == null)
            {
                return null;
            }
            if (calendarDateTime.IsDate)
            {
                // Only the calendar date is kept, and the time of day is dropped.
                return new CalDateTime(DateOnly.FromDateTime(calendarDateTime.DateTime), null, null);
            }
            // A time in a zone that is UTC under another name (e.g. "Etc/UTC") is written in the UTC
            // form (ending in Z, no TZID); RFC 5545 allows no TZID on such a value.
            var timeZone = calendarDateTime.TimeZone;
            // Unknown IDs and zones other than UTC keep their TZID as given.
            if (timeZone != null && TimeZoneInfo.TryConvertIanaIdToWindowsId(timeZone, out var windowsId) && windowsId == "UTC")
            {
                timeZone = CalDateTime.UtcTzId;
            }
            // The value is passed on as wall-clock time; the kind is cleared so the TZID alone
            // decides the zone.
            return new CalDateTime(DateTime.SpecifyKind(calendarDateTime.DateTime, DateTimeKind.Unspecified), timeZone, true);
        }

        #endregion
    }
}
