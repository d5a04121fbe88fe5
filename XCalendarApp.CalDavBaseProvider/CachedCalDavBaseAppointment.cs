/*
 * Maps between CalDAV Event objects and the app's cached appointment model for one calendar.
 * MapToAppointmentFieldValues reads an Event into CachedAppointmentFields: it converts times into
 * the calendar's zone and reads the recurrence pattern, the reminder, the attendees and the user's
 * own reply. CopyFieldsToProviderItem writes edited fields back into an Event, both for new items
 * and for patches. ModifiedOrDeletedOccurences holds the exception instances of a series and is
 * split by Status: cancelled entries become deleted dates and the rest become modified
 * occurrences. Write permission comes from the owning CachedCalDavBaseCalendar, and the user is
 * recognised by comparing emails with that calendar's description and the event's account email.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ProviderBase;
using XCalendarApp.Model.Data;
using CalDav.iCalendar;
using XCalendarApp.Model;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ICal;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CachedCalDavBaseAppointment : CachedAppointment<Event>
    {
        public CachedCalDavBaseAppointment()
        {
            // Starts empty, so the exception-splitting methods and CreateClonedEvent have a list
            // to walk before the provider supplies any exceptions.
            ModifiedOrDeletedOccurences = new List<Event>();
        }

        public override AppointmentSupportedType Enabled
        {
            get
            {
                CachedCalDavBaseCalendar calDavCalendar = Calendar as CachedCalDavBaseCalendar;

                if (!calDavCalendar.IsWritable)
                    return AppointmentSupportedType.None;

                // Invitees of someone else's meeting may only send their reply, so Respond is the
                // only action offered.
                if (IsMeeting && !IsUserOrganizer)
                    return AppointmentSupportedType.Respond;

                // Reminder and Respond are always taken out of the calendar's supported set for the
                // series itself.
                var enabled = calDavCalendar.Supported.Unset(AppointmentSupportedType.Reminder).Unset(AppointmentSupportedType.Respond);

                // A series loses StartEndDateTime, so its times are not offered for editing on the
                // series; OccurrenceEnabled keeps that flag for single occurrences.
                if (IsRecurrence)
                    enabled = enabled.Unset(AppointmentSupportedType.StartEndDateTime);

                return enabled;
            }
        }

        /// <summary>
        /// Runs the same writability and invitee checks as Enabled, but StartEndDateTime is never
        /// removed, so each occurrence of a series can have its times changed.
        /// </summary>
        protected override AppointmentSupportedType OccurrenceEnabled
        {
            get
            {
                if (!(Calendar as CachedCalDavBaseCalendar).IsWritable)
                    return AppointmentSupportedType.None;

                if (IsMeeting && !IsUserOrganizer)
                    return AppointmentSupportedType.Respond;

                return Calendar.Supported.Unset(AppointmentSupportedType.Reminder).Unset(AppointmentSupportedType.Respond);
            }
        }

        public override string ReadOnlyReason
        {
            get
            {
                // Returns null whatever the calendar's writability.
                return null;
            }
        }

        protected override CachedAppointmentFields MapToAppointmentFieldValues(Event value)
        {
            Event calDavAppointment = value;

            var cachedAppointmentFields = new CachedAppointmentFields();

            // Both times are converted into the calendar's time zone, so the cached fields share
            // one zone however the server stored them.
            cachedAppointmentFields.StartDateTime = Extensions.CalendarDateTimeToTZ(calDavAppointment.Start, Calendar.TimeZoneId);
            cachedAppointmentFields.EndDateTime = Extensions.CalendarDateTimeToTZ(calDavAppointment.End, Calendar.TimeZoneId);
            cachedAppointmentFields.IsAllDay = calDavAppointment.IsAllDay;
            cachedAppointmentFields.Subject = calDavAppointment.Summary;
            cachedAppointmentFields.Location = calDavAppointment.Location;
            cachedAppointmentFields.Description = calDavAppointment.Description;

            // Any recurrence line makes the event a series, and the pattern is then built from the
            // already converted start, so it is anchored in the calendar's zone.
            cachedAppointmentFields.RecurrenceType = value.Recurrences.Count > 0 ? RecurrenceType.Series : RecurrenceType.None;

            if (cachedAppointmentFields.RecurrenceType == RecurrenceType.Series)
            {
                var info = GetRecurrenceInfo(value, cachedAppointmentFields.StartDateTime);
                cachedAppointmentFields.RecurrenceInfo = info;
            }

            cachedAppointmentFields.ReminderMinutesBeforeStart = GetReminderTimeInMinutes(value);

            // Only attendees make an event a meeting; an organizer with no attendees does not.
            bool isMeeting = calDavAppointment.Attendees.Count > 0;

            cachedAppointmentFields.IsMeeting = isMeeting;
            cachedAppointmentFields.MeetingUrl = null;
            cachedAppointmentFields.Invitees = new List<MeetingPerson>();

            cachedAppointmentFields.IsUserOrganizer = false;

            if (isMeeting)
            {
                CachedCalDavBaseCalendar calDavCalendar = (CachedCalDavBaseCalendar)Calendar;

                // The user is the organizer when the organizer's email matches the calendar
                // description or the event's account email, as IsSelf checks.
                if (calDavAppointment.Organizer != null && IsSelf(calDavAppointment.Organizer, calDavAppointment))
                {
                    cachedAppointmentFields.IsUserOrganizer = true;
                }

                if (calDavAppointment.Organizer != null)
                {
                    // The organizer is always listed as having accepted.
                    cachedAppointmentFields.Organizer = new MeetingPerson() { DisplayName = calDavAppointment.Organizer.CommonName, EmailAddress = calDavAppointment.Organizer.Email, Response = RsvpType.Accept };
                }

                // Stays None when the user is the organizer, or when the user is not found among
                // the attendees that have an email.
                cachedAppointmentFields.RsvpStatus = RsvpType.None;

                foreach (var attendee in calDavAppointment.Attendees)
                {
                    // Attendees without an email are ignored entirely: they never set the reply
                    // and never appear as invitees.
                    if (attendee.Email != null)
                    {
                        if (IsSelf(attendee, calDavAppointment))
                        {
                            // When the user is the organizer, their own attendee entry is skipped,
                            // so it neither sets RsvpStatus nor appears in Invitees. If a
                            // non-organizer user is listed twice, the last entry's status wins.
                            if (cachedAppointmentFields.IsUserOrganizer)
                                continue;

                            cachedAppointmentFields.RsvpStatus = GetRsvpType(attendee.ParticipationStatus);
                        }

                        if (attendee.IsParticipant())
                        {
                            // The display name falls back to the email address when the attendee
                            // has no common name.
                            cachedAppointmentFields.Invitees.Add(new MeetingPerson() { DisplayName = attendee.CommonName ?? attendee.Email, EmailAddress = attendee.Email, Response = GetRsvpType(attendee.ParticipationStatus) });
                        }
                    }
                }
            }

            var categoryId = calDavAppointment.CategoryID;

            // A category id is kept only if the app's category settings accept it; otherwise the
            // field is cleared.
            if (categoryId != null && BraneLin.Apps.Common.DependencyServices.XDependencyService.Get<Model.Settings.Categories>().IsValidAppointmentCategory(categoryId.Value))
            {
                cachedAppointmentFields.AppointmentCategoryID = categoryId;
            }
            else
            {
                cachedAppointmentFields.AppointmentCategoryID = null;
            }

            return cachedAppointmentFields;
        }

        private bool IsSelf(Contact contact, Event evt)
        {
            var calendar = (CachedCalDavBaseCalendar)Calendar;

            // Matches case-insensitively against either address. The calendar's Description is
            // treated as the user's address here, and CopyFieldsToProviderItem also uses it as an
            // organizer email.
            return string.Equals(contact.Email, calendar.ProviderCalendarItem.Description, StringComparison.OrdinalIgnoreCase) || string.Equals(contact.Email, evt.AccountEmail, StringComparison.OrdinalIgnoreCase);
        }

        private int? GetReminderTimeInMinutes(Event value)
        {
            int? reminderMinutes = null;

            if (value.Alarms != null)
            {
                // Only the first DISPLAY or AUDIO alarm counts; EMAIL alarms are not read as
                // reminders.
                var alarm = value.Alarms.FirstOrDefault(a => a.Action == "DISPLAY" || a.Action == "AUDIO");

                if (alarm != null)
                {
                    // Offsets before the start are negative, so the sign is flipped: a trigger of
                    // minus 15 minutes gives TotalMinutes of -15, which becomes 15. The cast to
                    // int drops any fraction of a minute, and a missing trigger or duration yields
                    // null.
                    reminderMinutes = (int?)alarm?.Trigger?.Duration?.TotalMinutes;

                    if (reminderMinutes != null && reminderMinutes < 0)
                        reminderMinutes *= -1;
                }
            }

            return reminderMinutes;
        }


        /// <summary>
        /// Unknown or null statuses fall back to NotReplied, the same as NEEDS-ACTION.
        /// </summary>
        private RsvpType GetRsvpType(string participationStatus)
        {
            RsvpType result = RsvpType.NotReplied;

            switch (participationStatus)
            {
                case "ACCEPTED":
                    result = RsvpType.Accept;
                    break;
                case "TENTATIVE":
                    result = RsvpType.Tentative;
                    break;
                case "DECLINED":
                    result = RsvpType.Decline;
                    break;
                case "NEEDS-ACTION":
                    result = RsvpType.NotReplied;
                    break;
            }

            return result;
        }

        private RecurrenceInfo GetRecurrenceInfo(Event evt, TZDateTime startDateTime)
        {
            return new RecurrenceInfo(new InternetCalendarRecurrenceHelper(evt, startDateTime).GetRecurrencePattern(startDateTime));
        }

        protected override List<IAppointmentOccurence> GetModifiedOccurences()
        {
            var actualExceptionOccurences = new List<IAppointmentOccurence>();

            if (ModifiedOrDeletedOccurences != null)
            {
                // Cancelled exceptions go to GetDeletedOccurences instead, so each exception lands
                // in exactly one of the two results.
                var exceptions = ModifiedOrDeletedOccurences.Where(o => o.Status != Statuses.Cancelled);

                foreach (var exceptionOccurence in exceptions)
                {
                    var clonedAppointment = new CachedCalDavBaseAppointment();

                    // Each exception becomes its own appointment object, built from the exception
                    // Event for the same account and calendar.
                    clonedAppointment.NewFromProvider(exceptionOccurence, base.AccountID, Calendar);

                    TZDateTime startDate = Extensions.CalendarDateTimeToTZ(exceptionOccurence.Start, Calendar.TimeZoneId);
                    TZDateTime endDate = Extensions.CalendarDateTimeToTZ(exceptionOccurence.End, Calendar.TimeZoneId);
                    // The recurrence ID identifies the original slot that the exception replaces,
                    // and it is converted the same way as the start and end.
                    TZDateTime recurrenceId = Extensions.CalendarDateTimeToTZ(exceptionOccurence.RecurrenceID, Calendar.TimeZoneId);

                    // The occurrence's permissions come from the parent's OccurrenceEnabled, and
                    // UniqueModelID ties the occurrence back to this series.
                    var modifedOccurence = new ModifiedAppointmentOccurence(clonedAppointment, startDate, endDate, recurrenceId, OccurrenceEnabled, UniqueModelID);
                    actualExceptionOccurences.Add(modifedOccurence);
                }
            }

            return actualExceptionOccurences;
        }

        protected override List<TZDateTime> GetDeletedOccurences()
        {
            var deletedOccurences = new List<TZDateTime>();

            if (ModifiedOrDeletedOccurences != null)
            {
                var deletedExceptions = ModifiedOrDeletedOccurences.Where(o => o.Status == Statuses.Cancelled);

                foreach (var exceptionOccurence in deletedExceptions)
                {
                    // Only the recurrence ID is needed to drop the original slot from the series.
                    TZDateTime recurrenceId = Extensions.CalendarDateTimeToTZ(exceptionOccurence.RecurrenceID, Calendar.TimeZoneId);

                    deletedOccurences.Add(recurrenceId);
                }
            }

            return deletedOccurences;
        }

        public override string GetRecurrenceDebugData()
        {
            try
            {
                var debugAppointment = new DebugAppointment<CachedCalDavBaseAppointment>
                {
                    Data = this
                }.Copy();

                // The subject, location and description are replaced with fixed placeholders
                // before serializing, so the dump carries the recurrence data without the event's
                // text.
                AnonimizeRecurrenceDebugData(debugAppointment);

                return debugAppointment.Serialize();
            }
            catch (Exception e)
            {
                // Failures come back as text rather than as an exception, so callers always
                // receive a string.
                return "Error in GetRecurrenceDebugData: " + e.ToString();
            }
        }

        private void AnonimizeRecurrenceDebugData(DebugAppointment<CachedCalDavBaseAppointment> debugAppointment)
        {
            Event calDavAppointment = debugAppointment.Data.ProviderItem;

            calDavAppointment.Summary = "Subject Recurrence Error";
            calDavAppointment.Location = "Location Recurrence Error";
            calDavAppointment.Description = "Body Recurrence Error";
        }

        protected void CopyFieldsToProviderItem(Event providerItem, CachedAppointmentFields fields, bool includeRecurrenceInfo)
        {
            // Uses the time zone of this appointment's existing ProviderItem times; when
            // ProviderItem or its time is null, the calendar's zone is used instead.
            providerItem.Start = fields.StartDateTime.ToCalendarDateTime(ProviderItem?.Start?.TimeZone ?? Calendar.TimeZoneId);
            providerItem.End = fields.EndDateTime.ToCalendarDateTime(ProviderItem?.End?.TimeZone ?? Calendar.TimeZoneId);
            providerItem.Summary = fields.Subject;
            providerItem.Location = fields.Location;
            providerItem.Description = fields.Description;

            if (includeRecurrenceInfo && fields.RecurrenceInfo != null)
            {
                // Only the first line returned for the pattern is used. Of that line, only the
                // text after its first colon is kept, up to any second colon, so a NAME:VALUE line
                // becomes VALUE. The recurrence list is then replaced, not merged.
                string rrule = InternetCalendarRecurrenceHelper.GetRecurrenceListFromPattern(fields.RecurrenceInfo.Pattern, fields.IsAllDay).First();
                rrule = rrule.Split(':')[1];

                providerItem.Recurrences = new List<string>() { rrule };
            }

            var currentMinutes = GetReminderTimeInMinutes(providerItem);
            // Alarms are rewritten only when the reminder differs from what the event already
            // holds, so an unchanged reminder leaves the server's alarms alone.
            if (currentMinutes != fields.ReminderMinutesBeforeStart)
            {
                // EMAIL alarms are kept, and every other alarm, AUDIO ones included, is removed
                // before any new DISPLAY alarm is added.
                providerItem.Alarms = providerItem.Alarms.Where(a => a.Action == "EMAIL").ToList();

                // The offset is stored as a negative value: 10 minutes becomes a trigger of minus
                // 10 minutes, which GetReminderTimeInMinutes reads back as 10. A null reminder
                // leaves only the EMAIL alarms.
                if (fields.ReminderMinutesBeforeStart != null)
                {
                    providerItem.Alarms.Add(new Alarm()
                    {
                        Action = "DISPLAY",
                        Description = "Reminder",
                        Trigger = new Trigger()
                        {
                            Duration = new TimeSpan(0, fields.ReminderMinutesBeforeStart.Value * -1, 0)
                        }
                    });
                }
            }

            // The appointment's own Organizer address joins the keep list, so the organizer's
            // attendee entry survives the filter below.
            var attendeeEmailAdresses = fields.Invitees.Select(p => p.EmailAddress).ToList();

            if (Organizer != null)
                attendeeEmailAdresses.Add(Organizer.EmailAddress);

            // Non-participant attendees are always kept. Participants stay only if their email
            // exactly and case-sensitively matches an invitee or the organizer.
            providerItem.Attendees = providerItem.Attendees.Where(a => !a.IsParticipant() || attendeeEmailAdresses.Any(e => string.Equals(e, a.Email))).ToList();

            foreach (var invite in fields.Invitees)
            {
                // Invitees not yet present are added with their display name, again matched
                // case-sensitively.
                if (!providerItem.Attendees.Any(a => string.Equals(a.Email, invite.EmailAddress)))
                {
                    providerItem.Attendees.Add(new Contact(invite.EmailAddress, invite.DisplayName));
                }
            }

            // An event with attendees but no organizer gets one. The account email is preferred;
            // otherwise the calendar description is used, with the calendar name as the common
            // name. If both are null, no organizer is set.
            if (providerItem.Attendees.Count > 0 && providerItem.Organizer == null)
            {
                CachedCalDavBaseCalendar calendar = (CachedCalDavBaseCalendar)Calendar;

                if (providerItem.AccountEmail != null)
                {
                    providerItem.Organizer = new Contact() { Email = providerItem.AccountEmail };
                }
                else if (calendar.ProviderCalendarItem.Description != null)
                {
                    providerItem.Organizer = new Contact() { Email = calendar.ProviderCalendarItem.Description, CommonName = calendar.ProviderCalendarItem.Name };
                }
            }

            providerItem.CategoryID = fields.AppointmentCategoryID;

            // Stamps the current UTC time in compact form, with T and Z written as literal
            // characters.
            providerItem.DtStamp = DateTime.UtcNow.ToString("yyyyMMddTHHmmssZ");
        }

        public Event CreateNewProviderItem(string email)
        {
            Event providerItem = new Event();

            providerItem.AccountEmail = email;

            // A new item takes the full field set from mAddedOrUpdatedFieldValues, including the
            // recurrence rule.
            CopyFieldsToProviderItem(providerItem, mAddedOrUpdatedFieldValues, true);

            return providerItem;
        }

        public void PatchEventWithNewFields(Event patchEvent)
        {
            PatchEventWithNewFields(patchEvent, mAddedOrUpdatedFieldValues);
        }

        public void PatchRsvpStatus(Event patchEvent, RsvpType newRsvpType)
        {
            foreach (var attendee in patchEvent.Attendees)
            {
                if (attendee.Email != null && IsSelf(attendee, patchEvent))
                {
                    // Only these three replies are written; any other value leaves the attendee's
                    // status unchanged. Every attendee entry that matches the user is updated.
                    switch (newRsvpType)
                    {
                        case RsvpType.Accept:
                            attendee.ParticipationStatus = "ACCEPTED";
                            break;
                        case RsvpType.Decline:
                            attendee.ParticipationStatus = "DECLINED";
                            break;
                        case RsvpType.Tentative:
                            attendee.ParticipationStatus = "TENTATIVE";
                            break;
                    }
                }
            }
        }

        public void PatchEventWithNewFields(Event patchEvent, CachedAppointmentFields newFields)
        {
            // Patching passes false, so an existing event's recurrence lines are never rewritten
            // through this path.
            CopyFieldsToProviderItem(patchEvent, newFields, false);
        }

        public Dav.Client.CalDav.EventAndModifications CreateClonedEvent()
        {
            // Clones the master and each entry of ModifiedOrDeletedOccurences, cancelled ones
            // included, into one object that holds the series together with its exceptions.
            Dav.Client.CalDav.EventAndModifications result = new Dav.Client.CalDav.EventAndModifications() { Master = ProviderItem.Clone() };
           
            foreach (var otherOccurence in ModifiedOrDeletedOccurences)
            {
                result.Modifications.Add(otherOccurence.Clone());
            }

            return result;
        }

        public void UpdateModifiedOrDeletedOccurrences(List<Event> modifiedOccurrences)
        {
            // The new list replaces the old one before SetRecurrenceEndDate runs.
            ModifiedOrDeletedOccurences = modifiedOccurrences;
            SetRecurrenceEndDate();
        }
    }
}
