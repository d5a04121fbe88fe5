/*
 * Maps calendar events from the Microsoft provider to the app's cached appointment fields and
 * builds the event and patch objects sent back when saving. MapToAppointmentFieldValues turns a
 * server event into fields. CreateNewProviderItem (through CopyFieldsToProviderItem) and
 * CreatePatchEvent go the other way, from pending field values to new or changed events. For a
 * series, instances are kept in two lists filled by AddOccurrence: plain occurrences and
 * exceptions. ExpandAllOccurrences, GetModifiedOccurences and GetEventInstance read those lists.
 * What the user may change depends on whether the calendar is writable and whether the user
 * organizes the meeting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PrideTia.Apps.Model.Domain.Sync;
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.Web;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.DependencyServices;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.MicrosoftProvider.ProviderTypes;


namespace XCalendarApp.MicrosoftProvider
{
    public class CachedMicrosoftAppointment : CachedAppointment<Event>
    {
        public CachedMicrosoftAppointment()
            : base()
        {
            // Both instance lists start empty rather than null, so AddOccurrence can call
            // DeleteAllWhere and Add on them right away.
            Occurences = new List<Event>();
            ModifiedOrDeletedOccurences = new List<Event>();
        }

        /// <summary>
        /// Checks run in order. A read-only calendar gives None. A meeting the user does not
        /// organize gives Respond only. Otherwise the calendar's flags are used, without the two
        /// respond flags, and a series also loses RecurrencePattern.
        /// </summary>
        public override AppointmentSupportedType Enabled
        {
            get
            {
                CachedMicrosoftCalendar calendar = Calendar as CachedMicrosoftCalendar;

                if (calendar.IsWritable == false)
                {
                    return AppointmentSupportedType.None;
                }

                if (IsMeeting && !IsUserOrganizer)
                {
                    return AppointmentSupportedType.Respond;//only meeting organizers can modify
                }
                AppointmentSupportedType supported = calendar.Supported.Unset(AppointmentSupportedType.RespondByUrl);
                supported = supported.Unset(AppointmentSupportedType.Respond);
                if (IsRecurrence)
                {
                    //modifying recurrences isn't quite supported at this point:
                    supported = supported.Unset(AppointmentSupportedType.RecurrencePattern);
                }

                return supported;
            }
        }

        /// <summary>
        /// Follows the same steps as Enabled but never removes RecurrencePattern.
        /// ExpandAllOccurrences and GetModifiedOccurences pass this value to every occurrence they
        /// build.
        /// </summary>
        protected override AppointmentSupportedType OccurrenceEnabled
        {
            get
            {
                CachedMicrosoftCalendar calendar = Calendar as CachedMicrosoftCalendar;
                if (calendar.IsWritable == false)
                {
                    return AppointmentSupportedType.None;
                }
                if (IsMeeting && !IsUserOrganizer)
                {
                    return AppointmentSupportedType.Respond;//only meeting organizers can modify
                }
                AppointmentSupportedType supported = Calendar.Supported.Unset(AppointmentSupportedType.RespondByUrl).Unset(AppointmentSupportedType.Respond);
                return supported;
            }
        }

        /// <summary>
        /// Only a read-only calendar gives a reason. A meeting that Enabled limits to Respond still
        /// returns null here.
        /// </summary>
        public override string ReadOnlyReason
        {
            get
            {
                CachedMicrosoftCalendar calendar = Calendar as CachedMicrosoftCalendar;
                if (calendar.IsWritable == false)
                {
                    return XCalendarApp.Common.Localizer.GetString("ReadOnlyReasonReadOnlyCalendar");
                }
                //can't think of anything else
                return null;
            }
        }

        /// <summary>
        /// Builds a new fields object from one server event. Location, body, reminder, recurrence,
        /// RSVP, organizer, invitees and category are each filled from the matching event data when
        /// it is present.
        /// </summary>
        protected override CachedAppointmentFields MapToAppointmentFieldValues(Event value)
        {
            CachedAppointmentFields appData = new CachedAppointmentFields();
            appData.Subject = value.Subject;
            // A missing location maps to a null location, not an empty string.
            appData.Location = value.Location == null ? null : value.Location.DisplayName;
            appData.IsAllDay = value.IsAllDay;
            appData.StartDateTime = value.GetTZStart();
            appData.EndDateTime = value.GetTZEnd();

            if (value.Body != null && value.Body.Content != null)
            {
                // The content type is compared without regard to case, and HTML is converted to
                // plain text. Any other type is copied as is. A null body or content leaves
                // Description unset.
                if (value.Body.ContentType.Equals("HTML", System.StringComparison.OrdinalIgnoreCase))
                {
                    //seems lots of emails have html, and the text isn't right:
                    HtmlToText htt = new HtmlToText();
                    string returnText = htt.Convert(value.Body.Content);
                    appData.Description = returnText;
                }
                else
                {
                    appData.Description = value.Body.Content;
                }
            }
            // The minutes are read only when the reminder is on, so a turned-off reminder maps to
            // null. Saving reverses this, because IsReminderOn is set from whether the minutes are
            // non-null.
            if (value.IsReminderOn)
            {
                appData.ReminderMinutesBeforeStart = value.ReminderMinutesBeforeStart;
            }

            // Only a "SeriesMaster" event is a series. Single events and the "Occurrence" and
            // "Exception" instances map to None, so only the master gets RecurrenceInfo.
            appData.RecurrenceType = value.Type == "SeriesMaster" ? RecurrenceType.Series : RecurrenceType.None;
            if (appData.RecurrenceType == RecurrenceType.Series)
            {
                RecurrenceInfo info = this.GetRecurrenceInfo(value, appData.StartDateTime);
                appData.RecurrenceInfo = info;
            }

            appData.RsvpStatus = RsvpType.None;
            // These are the defaults when there are no attendees or no response status: no RSVP,
            // and the user counts as organizer. Such an event is then never limited to Respond by
            // Enabled.
            appData.IsUserOrganizer = true;
            if (value.Attendees != null && value.Attendees.Count > 0 && value.ResponseStatus != null)
            {
                appData.RsvpStatus = this.GetRsvpType(value.ResponseStatus);
                // A response of "Organizer" makes the user the organizer. The IsOrganizer flag
                // below overrides both values and forces Accept.
                appData.IsUserOrganizer = value.ResponseStatus.Response.Equals("Organizer");

                if (value.IsOrganizer)
                {
                    appData.IsUserOrganizer = true;
                    appData.RsvpStatus = RsvpType.Accept;
                }
            }

            appData.IsMeeting = false;
            // MeetingUrl stays null when the event has no online meeting.
            appData.MeetingUrl = value?.OnlineMeeting?.JoinUrl;
            appData.Invitees = new List<MeetingPerson>();
            if (((value.Attendees != null) && (value.Attendees.Count > 0)))
            {
                // The organizer is filled only for events that have attendees, and is always
                // marked Accept.
                if (value.Organizer != null)
                {

                    Organizer organizer = value.Organizer;
                    appData.Organizer =
                        new MeetingPerson
                        {
                            DisplayName = organizer.EmailAddress.Name,
                            EmailAddress = organizer.EmailAddress.Address,
                            Response = RsvpType.Accept
                        };
                }

                if (value.Attendees != null)
                {

                    foreach (Attendee att in value.Attendees)
                    {
                        //Exchange server throws the organizer in the attendee list, but we outlook only wants non-orgs:
                        if (((value.Organizer == null) || !(att.EmailAddress.Address == value.Organizer.EmailAddress.Address)))
                        {
                            appData.Invitees.Add(
                                new MeetingPerson
                                {
                                    DisplayName = att.EmailAddress.Name,
                                    EmailAddress = att.EmailAddress.Address,
                                    Response = GetRsvpType(att.Status)
                                });
                        }
                    }
                }

                // An event whose only attendee is the organizer keeps Organizer set, but IsMeeting
                // stays false because no invitee remains.
                if (appData.Invitees.Count > 0)
                {
                    appData.IsMeeting = true;
                }
            }
            appData.AppointmentCategoryID = GetCategoryID(value.Categories);

            return appData;
        }

        /// <summary>
        /// The app's category is stored among the event's categories as this prefix followed by the
        /// number, for example "#OC7".
        /// </summary>
        private const string CategoryPrefix = "#OC";

        /// <summary>
        /// Only the first category with the prefix is tried. For example, ["Work", "#OC7"] gives 7
        /// if 7 is a valid category. ["#OCx", "#OC3"] gives null, because "x" does not parse and
        /// "#OC3" is never reached. A null list also gives null.
        /// </summary>
        private int? GetCategoryID(List<string> categories)
        {
            if (categories != null)
            {
                string category = categories.FirstOrDefault(c => c.StartsWith(CategoryPrefix));
                if (category != null)
                {
                    category = category.Substring(CategoryPrefix.Length);
                    if (int.TryParse(category, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
                    {
                        // A parsed number is returned only if the Categories service accepts it as
                        // a valid appointment category. Otherwise the result is null.
                        bool isValidAppointmentCategory = XDependencyService.Get<Categories>().IsValidAppointmentCategory(id);
                        if (isValidAppointmentCategory)
                        {
                            return id;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unknown or missing response strings map to RsvpType.None. "NotResponded" and "None"
        /// both map to None.
        /// </summary>
        private RsvpType GetRsvpType(ResponseStatus responseStatus)
        {
            RsvpType rsvpType = RsvpType.None;
            if (responseStatus != null)
            {

                switch (responseStatus.Response)
                {
                    case "Accepted":
                        rsvpType = RsvpType.Accept;
                        break;
                    case "Declined":
                        rsvpType = RsvpType.Decline;
                        break;
                    case "TentativelyAccepted":
                        rsvpType = RsvpType.Tentative;
                        break;
                    // The organizer's own status counts as accepted, in the same way as the
                    // IsOrganizer override in MapToAppointmentFieldValues.
                    case "Organizer":
                        rsvpType = RsvpType.Accept;
                        break;
                    case "NotResponded":
                        rsvpType = RsvpType.None;
                        break;
                    case "None":
                        rsvpType = RsvpType.None;
                        break;
                    default:
                        break;
                }
            }

            return rsvpType;
        }

        /// <summary>
        /// The series start is passed to the helper together with the server's recurrence, so the
        /// resulting pattern is tied to that start.
        /// </summary>
        private RecurrenceInfo GetRecurrenceInfo(Event evt, TZDateTime startDateTime)
        {
            RecurrenceInfo info =
                new RecurrenceInfo(
                    MicrosoftRecurrenceHelper.GetRecurrencePattern(
                        startDateTime,
                        evt.Recurrence));
            return info;
        }


        /// <summary>
        /// Needed since microsoft doesn't support enddate in the recurrence pattern. So we have to figure it out based on the items.
        /// </summary>
        /// <param name="recurrenceInfo"></param>
        /// <param name="startDateTime"></param>
        /// <param name="appointmentDuration"></param>
        /// <returns></returns>
        private TZDateTime? GetRecurrenceEndDate(RecurrenceInfo recurrenceInfo, TZDateTime startDateTime, TimeSpan appointmentDuration)
        {
            // The end from the pattern is pushed out to the latest exception end when that is
            // later. For example, a pattern ending at 10:00 on its last day, plus an exception
            // moved to 15:00 that day, gives 15:00. A pattern with no end stays null.
            TZDateTime? endDateTime = recurrenceInfo.Pattern.GetRecurrenceEndDate(startDateTime, appointmentDuration);
            // Max over an empty sequence of nullable values gives null, so with no exceptions the
            // pattern's end is kept.
            TZDateTime? maxExceptionEndDT =
                ModifiedOrDeletedOccurences.Select(
                    e =>
                        (TZDateTime?)DateTimeTimeZoneHelper.CreateTZDateTime(e.IsAllDay, e.End, e.OriginalEndTimeZone))
                    .Max();
            if (maxExceptionEndDT != null && endDateTime != null
                                          && maxExceptionEndDT.Value > endDateTime)
            {
                endDateTime = maxExceptionEndDT.Value;
            }

            return endDateTime;
        }

        protected override List<IAppointmentOccurence> ExpandAllOccurrences(UtcDateTime rangeStartDate,
            UtcDateTime rangeEndDate)
        {
            // Items not yet added to the server are expanded by the base class. All other items
            // use only the instances stored through AddOccurrence.
            if (this.SyncOperation == SyncOperation.ToBeAdded)
            {
                return base.ExpandAllOccurrences(rangeStartDate, rangeEndDate);
            }

            List<IAppointmentOccurence> appointments = new List<IAppointmentOccurence>();
            foreach (Event occurence in this.Occurences)
            {
                //this is a busy range so we show same as parent:
                TZDateTime occurenceTZStart = occurence.GetOccurrenceTZStart(ProviderItem);
                TZDateTime occurenceTZEnd = occurence.GetOccurrenceTZEnd(ProviderItem);
                // An occurrence is included only if its time span meets the requested UTC range,
                // as judged by DateTimeRange.IsInRange.
                if (DateTimeRange.IsInRange(occurenceTZStart, occurenceTZEnd, rangeStartDate, rangeEndDate))
                {
                    appointments.Add(
                        new AppointmentOccurence(
                            this,
                            occurenceTZStart,
                            occurenceTZEnd,
                            OccurrenceEnabled));
                }
            }

            if (this.ModifiedOrDeletedOccurences != null)
            {
                foreach (Event exception in this.ModifiedOrDeletedOccurences)
                {
                    TZDateTime occurenceTZStart = exception.GetTZOriginalStart(ProviderItem);
                    // An exception is placed at its original start and given the series' own
                    // length. For example, a 10:00–11:00 series whose instance moved to 14:00
                    // still fills 10:00–11:00 here. The moved times come from
                    // GetModifiedOccurences.
                    TZDateTime occurenceTZEnd = occurenceTZStart + (this.EndDateTime - this.StartDateTime);
                    if (DateTimeRange.IsInRange(occurenceTZStart, occurenceTZEnd, rangeStartDate, rangeEndDate))
                    {
                        appointments.Add(
                            new AppointmentOccurence(
                                this,
                                occurenceTZStart,
                                occurenceTZEnd,
                                OccurrenceEnabled));
                    }
                }
            }

            return appointments;
        }

        /// <summary>
        /// Turns each stored exception into a ModifiedAppointmentOccurence. Each one carries its
        /// new start and end, its original start, and this series' UniqueModelID.
        /// </summary>
        protected override List<IAppointmentOccurence> GetModifiedOccurences()
        {
            List<IAppointmentOccurence> modOcurrences = new List<IAppointmentOccurence>();

            if (this.ModifiedOrDeletedOccurences != null)
            {
                foreach (Event exception in this.ModifiedOrDeletedOccurences)
                {
                    CachedMicrosoftAppointment cmia = new CachedMicrosoftAppointment();
                    // Each exception becomes its own appointment, loaded from the exception event
                    // with this series' account and calendar.
                    cmia.NewFromProvider(exception, base.AccountID, base.Calendar);

                    TZDateTime newStartDateTime = exception.GetTZStart();
                    TZDateTime newEndDateTime = exception.GetTZEnd();
                    TZDateTime originalStartDateTime = exception.GetTZOriginalStart(ProviderItem);
                    ModifiedAppointmentOccurence modOc =
                        new ModifiedAppointmentOccurence(
                            cmia,
                            newStartDateTime,
                            newEndDateTime,
                            originalStartDateTime,
                            OccurrenceEnabled,
                            UniqueModelID);
                    modOcurrences.Add(modOc);
                }
            }

            return modOcurrences;
        }

        protected override List<TZDateTime> GetDeletedOccurences()
        {
            //for the version 1.0 microsoft api, there's no way to get deleted occurences.

            //See http://graph.microsoft.io/en-us/docs/api-reference/v1.0/resources/event
            //in version beta you can get the deleted occs ($expand=exceptionOccurrences)
            //https://graph.microsoft.io/en-us/docs/api-reference/beta/resources/event
            return new List<TZDateTime>();
        }

        /// <summary>
        /// Copies Starts, ends, subject, etc to the provider item to save.
        /// </summary>
        /// <param name="providerItem"></param>
        /// <param name="fields"></param>
        protected void CopyFieldsToProviderItem(Event providerItem, CachedAppointmentFields fields)
        {
            // Fills a new event from the pending fields. Recurrence, attendees and category are
            // set only when present, so a null or empty value leaves the event's own value as it
            // is.
            providerItem.Start = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.StartDateTime);
            providerItem.End = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.EndDateTime);
            providerItem.Subject = fields.Subject;
            // The body is always sent as plain text. This matches the HTML-to-text conversion done
            // when reading.
            providerItem.Body = CreateBody(fields);
            providerItem.IsAllDay = fields.IsAllDay;
            providerItem.Location = CreateLocation(fields);
            providerItem.ReminderMinutesBeforeStart = fields.ReminderMinutesBeforeStart;
            providerItem.IsReminderOn = fields.ReminderMinutesBeforeStart != null;

            if (fields.RecurrenceInfo != null)
            {
                providerItem.Recurrence = MicrosoftRecurrenceHelper.GetMicrosoftPattern(
                    fields.StartDateTime,
                    fields.RecurrenceInfo.Pattern);
            }

            if (fields.Invitees != null && fields.Invitees.Count > 0)
            {
                providerItem.Attendees = CreateAttendees(fields.Invitees);
            }

            if (fields.AppointmentCategoryID.HasValue)
            {
                // The whole category list is replaced by the single app category entry.
                providerItem.Categories = new List<string> { CreateCategoryString(fields.AppointmentCategoryID.Value) };
            }
        }

        private static Body CreateBody(IAppointmentFields fields)
        {
            return new Body
            {
                ContentType = "Text",
                Content = fields.Description
            };
        }

        private static Location CreateLocation(IAppointmentFields fields)
        {
            return new Location
            {
                DisplayName = fields.Location
            };
        }

        /// <summary>
        /// A null list gives an empty list. Each attendee gets only a name and an address.
        /// </summary>
        public static List<Attendee> CreateAttendees(List<MeetingPerson> persons)
        {
            List<Attendee> attendees = new List<Attendee>();

            if (persons == null)
            {
                return attendees;
            }

            foreach (MeetingPerson person in persons)
            {
                attendees.Add(new Attendee
                {
                    EmailAddress = new EmailAddress
                    {
                        Name = person.DisplayName,
                        Address = person.EmailAddress
                    }
                });
            }

            return attendees;
        }

        /// <summary>
        /// This creates the object that defines what fields are getting sent to microsoft for saving changes.
        /// </summary>
        public static PatchEvent CreatePatchEvent(
            string id,
            IAppointmentFields fields,
            Event providerItem,
            CachedMicrosoftCalendar calendar)
        {
            // Unlike CopyFieldsToProviderItem, attendees are always sent (possibly as an empty
            // list) and recurrence is never sent.
            PatchEvent pe = new PatchEvent();
            pe.Id = id;
            pe.Start = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.StartDateTime);
            pe.End = DateTimeTimeZoneHelper.CreateDateTimeTimeZone(fields.IsAllDay, fields.EndDateTime);
            pe.Subject = fields.Subject;
            pe.Body = CreateBody(fields);
            pe.IsAllDay = fields.IsAllDay;
            pe.Location = CreateLocation(fields);
            pe.ReminderMinutesBeforeStart = fields.ReminderMinutesBeforeStart;
            pe.IsReminderOn = fields.ReminderMinutesBeforeStart != null;
            pe.Attendees = CreateAttendees(fields.Invitees);


            // Need to retain categories and set new category:
            pe.Categories = new List<string>();
            // Categories without the prefix from the current server event are kept, and any old
            // app category is dropped. For example, ["Work", "#OC3"] with a new ID of 5 becomes
            // ["Work", "#OC5"].
            if (providerItem.Categories != null)
            {
                foreach (string category in providerItem.Categories)
                {
                    if (!category.StartsWith(CategoryPrefix))
                    {
                        pe.Categories.Add(category);
                    }
                }
            }

            // When no category ID is set, the old app category is dropped and no new one is added.
            if(fields.AppointmentCategoryID != null)
            {
                pe.Categories.Add(CreateCategoryString(fields.AppointmentCategoryID.Value));
            }

            return pe;
        }

        private static string CreateCategoryString(int categoryID)
        {
            return CategoryPrefix + categoryID.ToString();
        }

        /// <summary>
        /// Uses the stored server event's Id and categories together with the pending field values.
        /// </summary>
        public PatchEvent CreatePatchEvent()
        {
            return CreatePatchEvent(this.mProviderItem.Id, this.mAddedOrUpdatedFieldValues, this.mProviderItem, (CachedMicrosoftCalendar)this.Calendar);
        }

        /// <summary>
        /// Builds an event from the pending field values only. No Id is set on it.
        /// </summary>
        public override Event CreateNewProviderItem()
        {
            Event providerItem = new Event();
            CopyFieldsToProviderItem(providerItem, this.mAddedOrUpdatedFieldValues);
            return providerItem;
        }

        public override void UpdatedProviderItemWithChanges()
        {
            throw ExceptionCreator.CreateNotImplementedException();
        }



        public void AddOccurrence(Event newEventValues)
        {
            // Any stored instance with the same Id is first removed from both lists. Adding it
            // again therefore replaces it instead of making a duplicate, and an instance that
            // changes from Occurrence to Exception moves to the other list.
            this.Occurences.DeleteAllWhere(o => o.Id == newEventValues.Id);
            this.ModifiedOrDeletedOccurences.DeleteAllWhere(o => o.Id == newEventValues.Id);
            // Types other than "Occurrence" and "Exception" are not stored. Any earlier copy with
            // the same Id has still been removed.
            switch (newEventValues.Type)
            {
                case "Occurrence":
                    this.Occurences.Add(newEventValues);
                    break;
                case "Exception":
                    this.ModifiedOrDeletedOccurences.Add(newEventValues);
                    break;
                default:
                    break;
            }
            // Runs only after both lists have been updated.
            base.SetRecurrenceEndDate();
        }

        /// <summary>
        /// Finds the stored instance whose original start equals the given time. Returns null when
        /// there is none.
        /// </summary>
        public Event GetEventInstance(Common.Timezones.DateTimes.TZDateTime originalStartDateTime)
        {
            if (this.ModifiedOrDeletedOccurences != null)
            {
                // Exceptions are searched first, so if both lists match the same time, the
                // exception is returned.
                foreach (Event exception in this.ModifiedOrDeletedOccurences)
                {
                    // Exceptions with no OriginalStart can never match.
                    if (exception.OriginalStart != null && exception.GetTZOriginalStart(ProviderItem) == originalStartDateTime)
                    {
                        return exception;
                    }
                }
            }

            if (this.Occurences != null)
            {
                foreach (Event occurence in this.Occurences)
                {
                    if (occurence.GetOccurrenceTZStart(ProviderItem) == originalStartDateTime)
                    {
                        return occurence;
                    }
                }
            }

            return null;
        }
    }
}
