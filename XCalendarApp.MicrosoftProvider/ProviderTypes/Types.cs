/*
 * Newtonsoft.Json data shapes for the Microsoft Graph calendar, contact, subscription and user
 * replies and requests, with JsonProperty mapping the "@odata.*" and "@removed" annotations and
 * the short ID-token claim names onto readable properties. Most types are plain carriers; only
 * Event has behaviour, turning its Start, End and OriginalStart values plus a time zone name into
 * TZDateTime values through DateTimeTimeZoneHelper and TimeZoneHelper. The sync replies carry
 * delta and next links that ProviderExtensions parses into tokens, and Event and Contact carry the
 * OData context that ProviderExtensions reads to flag deletions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.TimeZones;

namespace XCalendarApp.MicrosoftProvider.ProviderTypes
{
    // Calendar ------------

    public class Calendar
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Color { get; set; }
        public string ChangeKey { get; set; }
        public bool CanEdit { get; set; }
    }

    public class CalendarsResponse
    {
        /// <summary>
        /// Holds the entries of the reply's "value" array.
        /// </summary>
        public List<Calendar> value { get; set; }
    }

    // Contacts ------------

    public class Contact
    {
        /// <summary>
        /// ProviderExtensions.IsDeleted reads this value and treats one ending in "$deletedEntity"
        /// as a deletion; it does not look at Removed.
        /// </summary>
        [JsonProperty(PropertyName = "@odata.context")]
        public string ODataContext { get; set; }

        public string Id { get; set; }
        public string DisplayName { get; set; }
        public List<EmailAddress> EmailAddresses { get; set; }
        public DateTime? Birthday { get; set; }
		/// <summary>
		/// Non-nullable, so a reply without this field leaves DateTime's default here rather than
		/// null.
		/// </summary>
		public DateTime LastModifiedDateTime { get; set; }

        /// <summary>
        /// Set by Graph delta replies on contacts that were removed.
        /// </summary>
        [JsonProperty(PropertyName = "@removed")]
        public object Removed { get; set; }
	}

    public class CreateSubscriptionResponse
    {
        [JsonProperty(PropertyName = "@odata.context")]
        public string OdataContext { get; set; }

        [JsonProperty(PropertyName = "@odata.id")]
        public string OdataId { get; set; }

        [JsonProperty(PropertyName = "@odata.type")]
        public string OdataType { get; set; }

        public string ChangeType { get; set; }
        public string ClientState { get; set; }
        public string Id { get; set; }
        public string NotificationURL { get; set; }
        public string Resource { get; set; }
        /// <summary>
        /// Kept as the raw string from the reply, unlike SubscriptionRequest, which sends a
        /// DateTime?.
        /// </summary>
        public string SubscriptionExpirationDateTime { get; set; }
    }
    public class EmailAddress
    {
        public string Address { get; set; }
        public string Name { get; set; }
    }


    public class Event
    {
        [JsonProperty(PropertyName = "@odata.context")]
        public string ODataContext { get; set; }
        public string Id { get; set; }

        public string ChangeKey { get; set; }
        public List<string> Categories { get; set; }
        public DateTime? CreatedDateTime { get; set; }
        /// <summary>
        /// Nullable; ProviderExtensions.GetLastUpdated returns null when this is unset or still at
        /// year 1.
        /// </summary>
        public DateTime? LastModifiedDateTime { get; set; }

        public string Subject { get; set; }

        public string BodyPreview { get; set; }
        public Body Body { get; set; }

        public string Importance { get; set; }
        /// <summary>
        /// Start and End pair a wall-clock DateTime with a zone name; the Get*TZ* methods below
        /// combine them with the original zone names to build TZDateTime values.
        /// </summary>
        public DateTimeTimeZone Start { get; set; }
        public DateTimeTimeZone End { get; set; }

        public int? ReminderMinutesBeforeStart { get; set; }
        public bool IsReminderOn { get; set; }
        public Location Location { get; set; }
        public ResponseStatus ResponseStatus { get; set; }

        public string ShowAs { get; set; }
        public bool IsAllDay { get; set; }

        public bool? IsCancelled { get; set; }
        public bool IsOrganizer { get; set; }
        public bool? ResponseRequested { get; set; }

        public const string EVENTTYPE_SINGLEINSTANCE = "SingleInstance";    // Event is a single instance
        public const string EVENTTYPE_OCCURENCE = "Occurrence";             // Event is an occurrence of a recurring event series
        public const string EVENTTYPE_EXCEPTION = "Exception";              // Event is an exception of a recurring event series
        public const string EVENTTYPE_SERIESMASTER = "SeriesMaster";        // Event is the recurring master event series master

                               // One of the event class constants
        public string Type { get; set; }           // Use for for recurring master only to identify the master. Use seriesMasterId to identify the series the event occurrence or exception belongs to

        public string SeriesMasterId { get; set; }

        public List<Attendee> Attendees { get; set; }
        /// <summary>
        /// Pattern and Range of a series; GetTZOriginalStart reads Range.RecurrenceTimeZone from
        /// the series master.
        /// </summary>
        public MSPatternedRecurrence Recurrence { get; set; }

        public string OriginalEndTimeZone { get; set; }
        public string OriginalStartTimeZone { get; set; }
        /// <summary>
        /// For an occurrence or exception, the start it had in the series before any change;
        /// GetTZOriginalStart converts it.
        /// </summary>
        public DateTime? OriginalStart { get; set; }

        public Organizer Organizer { get; set; }

        public string iCalUId { get; set; }
        public string WebLink { get; set; }
        public OnlineMeeting OnlineMeeting { get; set; }

        /// <summary>
        /// Set by Graph delta replies on events that were removed.
        /// </summary>
        [JsonProperty(PropertyName = "@removed")]
        public object Removed { get; set; }

        public TZDateTime GetTZStart()
        {
            // Uses the start zone name for both the start and, in GetTZEnd, OriginalEndTimeZone
            // for the end, with IsAllDay passed through so the helper can treat all-day values
            // differently.
            return DateTimeTimeZoneHelper.CreateTZDateTime(IsAllDay, this.Start, this.OriginalStartTimeZone);
        }
        public TZDateTime GetTZEnd()
        {
            return DateTimeTimeZoneHelper.CreateTZDateTime(IsAllDay, this.End, this.OriginalEndTimeZone);
        }

        // An occurrence will not have a recurrence timezone or a local OriginalStart.
        // So, we need the series master to calatulate these TZDateTime values.
        public TZDateTime GetOccurrenceTZStart(Event seriesMaster)
        {
            // Takes all-day status and zone names from the series master but the instant from this
            // occurrence's own Start, so seriesMaster must not be null.
            return DateTimeTimeZoneHelper.CreateTZDateTime(seriesMaster.IsAllDay, this.Start, seriesMaster.OriginalStartTimeZone);
        }
        public TZDateTime GetOccurrenceTZEnd(Event seriesMaster)
        {
            return DateTimeTimeZoneHelper.CreateTZDateTime(seriesMaster.IsAllDay, this.End, seriesMaster.OriginalEndTimeZone);
        }

        /// <summary>
        /// Three cases: no OriginalStart falls back to this event's Start as a timed value; an
        /// all-day master yields an all-day value; otherwise OriginalStart is read in the master's
        /// start zone. seriesMaster is dereferenced in every case except the first.
        /// </summary>
        public TZDateTime GetTZOriginalStart(Event seriesMaster)
        {
            if (this.OriginalStart == null)
            {
                // Passes false for all-day, so the fallback is always a timed value in this
                // event's own start zone.
                return DateTimeTimeZoneHelper.CreateTZDateTime(false, this.Start, this.OriginalStartTimeZone);
            }

            if (seriesMaster.IsAllDay)
            // In Outlook, for all-day recurring events at midnight start/end time, 
            // OriginalStart has no timezone and is always a date.
            // It's unclear how it can have a time.  I've never seen it; 
            // most likely an error, so deal with it here!
            {
                // Exactly midnight, such as 2024-03-05 00:00, is taken as a pure date and built
                // with dateCalendarId instead of a looked-up zone.
                if (this.OriginalStart.Value == this.OriginalStart.Value.Date)
                {
                    short dateCalendarId = 0;
                    return new TZDateTime(this.OriginalStart.Value.Ticks, dateCalendarId);
                }

                // Recurrence pattern timezone is defined; for some events with timezones,
                // Outlook seems to set the Recurrence.Range.RecurrencePattern, which we're not sure is correct for the
                // occurrence
                // OriginalStart timezone; if it matches, assume that actually is the true timezone
                var originalStart = this.OriginalStart.Value;
                // Null-conditional chain yields null when the master has no recurrence or range,
                // which skips straight to the OriginalStartTimeZone lookup.
                var recurTimeZone = seriesMaster?.Recurrence?.Range?.RecurrenceTimeZone;
                if (!string.IsNullOrEmpty(recurTimeZone))
                {
                    var tzUnknown = TimeZoneHelper.Instance.GetTimeZone(recurTimeZone);
                    var dtUnknown = new TZDateTime(originalStart.Ticks, tzUnknown.DallaLinId);
                    // Only when the value lands on a day boundary in the recurrence zone is that
                    // zone trusted; otherwise the event's own start zone is used below.
                    if (dtUnknown.Date == dtUnknown) // Date defined
                    {
                        return dtUnknown.ToAllDay();
                    }
                }


                // Both paths in the all-day branch end in ToAllDay, so the result is all-day
                // whatever zone was used to read the ticks.
                var tz = TimeZoneHelper.Instance.GetTimeZone(this.OriginalStartTimeZone);
                var dt = new TZDateTime(originalStart.Ticks, tz.DallaLinId);
                return dt.ToAllDay();

            }

            // Timed series read OriginalStart in the master's start zone, since an occurrence
            // carries no zone of its own for it.
            var tzHere = TimeZoneHelper.Instance.GetTimeZone(seriesMaster.OriginalStartTimeZone);
            return new TZDateTime(this.OriginalStart.Value.Ticks, tzHere.DallaLinId);
        }
    }



    public class Body
    {
        public const string CONTENTTYPE_TEXT = "Text";          // Indicates the content type is Text.
        public const string CONTENTTYPE_HTML = "HTML";          // Indicates the content type is HTML.

        /// <summary>
        /// Holds CONTENTTYPE_TEXT or CONTENTTYPE_HTML, saying how Content is to be read.
        /// </summary>
        public string ContentType { get; set; }
        public string Content { get; set; }
    }

    public class DateTimeTimeZone
    {
        /// <summary>
        /// Wall-clock value whose zone is named by TimeZone rather than by DateTime.Kind.
        /// </summary>
        public DateTime DateTime { get; set; }
        public string TimeZone { get; set; }
    }

    public class Location
    {
        public string DisplayName { get; set; }
    }

    public class ResponseStatus
    {

        public const string RESPONSE_NONE = "None";
        public const string RESPONSE_ORGANIZER = "Organizer";
        public const string RESPONSE_TENTATIVELYACCEPTED = "TentativelyAccepted";
        public const string RESPONSE_ACCEPTED = "Accepted";
        public const string RESPONSE_DECLINED = "Declined";
        public const string RESPONSE_NOTRESPONDED = "NotResponded";
        /// <summary>
        /// Holds one of the RESPONSE_* values above; Attendee.Status reuses this type.
        /// </summary>
        public string Response { get; set; }
    }

    public class Organizer
    {
        public EmailAddress EmailAddress { get; set; }
    }

    public class Attendee
    {
        public EmailAddress EmailAddress { get; set; }
        public ResponseStatus Status { get; set; }
        public string Type { get; set; }
    }

    public class OnlineMeeting
    {
        public string JoinUrl { get; set; }
        public string ConferenceId { get; set; }
        public string TollNumber { get; set; }
    }

    public class MSPatternedRecurrence
    {
        public MSRecurrencePattern Pattern { get; set; }
        public MSRecurrenceRange Range { get; set; }
    }

    public class MSRecurrencePattern
    {
        public const string PATTERNTYPE_DAILY = "Daily";
        /// <summary>
        /// Holds one of the PATTERNTYPE_* values; the fields below apply to some pattern types and
        /// keep their defaults, 0 or null, for the others.
        /// </summary>
        public string Type { get; set; }
        public const string PATTERNTYPE_WEEKLY = "Weekly";

        public const string PATTERNTYPE_ABSOLUTEMONTHLY = "AbsoluteMonthly";    // monthly by day of month
        public const string PATTERNTYPE_RELATIVEMONTHLY = "RelativeMonthly";    // monthly by relative weekday

        public const string PATTERNTYPE_ABSOLUTEYEARLY = "AbsoluteYearly";      // specifit month and day
        public const string PATTERNTYPE_RELATIVEYEARLY = "RelativeYearly";      // by relative weekday within a month

        public int DayOfMonth { get; set; }

        public List<string> DaysOfWeek { get; set; } // Sunday, etc.

        public string FirstDayOfWeek { get; set; }

        public const string INDEX_FIRST = "First";
        public const string INDEX_SECOND = "Second";
        public const string INDEX_THIRD = "Third";
        public const string INDEX_FOURTH = "Fourth";
        public const string INDEX_LAST = "Last";

        /// <summary>
        /// Used by the relative pattern types, together with DaysOfWeek, to pick for example the
        /// Second Tuesday.
        /// </summary>
        public string Index { get; set; }   // One of the constants
        public int Interval { get; set; }
        public int Month { get; set; }
    }

    public class MSRecurrenceRange
    {
        public const string RANGETYPE_ENDDATE = "EndDate";      // ends on a particular date
        public const string RANGETYPE_NUMBERED = "Numbered";    // ends after a specific number of occurrences
        public const string RANGETYPE_NOEND = "NoEnd";          // no end specified

        /// <summary>
        /// Decides which of EndDate and NumberOfOccurrences is meaningful; for NoEnd neither is.
        /// </summary>
        public string Type { get; set; }      // one of the constants
        public int NumberOfOccurrences { get; set; }
        /// <summary>
        /// Read by Event.GetTZOriginalStart to decide whether an all-day occurrence's OriginalStart
        /// lands on a day boundary in this zone.
        /// </summary>
        public string RecurrenceTimeZone { get; set; }

        /// <summary>
        /// Date-only fields are read through UnspecifiedDateConverter instead of Newtonsoft's
        /// default DateTime parsing.
        /// </summary>
        [JsonConverter(typeof(UnspecifiedDateConverter))]
        public DateTime? EndDate { get; set; }

        [JsonConverter(typeof(UnspecifiedDateConverter))]
        public DateTime? StartDate { get; set; }
    }

    public class EventsResponse
    {
        /// <summary>
        /// Lower-case name matches the "items" array in the JSON.
        /// </summary>
        public List<Event> items { get; set; }
    }

    public class MicrosoftError
    {
        /// <summary>
        /// Public fields rather than properties; Newtonsoft.Json fills both, so the error body
        /// still deserializes.
        /// </summary>
        public string code;
        public string message;
    }
    public class MicrosoftErrorResponse
    {
        public MicrosoftError error { get; set; }
    }

    public class OpenID
    {
        /// <summary>
        /// The JsonProperty names are the standard ID-token claims: aud, iss, oid,
        /// preferred_username, sub, tid and ver.
        /// </summary>
        [JsonProperty("aud")]
        public string Audience { get; set; }
        [JsonProperty("iss")]
        public string Issuer { get; set; }
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("oid")]
        public string ObjectId { get; set; }
        [JsonProperty("preferred_username")]
        public string PreferredUsername { get; set; }
        [JsonProperty("sub")]
        public string Subject { get; set; }
        [JsonProperty("tid")]
        public string TenantId { get; set; }
        [JsonProperty("ver")]
        public string Version { get; set; }
    }

    /// <summary>
    /// A cut-down Event carrying only the fields sent when an event is updated.
    /// </summary>
    public class PatchEvent
    {
        public string Id { get; set; }
        public string Subject { get; set; }
        public Body Body { get; set; }
        public DateTimeTimeZone Start { get; set; }
        public DateTimeTimeZone End { get; set; }
        public int? ReminderMinutesBeforeStart { get; set; }
        /// <summary>
        /// Unlike ReminderMinutesBeforeStart, IsReminderOn and IsAllDay are plain bools, so they
        /// hold false rather than null when unset.
        /// </summary>
        public bool IsReminderOn { get; set; }
        public Location Location { get; set; }
        public ResponseStatus ResponseStatus { get; set; }
        public bool IsAllDay { get; set; }
        public List<Attendee> Attendees { get; set; }
        public List<string> Categories { get; set; }
    }

    public class ResponseToEvent
    {
        public string Comment { get; set; }
        /// <summary>
        /// Whether a reply is sent along with the Comment.
        /// </summary>
        public bool SendResponse { get; set; }
    }

    public class SubscriptionRequest
    {
        [JsonProperty(PropertyName = "@odata.type")]
        public string ODataType { get; set; }

        public string Resource { get; set; }
        public string NotificationURL { get; set; }
        public string ChangeType { get; set; }
        /// <summary>
        /// Nullable, so an unset expiry stays null rather than DateTime's default.
        /// </summary>
        public DateTime? SubscriptionExpirationDateTime { get; set; }
        public string ClientState { get; set; }
    }

    public class SyncContactsResponse
    {
        /// <summary>
        /// A public field, not a property, which Newtonsoft.Json still fills from the "value"
        /// array.
        /// </summary>
        public List<Contact> value;
        [JsonProperty(PropertyName = "@odata.deltaLink")]
        public string DeltaLink { get; set; }
        [JsonProperty(PropertyName = "@odata.nextLink")]
        public string NextLink { get; set; }
    }

    public class SyncEventsResponse
    {
        public List<Event> value { get; set; }
        [JsonProperty(PropertyName = "@odata.deltaLink")]
        public string DeltaLink { get; set; }
        [JsonProperty(PropertyName = "@odata.nextLink")]
        public string NextLink { get; set; }
    }

    public class User
    {
        public string Id { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        // Graph names the address mail; userPrincipalName is the sign-in name.
        public string Mail { get; set; }
        public string UserPrincipalName { get; set; }
    }
}
