/*
 * Wraps a Microsoft Graph event as a cached appointment. It maps the provider event's subject,
 * times, body, reminder, recurrence, attendees and category tag into CachedAppointmentFields, and
 * maps edited fields back into a new Event or a PatchEvent for upload. A series master also keeps
 * two lists of its instance events: plain occurrences and exceptions. AddOccurrence fills these
 * lists, and they drive occurrence expansion, the list of modified occurrences and lookup of an
 * instance by its original start. The edits offered start from the owning
 * CachedMicrosoftCalendar's writability and Supported flags, narrowed for meetings the user does
 * not organize and for recurring items. App categories round-trip as a "#OC"-prefixed category
 * string.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Web;
using Newtonsoft.Json;
using PrideTia.Apps.Model.Domain.Sync;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using XCalendarApp.Common;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class CachedMicrosoftAppointment : CachedAppointment<ProviderTypes.Event>
    {
        #region Public Properties

        /// <summary>
        /// Checks are ordered. A read-only calendar gives None. An invitee of someone else's
        /// meeting may only respond. Otherwise the calendar's set is used without the response
        /// flags, and a series master also loses StartEndDateTime and Edit, so its times are not
        /// changed as a whole.
        /// </summary>
        public override AppointmentSupportedType Enabled
        {
            get
            {
                // The cast result is dereferenced on the next line, so Calendar must be a
                // CachedMicrosoftCalendar.
                var cachedMicrosoftCalendar = Calendar as CachedMicrosoftCalendar;
                if (!cachedMicrosoftCalendar.IsWritable) { return AppointmentSupportedType.None; }

                if (IsMeeting && !IsUserOrganizer) { return AppointmentSupportedType.Respond; }

                var supported = cachedMicrosoftCalendar.Supported
                    .Unset(AppointmentSupportedType.RespondByUrl)
                    .Unset(AppointmentSupportedType.Respond);

                if (IsRecurrence)
                {
                    supported = supported.Unset(AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.Edit);
                }

                return supported;
            }
        }

        /// <summary>
        /// Same rules as Enabled without the series restriction. It is passed to every
        /// AppointmentOccurence and ModifiedAppointmentOccurence built below, so single instances
        /// keep time editing.
        /// </summary>
        protected override AppointmentSupportedType OccurrenceEnabled
        {
            get
            {
                if (!(Calendar as CachedMicrosoftCalendar).IsWritable) { return AppointmentSupportedType.None; }
                if (IsMeeting && !IsUserOrganizer) { return AppointmentSupportedType.Respond; }

                return Calendar.Supported
                    .Unset(AppointmentSupportedType.RespondByUrl)
                    .Unset(AppointmentSupportedType.Respond);
            }
        }

        /// <summary>
        /// Only calendar writability yields a reason. An invitee restricted to Respond still gets
        /// null.
        /// </summary>
        public override string ReadOnlyReason
        {
            get
            {
                if (!(Calendar as CachedMicrosoftCalendar).IsWritable)
                {
                    return Localizer.GetString("ReadOnlyReasonReadOnlyCalendar");
                }

                return null;
            }
        }

        #endregion

        #region Commit from Provider Item

        /// <summary>
        /// Marks the one category string that carries an app category ID, e.g. ID 7 is stored as
        /// "#OC7". Categories without the prefix belong to the user and are passed through.
        /// </summary>
        const string CategoryPrefix = "#OC";

        /// <summary>
        /// Both instance lists start empty so that AddOccurrence and expansion can add to them and
        /// enumerate them directly.
        /// </summary>
        public CachedMicrosoftAppointment()
        {
            Occurences = new List<ProviderTypes.Event>();
            ModifiedOrDeletedOccurences = new List<ProviderTypes.Event>();
        }
        
        protected override CachedAppointmentFields MapToAppointmentFieldValues(ProviderTypes.Event value)
        {
            CachedAppointmentFields fields = new CachedAppointmentFields();
            fields.Subject = value.Subject;
            fields.Location = value.Location?.DisplayName;

            fields.StartDateTime = value.GetTZStart();
            fields.EndDateTime = value.GetTZEnd();
            fields.IsAllDay = value.IsAllDay;

            //description and body
            if (value.Body != null && value.Body.Content != null)
            {
                // HTML bodies are reduced to plain text. Any other content type is stored as
                // received.
                if (value.Body.ContentType.Equals("html", StringComparison.OrdinalIgnoreCase))
                {
                    var html = new HtmlToText().Convert(value.Body.Content);
                    fields.Description = html;
                }
                else
                {
                    fields.Description = value.Body.Content;
                }
            }

            // Minutes are copied only when the reminder is on, so a disabled reminder leaves the
            // field unset here.
            if (value.IsReminderOn)
            {
                fields.ReminderMinutesBeforeStart = value.ReminderMinutesBeforeStart;
            }

            // Only a series master counts as a series. Occurrence and exception instances map to
            // None and get no RecurrenceInfo.
            fields.RecurrenceType = value.Type == "seriesMaster" ? RecurrenceType.Series : RecurrenceType.None;

            if (fields.RecurrenceType == RecurrenceType.Series)
            {
                var rec = GetRecurrenceInfo(value, fields.StartDateTime);
                fields.RecurrenceInfo = rec;
            }

            fields.RsvpStatus = RsvpType.None;

            // Without attendees the user is treated as organizer. The block below only runs when
            // attendees and a response status are both present.
            fields.IsUserOrganizer = true;
            if (value.Attendees != null && value.Attendees.Count > 0 && value.ResponseStatus != null)
            {
                // The comparison with "organizer" is exact and case-sensitive.
                fields.RsvpStatus = GetRsvpType(value.ResponseStatus);
                //Outlook has a response value of "Organizer" which is not returned by Microsoft unless the organizer has accepted. 
                fields.IsUserOrganizer = value.ResponseStatus.Response.Equals("organizer");

                // the above Outlook behavior is not implemented by Microsoft
                // unless a secondary account has delegate access to work with a primary account
                if (value.IsOrganizer)
                {
                    // The provider's IsOrganizer flag overrides the response-based result, and the
                    // organizer is counted as accepted.
                    fields.IsUserOrganizer = true;
                    fields.RsvpStatus = RsvpType.Accept;
                }
            }

            fields.IsMeeting = false;

            fields.MeetingUrl = value?.OnlineMeeting?.JoinUrl;

            fields.Invitees = new List<MeetingPerson>();
            if (value.Attendees != null && value.Attendees.Count > 0)
            {
                // An organizer is recorded only when there are attendees. It always carries
                // Accept.
                if (value.Organizer != null)
                {
                    var organizer = value.Organizer;
                    fields.Organizer = new MeetingPerson()
                    {
                        DisplayName = organizer.EmailAddress.Name,
                        EmailAddress = organizer.EmailAddress.Address,
                        Response = RsvpType.Accept
                    };
                }

                foreach (var attendee in value.Attendees)
                {
                    // The organizer is dropped from the invitees by exact address match. An
                    // attendee list holding only the organizer therefore leaves Invitees empty.
                    if (value.Organizer == null || attendee.EmailAddress.Address != value.Organizer.EmailAddress.Address)
                    {
                        fields.Invitees.Add(new MeetingPerson
                        {
                            DisplayName = attendee.EmailAddress.Name,
                            EmailAddress = attendee.EmailAddress.Address,
                            Response = GetRsvpType(attendee.Status)
                        });
                    }
                }

                // The item is a meeting only when at least one non-organizer attendee remains.
                if (fields.Invitees.Count > 0)
                {
                    fields.IsMeeting = true;
                }
            }

            fields.AppointmentCategoryID = GetCategoryID(value.Categories);

            return fields;
        }

        /// <summary>
        /// Takes the first category starting with "#OC", parses the remainder as an invariant
        /// integer, and returns it only if the Categories settings accept it. For example, "#OC12"
        /// gives 12 when 12 is a valid category, and "#OCx" gives null. Later prefixed entries are
        /// never tried.
        /// </summary>
        private int? GetCategoryID(List<string> categories)
        {
            if (categories != null)
            {
                string catString = categories.FirstOrDefault(c => c.StartsWith(CategoryPrefix));
                if (catString != null)
                {
                    catString = catString.Substring(CategoryPrefix.Length);
                    int catId;
                    if (int.TryParse(catString, CultureInfo.InvariantCulture, out catId))
                    {
                        var settings = BraneLin.Apps.Common.DependencyServices.XDependencyService.Get<Categories>();
                        if (settings.IsValidAppointmentCategory(catId))
                        {
                            return catId;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Maps the Graph response strings. "organizer" counts as Accept, and both "notResponded"
        /// and "none" become NotReplied. A null status or any other string gives None.
        /// </summary>
        private RsvpType GetRsvpType(ProviderTypes.ResponseStatus responseStatus)
        {
            RsvpType rsvpType = RsvpType.None;

            if (responseStatus != null)
            {
                switch (responseStatus.Response)
                {
                    case "accepted": rsvpType = RsvpType.Accept; break;
                    case "declined": rsvpType = RsvpType.Decline; break;
                    case "tentativelyAccepted":
                        rsvpType = RsvpType.Tentative; break;
                    case "organizer": rsvpType = RsvpType.Accept; break;
                    case "notResponded": rsvpType = RsvpType.NotReplied; break;
                    case "none": rsvpType = RsvpType.NotReplied; break;
                }
            }

            return rsvpType;
        }

        private RecurrenceInfo GetRecurrenceInfo(ProviderTypes.Event evt, TZDateTime startDateTime)
        {
            // The pattern is anchored at the already converted start, so it follows the event's
            // own time zone.
            return new RecurrenceInfo(MicrosoftRecurrenceHelper.GetRecurrencePattern(startDateTime, evt.Recurrence));
        }

        //MS give wrong value for end date if any occurrence has been modified so just use the max of it with what we have
        private TZDateTime? GetRecurrenceEndDate(RecurrenceInfo recurrenceInfo, TZDateTime startDateTime, TimeSpan appointmentDuration)
        {
            // May be null for a pattern with no end.
            TZDateTime? endDate = recurrenceInfo.Pattern.GetRecurrenceEndDate(startDateTime, appointmentDuration);
            // Max over an empty sequence of nullable values returns null, so with no exceptions
            // the pattern's end is kept.
            var maxOccurenceEndDateFromModifiedOrDeletedOccurences = ModifiedOrDeletedOccurences
                .Select(e => new TZDateTime?(DateTimeTimeZoneHelper.CreateTZDateTime(e.IsAllDay, e.End, e.OriginalEndTimeZone))).Max();

            // A lifted comparison against a null endDate is false, so an open-ended series stays
            // open-ended. Otherwise the later of the two wins: a pattern end of the 10th with an
            // exception ending on the 12th gives the 12th.
            if (maxOccurenceEndDateFromModifiedOrDeletedOccurences != null && maxOccurenceEndDateFromModifiedOrDeletedOccurences > endDate)
            {
                endDate = maxOccurenceEndDateFromModifiedOrDeletedOccurences.Value;
            }

            return endDate;
        }

        #endregion

        /// <summary>
        /// Items not yet sent to the provider have no cached instances, so they are expanded by the
        /// base class from the pattern. Synced items are built from the instance lists.
        /// </summary>
        protected override List<IAppointmentOccurence> ExpandAllOccurrences(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            if (SyncOperation == SyncOperation.ToBeAdded)
            {
                return base.ExpandAllOccurrences(rangeStartDate, rangeEndDate);
            }
            else
            {
                List<IAppointmentOccurence> res = new List<IAppointmentOccurence>();

                foreach (var occurrence in Occurences)
                {
                    // Plain occurrences use their own start and end, resolved against the series
                    // master held in ProviderItem.
                    var startTime = occurrence.GetOccurrenceTZStart(ProviderItem);
                    var endTime = occurrence.GetOccurrenceTZEnd(ProviderItem);

                    if (DateTimeRange.IsInRange(startTime, endTime, rangeStartDate, rangeEndDate))
                    {
                        res.Add(new AppointmentOccurence(this, startTime, endTime, OccurrenceEnabled));
                    }
                }

                if (ModifiedOrDeletedOccurences != null)
                {
                    foreach (var occurrence in ModifiedOrDeletedOccurences)
                    {
                        // An exception is placed at its original start with the master's duration,
                        // so a moved instance still fills its original slot. For example, a
                        // 10:00–11:00 master whose instance was moved to 14:00 yields a
                        // 10:00–11:00 entry here.
                        var originalStart = occurrence.GetTZOriginalStart(ProviderItem);
                        var originalEnd = originalStart + (EndDateTime - StartDateTime);

                        if (DateTimeRange.IsInRange(originalStart, originalEnd, rangeStartDate, rangeEndDate))
                        {
                            res.Add(new AppointmentOccurence(this, originalStart, originalEnd, OccurrenceEnabled));
                        }
                    }
                }
                return res;
            }
        }

        /// <summary>
        /// Each exception becomes its own CachedMicrosoftAppointment via NewFromProvider. It
        /// carries its actual start and end, its original start, and the series' UniqueModelID,
        /// which ties it to this master.
        /// </summary>
        protected override List<IAppointmentOccurence> GetModifiedOccurences()
        {
            List<IAppointmentOccurence> res = new List<IAppointmentOccurence>();

            if (ModifiedOrDeletedOccurences != null)
            {
                foreach (var modOrDelItem in ModifiedOrDeletedOccurences)
                {
                    var modifiedAppt = new CachedMicrosoftAppointment();
                    modifiedAppt.NewFromProvider(modOrDelItem, AccountID, Calendar);

                    var startTime = modOrDelItem.GetTZStart();
                    var endTime = modOrDelItem.GetTZEnd();

                    var originalStartTime = modOrDelItem.GetTZOriginalStart(ProviderItem);

                    var occurrence = new ModifiedAppointmentOccurence(modifiedAppt, startTime, endTime, originalStartTime, OccurrenceEnabled, UniqueModelID);
                    res.Add(occurrence);
                }
            }

            return res;
        }

        protected override List<TZDateTime> GetDeletedOccurences()
        {
            // Always returns an empty list.
            return new List<TZDateTime>();
        }

        /// <summary>
        /// Fills a provider Event from the fields; CreateNewProviderItem uses this. Recurrence,
        /// attendees and categories are assigned only when present, so otherwise the item keeps
        /// whatever it already holds.
        /// </summary>
        protected void CopyFieldsToProviderItem(
            ProviderTypes.Event providerItem,
            CachedAppointmentFields fields)
        {
            providerItem.Start = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.StartDateTime);
            providerItem.End = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.EndDateTime);
            providerItem.Subject = fields.Subject;
            providerItem.Body = CreateBody(fields);
            providerItem.IsAllDay = fields.IsAllDay;
            providerItem.Location = CreateLocation(fields);


            providerItem.ReminderMinutesBeforeStart = fields.ReminderMinutesBeforeStart;
            // The reminder is switched on exactly when minutes are given.
            providerItem.IsReminderOn = fields.ReminderMinutesBeforeStart != null;

            if (fields.RecurrenceInfo != null)
            {
                providerItem.Recurrence = MicrosoftRecurrenceHelper.GetMicrosoftPattern(fields.StartDateTime, fields.RecurrenceInfo.Pattern);
            }

            if (fields.Invitees != null && fields.Invitees.Count > 0)
            {
                providerItem.Attendees = CreateAttendees(fields.Invitees);
            }

            if (fields.AppointmentCategoryID != null)
            {
                // Replaces any categories with just the app category string.
                providerItem.Categories = new List<string> { CreateCategoryString((int)fields.AppointmentCategoryID) };
            }
        }

        /// <summary>
        /// The body is always sent as plain text. An HTML body read from the provider therefore
        /// goes back as its text conversion.
        /// </summary>
        private static ProviderTypes.Body CreateBody(IAppointmentFields fields)
        {
            return new ProviderTypes.Body()
            {
                ContentType = "text",
                Content = fields.Description,
            };
        }

        private static ProviderTypes.Location CreateLocation(IAppointmentFields fields)
        {
            return new ProviderTypes.Location()
            {
                DisplayName = fields.Location
            };
        }

        /// <summary>
        /// A null list gives an empty list. Only name and address are set, with no response status.
        /// </summary>
        public static List<ProviderTypes.Attendee> CreateAttendees(List<MeetingPerson> persons)
        {
            var attendees = new List<ProviderTypes.Attendee>();
            if (persons == null) { return attendees; }

            foreach (var person in persons)
            {
                attendees.Add(new ProviderTypes.Attendee()
                {
                    EmailAddress = new ProviderTypes.EmailAddress()
                    {
                        Name = person.DisplayName,
                        Address = person.EmailAddress
                    },
                });
            }
            return attendees;
        }

        /// <summary>
        /// Builds an update for an existing event. Unlike CopyFieldsToProviderItem, it always sends
        /// Attendees (empty when there are no invitees) and merges categories, and it sends no
        /// recurrence. The calendar argument is not read.
        /// </summary>
        public static ProviderTypes.PatchEvent CreatePatchEvent(string id, IAppointmentFields fields, ProviderTypes.Event providerItem, CachedMicrosoftCalendar calendar)
        {
            var ret = new ProviderTypes.PatchEvent();
            ret.Id = id;

            ret.Start = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.StartDateTime);
            ret.End = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.EndDateTime);
            ret.Subject = fields.Subject;
            ret.Body = CreateBody(fields);
            ret.IsAllDay = fields.IsAllDay;
            ret.Location = CreateLocation(fields);

            ret.ReminderMinutesBeforeStart = fields.ReminderMinutesBeforeStart;
            ret.IsReminderOn = fields.ReminderMinutesBeforeStart != null;

            ret.Attendees = CreateAttendees(fields.Invitees);

            //make sure we save the categories that don't have the prefix
            //we can safely do this as categories aren't 'inherited'
            ret.Categories = new List<string>();
            if (providerItem.Categories != null)
            {
                foreach (var category in providerItem.Categories)
                {
                    if (!category.StartsWith(CategoryPrefix))
                    {
                        ret.Categories.Add(category);
                    }
                }
            }

            // For example, provider categories "Work" and "#OC3" with field ID 5 give "Work" and
            // "#OC5". With a null ID they give just "Work".
            if (fields.AppointmentCategoryID != null)
            {
                ret.Categories.Add(CreateCategoryString((int)fields.AppointmentCategoryID));
            }


            return ret;
        }

        private static string CreateCategoryString(int categoryID)
        {
            return CategoryPrefix + categoryID.ToString();
        }

        /// <summary>
        /// Uses the stored provider item's Id and the pending field values. Calendar must be a
        /// CachedMicrosoftCalendar or the cast throws.
        /// </summary>
        public ProviderTypes.PatchEvent CreatePatchEvent()
        {
            return CreatePatchEvent(
                mProviderItem.Id,
                mAddedOrUpdatedFieldValues,
                mProviderItem,
                (CachedMicrosoftCalendar)Calendar);
        }

        public override ProviderTypes.Event CreateNewProviderItem()
        {
            ProviderTypes.Event item = new ProviderTypes.Event();
            CopyFieldsToProviderItem(item, mAddedOrUpdatedFieldValues);
            return item;
        }

        public override void UpdatedProviderItemWithChanges()
        {
            throw ExceptionCreator.CreateNotImplementedException();
        }

        /// <summary>
        /// Any cached instance with the same Id is first removed from both lists. Re-adding
        /// therefore replaces rather than duplicates, and an occurrence that becomes an exception
        /// moves lists. Other Type values are only removed.
        /// </summary>
        public void AddOccurrence(ProviderTypes.Event newEventValues)
        {
            Occurences.DeleteAllWhere(o => o.Id == newEventValues.Id);
            ModifiedOrDeletedOccurences.DeleteAllWhere(o => o.Id == newEventValues.Id);
            switch (newEventValues.Type)
            {
                case "occurrence": Occurences.Add(newEventValues); break;
                case "exception": ModifiedOrDeletedOccurences.Add(newEventValues); break;
            }
            // Runs after every change to the lists.
            SetRecurrenceEndDate();
        }

        /// <summary>
        /// Exceptions are searched first by original start, skipping those without one, and then
        /// plain occurrences by their own start. Returns null when nothing matches.
        /// </summary>
        public ProviderTypes.Event GetEventInstance(TZDateTime originalStartDateTime)
        {
            if (ModifiedOrDeletedOccurences != null)
            {
                foreach (var exEvent in ModifiedOrDeletedOccurences)
                {
                    if (exEvent.OriginalStart != null && exEvent.GetTZOriginalStart(ProviderItem) == originalStartDateTime)
                    {
                        return exEvent;
                    }
                }
            }

            if (Occurences != null)
            {
                foreach (var exEvent in Occurences)
                {
                    if (exEvent.GetOccurrenceTZStart(ProviderItem) == originalStartDateTime)
                    {
                        return exEvent;
                    }
                }
            }

            return null;
        }
    }
}
