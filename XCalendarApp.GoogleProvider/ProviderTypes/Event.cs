/*
 * Models the Calendar API event resource used for listing, adding and patching events and for the
 * local appointment cache. Properties mirror the JSON field names. Timestamps are split by type:
 * updated is parsed as a DateTime, while created stays a raw string. A few JSON-ignored helpers
 * derive state from the raw fields: IsAllDay from start.date and isDeleted from status.
 * IsDefaultEvent treats a missing eventType as the default type, which matches GoogleApi asking
 * only for "default" events.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  //https://developers.google.com/calendar/v3/reference/events#resource
  public class Event {
    /// <summary>
    /// Values of status; a deleted event arrives with status "cancelled", which isDeleted checks.
    /// </summary>
    public const string STATUS_CONFIRMED = "confirmed";
    public const string STATUS_TENTATIVE = "tentative";
    public const string STATUS_DELETED = "cancelled";
    /// <summary>
    /// Values of EventAttendee.responseStatus.
    /// </summary>
    public const string RESPONSESTATUS_NEEDSACTION = "needsAction";
    public const string RESPONSESTATUS_DECLINED = "declined";
    public const string RESPONSESTATUS_TENTATIVE = "tentative";
    public const string RESPONSESTATUS_ACCEPTED = "accepted";

    public string? kind {
      get; set;
    }

    public string? etag {
      get; set;
    }

    public string? id {
      get; set;
    }

    public string? eventType {
      get; set;
    }

    public string? status {
      get; set;
    }

    public string? created {
      get; set;
    }

    public DateTime? updated {
      get; set;
    }

    public string? summary {
      get; set;
    }

    public string? description {
      get; set;
    }

    public string? location {
      get; set;
    }

    public string? colorId {
      get; set;
    }

    public EventContact? creator {
      get; set;
    }

    public EventContact? organizer {
      get; set;
    }

    public EventDateTime? start {
      get; set;
    }

    public EventDateTime? end {
      get; set;
    }

    public bool? endTimeUnspecified {
      get; set;
    }

    public List<string>? recurrence {
      get; set;
    }

    public string? recurringEventId {
      get; set;
    }

    public EventDateTime? originalStartTime {
      get; set;
    }

    public string? transparency {
      get; set;
    }

    public string? visibility {
      get; set;
    }

    public string? iCalUID {
      get; set;
    }

    public int? sequence {
      get; set;
    }

    public List<EventAttendee>? attendees {
      get; set;
    }

    public bool? attendeesOmitted {
      get; set;
    }

    /// <summary>
    /// Ignored by both Newtonsoft.Json and XmlSerializer, so it is neither read from nor written to
    /// JSON and is not stored in the XML cache.
    /// </summary>
    [XmlIgnore]
    [JsonIgnore]
    public EventExtendedProperties? extendedProperties {
      get; set;
    }

    public string? hangoutLink {
      get; set;
    }

    public EventGadget? gadget {
      get; set;
    }

    public bool? anyoneCanAddSelf {
      get; set;
    }

    public bool? guestsCanInviteOthers {
      get; set;
    }

    public bool? guestsCanModify {
      get; set;
    }

    public bool? guestsCanSeeOtherGuests {
      get; set;
    }

    public bool? privateCopy {
      get; set;
    }

    public bool? locked {
      get; set;
    }

    public EventReminder? reminders {
      get; set;
    }

    #region extra properties

    /// <summary>
    /// All-day events carry start.date instead of start.dateTime; a missing start counts as not
    /// all-day.
    /// </summary>
    [JsonIgnore]
    public bool IsAllDay {
      get {
        if (start?.date != null)
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// Cancelled events appear in listings because GetEvents sets showDeleted=true.
    /// </summary>
    [JsonIgnore]
    public bool isDeleted
      => status == STATUS_DELETED;

    #endregion extra properties

    #region helper functions

    /// <summary>
    /// Null, empty or "default" count as a default event; any other type, for example
    /// "outOfOffice", does not.
    /// </summary>
    public bool IsDefaultEvent() {
      if (string.IsNullOrEmpty(eventType))
        return true;
      if (eventType == "default")
        return true;
      return false;
    }

    #endregion helper function
  }//end class Event
}
