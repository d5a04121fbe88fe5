/*
 * Holds one set of appointment fields as settable properties, with a constructor that copies them
 * from any IAppointmentFields. CachedAppointment builds one from user input in NewFromUser and
 * Update. CachedAppointmentOccurrenceFields extends it with an original start and a sync
 * operation, and passes null here for occurrence deletes.
 */
using System.Collections.Generic;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Plain field holder used both for local edits and for fields mapped from the provider.
    /// </summary>
    public class CachedAppointmentFields : IAppointmentFields
    {
        /// <summary>
        /// No property has an initializer, so an instance made here holds only defaults until its
        /// setters are called.
        /// </summary>
        public CachedAppointmentFields()
        {
        }

        /// <summary>
        /// A null source leaves every field at its default, which is used for occurrence deletes
        /// that carry no field values. Invitees, Organizer and RecurrenceInfo are assigned from the
        /// source, not rebuilt here.
        /// </summary>
        public CachedAppointmentFields(IAppointmentFields newAppointmentFields)
        {
            if (newAppointmentFields != null)
            {
                this.Subject = newAppointmentFields.Subject;
                this.Location = newAppointmentFields.Location;
                // Start and end are copied as given. CachedAppointment computes the series length
                // as EndDateTime minus StartDateTime, so the two values belong together.
                this.StartDateTime = newAppointmentFields.StartDateTime;
                this.EndDateTime = newAppointmentFields.EndDateTime;
                this.IsAllDay = newAppointmentFields.IsAllDay;
                this.Description = newAppointmentFields.Description;
                this.ReminderMinutesBeforeStart = newAppointmentFields.ReminderMinutesBeforeStart;
                this.IsMeeting = newAppointmentFields.IsMeeting;
                this.MeetingUrl = newAppointmentFields.MeetingUrl;
                this.IsUserOrganizer = newAppointmentFields.IsUserOrganizer;
                this.Organizer = newAppointmentFields.Organizer;
                // Because the same list object is shared, adding or removing invitees on the
                // source afterwards also changes this copy, and the reverse.
                this.Invitees = newAppointmentFields.Invitees;
                this.Url = newAppointmentFields.Url;
                this.RecurrenceType = newAppointmentFields.RecurrenceType;
                // This is copied, but CachedAppointment reports its own RecurrenceSeriesId as null
                // and does not read this value.
                this.RecurrenceSeriesId = newAppointmentFields.RecurrenceSeriesId;
                this.RecurrenceInfo = newAppointmentFields.RecurrenceInfo;
                this.AppointmentCategoryID = newAppointmentFields.AppointmentCategoryID;
                this.RsvpStatus = newAppointmentFields.RsvpStatus;
            }
        }

        #region Common fields
        public string Subject { get; set; }
        public string Location { get; set; }
        public TZDateTime StartDateTime { get; set; }
        public TZDateTime EndDateTime { get; set; }
        /// <summary>
        /// These two are computed from the stored times on each read rather than stored, so they
        /// follow any later change to StartDateTime or EndDateTime.
        /// </summary>
        public AppDateTime AppStartDateTime => StartDateTime.ToAppDateTime();
        public AppDateTime AppEndDateTime => EndDateTime.ToAppDateTime();
        public bool IsAllDay { get; set; }
        public string Description { get; set; }
        public int? ReminderMinutesBeforeStart { get; set; }
        public bool IsMeeting { get; set; }
        public string MeetingUrl { get; set; }
        public bool IsUserOrganizer { get; set; }
        public MeetingPerson Organizer { get; set; }
        public List<MeetingPerson> Invitees { get; set; }
        public string Url { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        public RecurrenceInfo RecurrenceInfo { get; set; }
        public UniqueModelID RecurrenceSeriesId { get; set; }
        public int? AppointmentCategoryID { get; set; }
        public RsvpType RsvpStatus { get; set; }
        #endregion
    }
}
