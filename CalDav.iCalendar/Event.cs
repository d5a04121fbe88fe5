using System;
using System.Collections.Generic;
using System.Linq;

namespace CalDav.iCalendar
{
    /// <summary>
    /// A VEVENT. HRef, ETag and AccountEmail are not part of the iCalendar data: they are set by the
    /// code that loads the event from a server. CategoryID is the app category, kept in the data as
    /// the CATEGORIES value "#OC" followed by the id, e.g. "#OC7".
    /// </summary>
    public class Event
    {
        public string UID { get; set; }
        public string Summary { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public CalendarDateTime Start { get; set; }
        /// <summary>
        /// DTEND, or when the data has none, the start plus DURATION (one day for a date without
        /// DURATION, no time for a date-time without it).
        /// </summary>
        public CalendarDateTime End { get; set; }
        /// <summary>
        /// RECURRENCE-ID; set only on a modified or cancelled occurrence of a recurring event.
        /// </summary>
        public CalendarDateTime RecurrenceID { get; set; }
        /// <summary>
        /// The RRULE values, without the "RRULE:" name, e.g. "FREQ=WEEKLY;INTERVAL=2;BYDAY=MO".
        /// </summary>
        public List<string> Recurrences { get; set; } = new List<string>();
        public CalendarDateTimes RDates { get; set; } = new CalendarDateTimes();
        public CalendarDateTimes ExDates { get; set; } = new CalendarDateTimes();
        public List<Alarm> Alarms { get; set; } = new List<Alarm>();
        public List<Contact> Attendees { get; set; } = new List<Contact>();
        public Contact Organizer { get; set; }
        public Statuses? Status { get; set; }
        public int? Sequence { get; set; }
        /// <summary>
        /// DTSTAMP in UTC basic format, e.g. "20240102T030405Z".
        /// </summary>
        public string DtStamp { get; set; }
        /// <summary>
        /// LAST-MODIFIED in UTC.
        /// </summary>
        public DateTime? LastModified { get; set; }
        public int? CategoryID { get; set; }

        public string HRef { get; set; }
        public string ETag { get; set; }
        public string AccountEmail { get; set; }

        public bool IsAllDay
        {
            get { return Start != null && Start.IsDate; }
        }

        /// <summary>
        /// Deep copy: changing the copy, its lists or the objects in them leaves this event as it
        /// was.
        /// </summary>
        public Event Clone()
        {
            return new Event
            {
                UID = UID,
                Summary = Summary,
                Description = Description,
                Location = Location,
                Start = Start?.Clone(),
                End = End?.Clone(),
                RecurrenceID = RecurrenceID?.Clone(),
                Recurrences = Recurrences.ToList(),
                RDates = RDates.Clone(),
                ExDates = ExDates.Clone(),
                Alarms = Alarms.Select(a => a.Clone()).ToList(),
                Attendees = Attendees.Select(a => a.Clone()).ToList(),
                Organizer = Organizer?.Clone(),
                Status = Status,
                Sequence = Sequence,
                DtStamp = DtStamp,
                LastModified = LastModified,
                CategoryID = CategoryID,
                HRef = HRef,
                ETag = ETag,
                AccountEmail = AccountEmail,
            };
        }

        /// <summary>
        /// Compares the calendar content. DtStamp is left out, because feeds often stamp every
        /// download with the current time, and so are HRef, ETag and AccountEmail, which are not
        /// calendar content.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Event;
            if (other == null)
            {
                return false;
            }

            return UID == other.UID
                && Summary == other.Summary
                && Description == other.Description
                && Location == other.Location
                && Start == other.Start
                && End == other.End
                && RecurrenceID == other.RecurrenceID
                && SequenceEqual(Recurrences, other.Recurrences, (a, b) => a == b)
                && SequenceEqual(RDates.TZDateTimes, other.RDates.TZDateTimes, (a, b) => a == b)
                && SequenceEqual(ExDates.TZDateTimes, other.ExDates.TZDateTimes, (a, b) => a == b)
                && SequenceEqual(Alarms, other.Alarms, AlarmEquals)
                && SequenceEqual(Attendees, other.Attendees, ContactEquals)
                && ContactEquals(Organizer, other.Organizer)
                && Status == other.Status
                && Sequence == other.Sequence
                && LastModified == other.LastModified
                && CategoryID == other.CategoryID;
        }

        public override int GetHashCode()
        {
            return UID?.GetHashCode() ?? 0;
        }

        private static bool SequenceEqual<T>(List<T> list1, List<T> list2, Func<T, T, bool> equals)
        {
            return list1.Count == list2.Count && list1.Zip(list2, equals).All(equal => equal);
        }

        private static bool AlarmEquals(Alarm alarm1, Alarm alarm2)
        {
            if (alarm1 == null || alarm2 == null)
            {
                return alarm1 == alarm2;
            }
            return alarm1.Action == alarm2.Action
                && alarm1.Description == alarm2.Description
                && alarm1.Trigger?.Duration == alarm2.Trigger?.Duration
                && alarm1.Trigger?.DateTime == alarm2.Trigger?.DateTime;
        }

        private static bool ContactEquals(Contact contact1, Contact contact2)
        {
            if (contact1 == null || contact2 == null)
            {
                return contact1 == contact2;
            }
            return contact1.Email == contact2.Email
                && contact1.CommonName == contact2.CommonName
                && contact1.ParticipationStatus == contact2.ParticipationStatus
                && contact1.Role == contact2.Role;
        }
    }
}
