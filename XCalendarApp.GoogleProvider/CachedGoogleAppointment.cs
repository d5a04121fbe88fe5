/*
 * Adapts one Google Calendar event, together with its modified or deleted recurrence exceptions,
 * to the app's cached appointment model, in both directions. Incoming events are read into
 * CachedAppointmentFields, which covers times, reminders, recurrence, color, and the meeting and
 * RSVP state. Pending field values are written back either into a new Event or into a PatchEvent.
 * The static color table and the reminder helpers are shared by both directions. Exception events
 * held in ModifiedOrDeletedOccurences feed the lists of modified occurrences, deleted occurrences
 * and the series end date.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.GoogleProvider
{
    public class CachedGoogleAppointment : CachedAppointment<global::XCalendarApp.GoogleProvider.ProviderTypes.Event>
    {
        /// <summary>
        /// The exceptions list starts empty, so the methods that Add to it or filter it with Where
        /// have a list to work on.
        /// </summary>
        public CachedGoogleAppointment() : base()
        {
            this.ModifiedOrDeletedOccurences = new List<global::XCalendarApp.GoogleProvider.ProviderTypes.Event>();
        }

        /// <summary>
        /// Works out which edits the UI may offer for this appointment. The checks run in a fixed
        /// order: a calendar that is not writable allows nothing, and an invitee who is not the
        /// organizer may only respond. In every other case the calendar's capabilities apply,
        /// without the response flags. A recurring series also loses start/end editing on the
        /// series itself.
        /// </summary>
        public override AppointmentSupportedType Enabled
        {
            get
            {
                // The cast result is used without a null check, so the Calendar of this
                // appointment has to be a CachedGoogleCalendar.
                CachedGoogleCalendar googCalendar = this.Calendar as CachedGoogleCalendar;
                if (!googCalendar.IsWritable)
                {
                    return AppointmentSupportedType.None;
                }
                if (IsMeeting && !IsUserOrganizer)
                {
                    return AppointmentSupportedType.Respond;
                }

                AppointmentSupportedType effectiveCalendarSupported = googCalendar.Supported
                    .Unset(AppointmentSupportedType.RespondByUrl)
                    .Unset(AppointmentSupportedType.Respond);

                if (IsRecurrence)
                {
                    effectiveCalendarSupported = effectiveCalendarSupported.Unset(AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.StartEndDateTime);
                }

                return effectiveCalendarSupported;
            }
        }

        /// <summary>
        /// Follows the same rules as Enabled but has no recurrence step, so a single occurrence
        /// keeps whatever start/end editing the calendar supports. This value is handed to each
        /// ModifiedAppointmentOccurence.
        /// </summary>
        protected override AppointmentSupportedType OccurrenceEnabled
        {
            get
            {
                if (!(this.Calendar as CachedGoogleCalendar).IsWritable)
                {
                    return AppointmentSupportedType.None;
                }
                if (IsMeeting && !IsUserOrganizer)
                {
                    return AppointmentSupportedType.Respond;
                }
                return this.Calendar.Supported
                    .Unset(AppointmentSupportedType.RespondByUrl)
                    .Unset(AppointmentSupportedType.Respond);
            }
        }

        /// <summary>
        /// Returns a localized explanation only when the calendar is not writable. A null result
        /// means there is no read-only reason.
        /// </summary>
        public override string ReadOnlyReason
        {
            get
            {
                CachedGoogleCalendar calendar = this.Calendar as CachedGoogleCalendar;
                if (!calendar.IsWritable)
                {
                    return Localizer.GetString("ReadOnlyReasonReadOnlyCalendar");
                }

                return null;
            }
        }
        /// <summary>
        /// Converts a provider event into app field values. Times are resolved in the calendar's
        /// time zone. The reminder is null when the event has no reminders object, and it is the
        /// calendar default when useDefault is set. Otherwise it is the popup value taken from the
        /// overrides.
        /// </summary>
        protected override CachedAppointmentFields MapToAppointmentFieldValues(Event value)
        {
            CachedAppointmentFields fv = new CachedAppointmentFields();

            fv.Subject = value.summary;
            fv.Location = value.location;

            fv.StartDateTime = value.start.GetTZDateTime(this.Calendar.TimeZoneId, null);
            fv.EndDateTime = value.end.GetTZDateTime(this.Calendar.TimeZoneId, null);

            fv.IsAllDay = value.IsAllDay;
            fv.Description = value.description;

            int? reminderInMinutes = null;
            if (value.reminders != null)
            {
                if (value.reminders.useDefault)
                {
                    reminderInMinutes = this.Calendar.DefaultReminderMinutesBeforeStart;
                }
                else
                {
                    reminderInMinutes = value.reminders.overrides.GetPopupReminderInMinutes();
                }
            }
            fv.ReminderMinutesBeforeStart = reminderInMinutes;

            // Any non-empty recurrence list makes the appointment a series, and its rule lines are
            // parsed against the resolved start.
            fv.RecurrenceType = (value.recurrence != null && value.recurrence.Count > 0) ? RecurrenceType.Series : RecurrenceType.None;
            if (fv.RecurrenceType == RecurrenceType.Series)
            {
                RecurrenceInfo recurrenceInfo = GetRecurrenceInfo(value, fv.StartDateTime);
                fv.RecurrenceInfo = recurrenceInfo;
            }
            fv.AppointmentCategoryID = this.ConvertGoogleColorIDtoDallaLinColorID(value.colorId);

            // RsvpStatus reflects the attendee flagged as self. It stays None when that attendee
            // is missing or has no response status.
            fv.RsvpStatus = RsvpType.None;
            if (value.attendees != null)
            {
                EventAttendee self = value.attendees.Where(a => a.self.HasValue && a.self.Value).FirstOrDefault();
                if (self != null)
                {
                    if (self.responseStatus != null)
                    {
                        fv.RsvpStatus = GetRsvpType(self.responseStatus);
                    }
                }
            }
            // An event with no attendees counts as a plain appointment that the user owns. Having
            // at least one attendee makes it a meeting, and the user is then the organizer only if
            // the organizer entry is flagged self.
            fv.IsMeeting = false;

            fv.MeetingUrl = value?.hangoutLink;
            fv.IsUserOrganizer = true;
            fv.Invitees = new List<MeetingPerson>();

            if (value.attendees != null && value.attendees.Count > 0)
            {
                fv.IsMeeting = true;
                fv.IsUserOrganizer = false;

                if (value.organizer != null)
                {
                    var organizer = value.organizer;

                    fv.IsUserOrganizer = organizer.self ?? false;
                    // The organizer is always recorded as having accepted, whatever Google
                    // reports.
                    fv.Organizer = new MeetingPerson
                    {
                        DisplayName = organizer.displayName,
                        EmailAddress = organizer.email,
                        Response = RsvpType.Accept
                    };
                }

                if (value.attendees != null)
                {
                    // Attendees flagged as organizer are left out of the invitee list, so the
                    // organizer appears only in fv.Organizer.
                    fv.Invitees = value.attendees.Where((a) => !a.organizer).Select((a) => new MeetingPerson
                    {
                        DisplayName = a.displayName,
                        EmailAddress = a.email,
                        Response = GetRsvpType(a.responseStatus)
                    }).ToList();
                }
            }

            return fv;
        }
        /// <summary>
        /// Maps Google response strings to RsvpType. Null or any unrecognized value gives None.
        /// GetResponseStatus performs the reverse mapping.
        /// </summary>
        private RsvpType GetRsvpType(string responseStatus)
        {
            var meetingResponse = RsvpType.None;
            switch (responseStatus)
            {
                case "needsAction":
                    meetingResponse = RsvpType.NotReplied;
                    break;
                case "accepted":
                    meetingResponse = RsvpType.Accept;
                    break;
                case "tentative":
                    meetingResponse = RsvpType.Tentative;
                    break;
                case "declined":
                    meetingResponse = RsvpType.Decline;
                    break;
            }
            return meetingResponse;
        }
        /// <summary>
        /// Parses the event's recurrence lines with the iCalendar helper, using the series start as
        /// the anchor, and wraps the resulting pattern.
        /// </summary>
        private RecurrenceInfo GetRecurrenceInfo(Event evt, TZDateTime startDateTime)
        {
            var helper = new ICal.InternetCalendarRecurrenceHelper(evt.recurrence, startDateTime);
            var ret = new RecurrenceInfo(helper.GetRecurrencePattern(startDateTime));
            return ret;
        }
        /// <summary>
        /// The series end is the end given by the pattern, pushed later if any non-deleted
        /// exception ends after it. For example, if the pattern's last occurrence ends Friday 10:00
        /// and one occurrence was moved so that it ends Saturday 11:00, the result is Saturday
        /// 11:00. Max over an empty sequence of nullable values gives null, so with no live
        /// exceptions the pattern end is kept.
        /// </summary>
        private TZDateTime? GetRecurrenceEndDate(RecurrenceInfo recurrenceInfo, TZDateTime startDateTime, TimeSpan appointmentDuration)
        {
            var defaultEndDateTime = recurrenceInfo.Pattern.GetRecurrenceEndDate(startDateTime, appointmentDuration);
            var maxModifiedEndTime =
                this.ModifiedOrDeletedOccurences.Where((e) => !e.isDeleted).Select((e) => (TZDateTime?)e.end.GetTZDateTime(this.Calendar.TimeZoneId, null)).Max();
            if (maxModifiedEndTime.HasValue)
            {
                if (maxModifiedEndTime.Value > defaultEndDateTime)
                {
                    defaultEndDateTime = maxModifiedEndTime.Value;
                }
            }

            return defaultEndDateTime;
        }

        /// <summary>
        /// Color pairs are stored as (app category ID, Google colorId). Google to app matches on
        /// Value and returns Key, and app to Google does the opposite, so Google "9" reads as 101
        /// and 101 writes back as "9".
        /// </summary>
        static List<KeyValuePair<int, int>> googleColorMapping = new List<KeyValuePair<int, int>>()
        {
            new KeyValuePair<int, int>(101, 9),
            new KeyValuePair<int, int>(102, 1),
            new KeyValuePair<int, int>(103, 7),
            new KeyValuePair<int, int>(104, 2),
            new KeyValuePair<int, int>(105, 10),
            new KeyValuePair<int, int>(106, 5),
            new KeyValuePair<int, int>(107, 6),
            new KeyValuePair<int, int>(108, 4),
            new KeyValuePair<int, int>(109, 11),
            new KeyValuePair<int, int>(110, 3),
            new KeyValuePair<int, int>(111, 8),
        };

        /// <summary>
        /// Returns null for an empty colorId, for one that does not parse as an integer, or for one
        /// that is not in the table.
        /// </summary>
        private int? ConvertGoogleColorIDtoDallaLinColorID(string googleColorIDString)
        {
            int? oneCalColorID = null;
            if (!string.IsNullOrEmpty(googleColorIDString))
            {
                int googleColorID;
                if (int.TryParse(googleColorIDString, NumberStyles.Integer, CultureInfo.InvariantCulture, out googleColorID))
                {
                    oneCalColorID = (googleColorMapping.Where((m) => m.Value == googleColorID)
                        .Select((m) => (int?)m.Key)).FirstOrDefault();
                }
            }
            return oneCalColorID;
        }
        /// <summary>
        /// Returns null when no category is set or when the category is not in the table. A null
        /// result clears colorId on the outgoing event or patch.
        /// </summary>
        private static string ConvertDallaLinColorIDtoGoogleColorID(int? colorID)
        {
            string googleColorID = null;
            if (colorID.HasValue)
            {
                googleColorID = googleColorMapping.Where(m => m.Key == colorID.Value)
                    .Select(m => m.Value.ToString(CultureInfo.InvariantCulture)).FirstOrDefault();
            }

            return googleColorID;
        }

        /// <summary>
        /// Turns each non-deleted exception into its own CachedGoogleAppointment. Its current start
        /// and end are resolved in the calendar's time zone. Its original start is read in the
        /// series start's time zone, or in the calendar's if the series has none, so that it lines
        /// up with the series' own occurrence times.
        /// </summary>
        protected override List<IAppointmentOccurence> GetModifiedOccurences()
        {
            var modifiedOccurrences = new List<IAppointmentOccurence>();
            if (this.ModifiedOrDeletedOccurences != null)
            {
                var modifiedProviderOccurences = this.ModifiedOrDeletedOccurences.Where((e) => !e.isDeleted).ToList();
                foreach (var providerOccurrence in modifiedProviderOccurences)
                {
                    var appt = new global::XCalendarApp.GoogleProvider.CachedGoogleAppointment();
                    appt.NewFromProvider(providerOccurrence, this.AccountID, this.Calendar);

                    var modifiedStart = providerOccurrence.start.GetTZDateTime(this.Calendar.TimeZoneId);
                    var modifiedEnd = providerOccurrence.end.GetTZDateTime(this.Calendar.TimeZoneId);

                    var originalTimeZone = ProviderItem.start.timeZone ?? this.Calendar.TimeZoneId;
                    var originalStart = providerOccurrence.originalStartTime.GetTZDateTime(this.Calendar.TimeZoneId, originalTimeZone);

                    var occurence = new ModifiedAppointmentOccurence(appt, modifiedStart, modifiedEnd, originalStart, this.OccurrenceEnabled, this.UniqueModelID);

                    modifiedOccurrences.Add(occurence);
                }
            }
            return modifiedOccurrences;
        }

        /// <summary>
        /// Deleted exceptions only matter for the slot they remove, so just their original start is
        /// returned, read with the same time-zone rule as for modified occurrences.
        /// </summary>
        protected override List<TZDateTime> GetDeletedOccurences()
        {
            var deletedOccurrences = new List<TZDateTime>();
            if (this.ModifiedOrDeletedOccurences != null)
            {
                deletedOccurrences = this.ModifiedOrDeletedOccurences.Where(e => e.isDeleted).Select(e => e.originalStartTime.GetTZDateTime(this.Calendar.TimeZoneId, ProviderItem.start.timeZone ?? this.Calendar.TimeZoneId)).ToList();
            }

            return deletedOccurrences;
        }

        /// <summary>
        /// Serializes this appointment for recurrence diagnostics after replacing personal text and
        /// people data. Any exception is turned into an error string rather than thrown to the
        /// caller.
        /// </summary>
        public override string GetRecurrenceDebugData()
        {
            try
            {
                var debugData = new DebugAppointment<CachedGoogleAppointment>{ Data = this }.Copy();

                AnonimizeRecurrenceDebugData(debugData);

                return debugData.Serialize();
            }
            catch (Exception ex)
            {
                return "Error in GetRecurrenceDebugData: " + ex.ToString();
            }
        }

        /// <summary>
        /// Overwrites subject, location and body with fixed markers and nulls out attendees,
        /// creator and organizer. This is done on the series event and on every exception event
        /// held by the DebugAppointment's Data.
        /// </summary>
        private void AnonimizeRecurrenceDebugData(DebugAppointment<CachedGoogleAppointment> debugAppointment)
        {
            var eventCopy = debugAppointment.Data;
            var providerEventCopy = debugAppointment.Data.ProviderItem;
            providerEventCopy.summary = "Subject Recurrence Error";
            providerEventCopy.location = "Location Recurrence Error";
            providerEventCopy.description = "Body Recurrence Error";
            providerEventCopy.attendees = null;
            providerEventCopy.creator = null;
            providerEventCopy.organizer = null;

            if (eventCopy.ModifiedOrDeletedOccurences != null)
            {
                foreach (var mod in eventCopy.ModifiedOrDeletedOccurences)
                {
                    mod.summary = "Modified Subject Recurrence Error";
                    mod.location = "Modified Location Recurrence Error";
                    mod.description = "Modified Body Recurrence Error";
                    mod.attendees = null;
                    mod.creator = null;
                    mod.organizer = null;
                }
            }
        }

        /// <summary>
        /// Writes app field values onto a provider event. Recurrence rules are generated only when
        /// RecurrenceInfo is set, and all-day affects how they are written.
        /// </summary>
        protected void CopyFieldsToProviderItem(Event providerItem, CachedAppointmentFields fields)
        {
            providerItem.start = EventDateTime.Create(fields.StartDateTime);
            providerItem.end = EventDateTime.Create(fields.EndDateTime);

            providerItem.summary = fields.Subject;
            providerItem.description = fields.Description;
            providerItem.location = fields.Location;
            providerItem.colorId = ConvertDallaLinColorIDtoGoogleColorID(fields.AppointmentCategoryID);
            providerItem.reminders = CreateReminders(fields.ReminderMinutesBeforeStart);

            if (fields.RecurrenceInfo != null)
            {
                providerItem.recurrence = ICal.InternetCalendarRecurrenceHelper.GetRecurrenceListFromPattern(fields.RecurrenceInfo.Pattern, fields.IsAllDay);
            }

            // For a recurring series, start and end are given the Google calendar's own time zone,
            // replacing whatever EventDateTime.Create produced.
            var gooCalendar = this.Calendar as CachedGoogleCalendar;
            if (gooCalendar != null &&  fields.RecurrenceInfo != null)
            {
                var timeZoneId = gooCalendar.ProviderCalendarItem.timeZone;
                providerItem.start.timeZone = timeZoneId;
                providerItem.end.timeZone = timeZoneId;
            }

            // Attendees are written only when there are invitees, so an empty invitee list leaves
            // the event's existing attendees untouched.
            if (fields.Invitees != null && fields.Invitees.Count > 0)
            {
                providerItem.attendees = CreateAttendees(fields.Invitees);
            }
        }

        /// <summary>
        /// A null list gives an empty attendee list. Every entry is marked as not the organizer,
        /// and a response of None becomes a null responseStatus.
        /// </summary>
        public static List<EventAttendee> CreateAttendees(List<MeetingPerson> persons)
        {
            var attendees = new List<EventAttendee>();
            if (persons == null)
            {
                return attendees;
            }

            foreach (var person in persons)
            {
                attendees.Add(new EventAttendee
                {
                    displayName = person.DisplayName,
                    email = person.EmailAddress,
                    organizer = false,                    
                    responseStatus = GetResponseStatus(person.Response),
                });
            }

            return attendees;
        }

        private static string GetResponseStatus(RsvpType response)
        {
            switch (response)
            {
                case RsvpType.NotReplied:
                    return "needsAction";
                case RsvpType.Accept:
                    return "accepted";
                case RsvpType.Tentative:
                    return "tentative";
                case RsvpType.Decline:
                    return "declined";
            }
            return null;
        }

        /// <summary>
        /// Builds a partial update. An invitee who is not the organizer can only send their own
        /// response, so the patch holds just the self attendee entry with the new status. In that
        /// case a status of NotReplied or None is sent as null. Otherwise the patch carries all
        /// editable fields, and the attendee list is always set, even when it is empty.
        /// </summary>
        public static PatchEvent CreatePatchEvent(string id, IAppointmentFields fields, Event providerItem, CachedGoogleCalendar calendar)
        {
            var patchEvent = new PatchEvent();
            patchEvent.id = id;

            if (fields.IsMeeting && !fields.IsUserOrganizer)
            {
                patchEvent.attendees = new List<EventAttendee>();
                foreach (var user in providerItem.attendees)
                {
                    if (!(user.self ?? false))
                    {
                        continue;
                    }

                    var meetingAck = new EventAttendee { email = user.email, organizer = user.organizer };

                    string responseStatus = null;
                    switch (fields.RsvpStatus)
                    {
                        case RsvpType.Accept:
                            responseStatus = "accepted";
                            break;
                        case RsvpType.Tentative:
                            responseStatus = "tentative";
                            break;
                        case RsvpType.Decline:
                            responseStatus = "declined";
                            break;
                    }

                    meetingAck.responseStatus = responseStatus;
                    patchEvent.attendees.Add(meetingAck);
                }
            }
            else
            {
                patchEvent.start = EventDateTime.Create(fields.StartDateTime);
                patchEvent.end = EventDateTime.Create(fields.EndDateTime);

                patchEvent.summary = fields.Subject;
                patchEvent.description = fields.Description;
                patchEvent.location = fields.Location;
                patchEvent.colorId = ConvertDallaLinColorIDtoGoogleColorID(fields.AppointmentCategoryID);
                patchEvent.reminders = CreateReminders(fields.ReminderMinutesBeforeStart, providerItem, calendar);

                patchEvent.attendees = CreateAttendees(fields.Invitees);
            }

            return patchEvent;
        }

        /// <summary>
        /// Builds the patch from the pending field values and the current provider event of this
        /// appointment.
        /// </summary>
        public PatchEvent CreatePatchEvent()
        {
            return CreatePatchEvent(this.mProviderItem.id, this.mAddedOrUpdatedFieldValues, this.mProviderItem, this.Calendar as CachedGoogleCalendar);
        }

        /// <summary>
        /// Matching the calendar default sends useDefault with no overrides. Any other value sends
        /// one popup override, plus the non-popup reminders already on the event, plus the
        /// calendar's default non-popup reminders that are not already there. For example, with 10
        /// minutes against a default of 30, where the event has an email reminder at 60 and the
        /// calendar defaults hold email at 60 and at 1440, the overrides are popup 10, email 60 and
        /// email 1440.
        /// </summary>
        private static EventReminder CreateReminders(int? reminderMinutesBeforeStart, Event providerItem, CachedGoogleCalendar calendar)
        {
            var reminder = new EventReminder();

            if (reminderMinutesBeforeStart == calendar.DefaultReminderMinutesBeforeStart)
            {
                reminder.useDefault = true;
                reminder.overrides = new List<global::XCalendarApp.GoogleProvider.ProviderTypes.Reminder>();
            }
            else
            {
                reminder.useDefault = false;
                reminder.overrides = new List<global::XCalendarApp.GoogleProvider.ProviderTypes.Reminder>();

                if (reminderMinutesBeforeStart.HasValue)
                {
                    // we can only add one popup reminder, we keep track of it in the cached properties
                    reminder.overrides.Add(new Reminder { method = "popup", minutes = reminderMinutesBeforeStart.Value });
                }

                if (providerItem != null && providerItem.reminders != null)
                {
                    // currently, we don't UI for adding new non-popup reminders, so we just take what we know about already to preserve them
                    var nonPopupReminders = AddNonPopupReminders(providerItem.reminders.overrides);
                    reminder.overrides.AddRange(nonPopupReminders);
                }

                if(calendar.ProviderCalendarItem != null)
                {
                    // calendar default reminders with methods other than popup are not supported by dallaLin, so we need to add them here to have them preserved locally and when we upload the patchEvent
                    var defaultCalendarEmailReminders = AddNonPopupReminders(calendar.ProviderCalendarItem.defaultReminders)
                        .Where(d => !reminder.overrides.Any(o => string.Equals(o.method, d.method, StringComparison.OrdinalIgnoreCase) && o.minutes == d.minutes)).ToList();
                    reminder.overrides.AddRange(defaultCalendarEmailReminders);
                }
            }
            return reminder;
        }

        /// <summary>
        /// Instance overload that supplies this appointment's provider event and calendar to the
        /// static builder.
        /// </summary>
        private EventReminder CreateReminders(int? reminderMinutesBeforeStart)
        {
            var cachedGooCal = this.Calendar as CachedGoogleCalendar;
            return CreateReminders(reminderMinutesBeforeStart, this.mProviderItem, cachedGooCal);
        }

        /// <summary>
        /// Keeps every reminder whose method is not "popup", compared without regard to case. A
        /// null input gives an empty list.
        /// </summary>
        private static List<Reminder> AddNonPopupReminders(List<Reminder> inputList)
        {
            var outputList = new List<Reminder>();
            if (inputList != null)
            {
                foreach (Reminder reminder in inputList)
                {
                    if (!string.Equals(reminder.method, "popup", StringComparison.OrdinalIgnoreCase))
                    {
                        // add it because we don't want to remove it
                        outputList.Add(reminder);
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Builds a fresh provider event from the pending field values, for creating the event on
        /// the provider.
        /// </summary>
        public override Event CreateNewProviderItem()
        {
            Event providerItem = new Event();
            this.CopyFieldsToProviderItem(providerItem, this.mAddedOrUpdatedFieldValues);

            return providerItem;
        }

        public override void UpdatedProviderItemWithChanges()
        {
            throw ExceptionCreator.CreateNotImplementedException();
        }

        /// <summary>
        /// Replaces any stored exception that has the same id as the incoming one, then adds the
        /// incoming one. Removing first keeps a single entry per id. The series end date is
        /// recomputed afterwards so that it takes the updated exception into account.
        /// </summary>
        public void UpdateModifiedOrDeletedOccurrences(Event newEventValues)
        {
            this.ModifiedOrDeletedOccurences.DeleteAllWhere((Event a) => a.id == newEventValues.id);
            this.ModifiedOrDeletedOccurences.Add(newEventValues);
            this.SetRecurrenceEndDate();
        }
    }
}
