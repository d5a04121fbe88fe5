using System;
using System.Collections.Generic;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// One dated instance of a repeating appointment. It keeps its own start, end, enabled state
    /// and id, and passes every other property through to the parent appointment.
    /// </summary>
    public class AppointmentOccurence : IAppointmentOccurence
    {
        protected IAppointment parentAppointment;
        protected TZDateTime startDateTime;
        protected TZDateTime endDateTime;
        protected UniqueModelID uniqueModelID;
        protected AppointmentSupportedType enabled;

        public AppointmentOccurence(IAppointment parentAppointment,
            TZDateTime startDateTime,
            TZDateTime endDateTime,
            AppointmentSupportedType enabled)
            : this(parentAppointment, startDateTime, endDateTime, enabled, parentAppointment.UniqueModelID)
        {
            
        }

        /// <summary>
        /// Every field is set from the arguments, and only the id is combined with the start time;
        /// all other details are read from the parent on each access.
        /// </summary>
        protected AppointmentOccurence(IAppointment parentAppointment,
            TZDateTime startDateTime,
            TZDateTime endDateTime, AppointmentSupportedType enabled,
            UniqueModelID uniqueModelID)
        {
            this.parentAppointment = parentAppointment;
            this.startDateTime = startDateTime;
            this.endDateTime = endDateTime;
            this.enabled = enabled;
            // The stored id joins the given id with this occurrence's start, so occurrences of one
            // series get distinct ids; the series id comes back through GetSeriesId.
            this.uniqueModelID = new UniqueModelID(uniqueModelID, startDateTime);
        }

        #region IAppointment

        /// <summary>
        /// Gets the sync operation.
        /// </summary>
        /// <value>The sync operation.</value>
        public SyncOperation SyncOperation
        {
            get { return parentAppointment.SyncOperation; }
        }

        /// <summary>
        /// Gets the sync status.
        /// </summary>
        /// <value>The sync status.</value>
        public AppointmentSyncStatus SyncStatus
        {
            get { return parentAppointment.SyncStatus; }
        }

        /// <summary>
        /// Gets the sync status message.
        /// </summary>
        /// <value>The sync status message.</value>
        public string SyncStatusMessage
        {
            get { return parentAppointment.SyncStatusMessage; }
        }

        /// <summary>
        /// Gets the editing status.
        /// </summary>
        /// <value>The editing status.</value>
        public AppointmentSupportedType Enabled
        {
            // Comes from the constructor rather than the parent, so one occurrence can differ in
            // what is supported from its series.
            get { return enabled;  }
        }

        /// <summary>
        /// Gets the calendar.
        /// </summary>
        /// <value>The calendar.</value>
        public ICalendar Calendar
        {
            get { return parentAppointment.Calendar; }
        }

        /// <summary>
        /// Is this a recurrence of a parent recurring appointment set
        /// </summary>
        /// <value><c>true</c> if this instance is recurrence; otherwise, <c>false</c>.</value>
        public bool IsRecurrence
        {
            // An occurrence is always part of a series, so this is fixed rather than read from the
            // parent.
            get { return true; }
        }

        /// <summary>
        /// Gets the recurrence debug data.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetRecurrenceDebugData()
        {
            // Calling this always throws; callers must not rely on debug data from an occurrence.
            throw ExceptionCreator.CreateNotImplementedException("GetRecurrenceDebugData");
        }

        /// <summary>
        /// Determines whether the specified start date is in date range.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <returns><c>true</c> if the specified start date is in date range; otherwise, <c>false</c>.</returns>
        public bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate)
        {
            // Tests this occurrence's own start and end against the range, not the series span of
            // the parent.
            return DateTimeRange.IsInRange(startDateTime, endDateTime, startDate, endDate);
        }

        /// <summary>
        /// Gets the location.
        /// </summary>
        public string Location
        {
            get { return parentAppointment.Location; }
        }
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get { return parentAppointment.Description; }
        }
        /// <summary>
        /// Get reminder minutes before start of meeting
        /// </summary>
        public int? ReminderMinutesBeforeStart
        {
            get { return parentAppointment.ReminderMinutesBeforeStart; }
        }

        /// <summary>
        /// Is this a meeting (ie has multiple attendees )
        /// </summary>
        public bool IsMeeting
        {
            get { return parentAppointment.IsMeeting; }
        }
        /// <summary>
        /// Gets the meeting URL.
        /// </summary>
        public string MeetingUrl
        {
            get { return parentAppointment.MeetingUrl; }
        }
        /// <summary>
        /// Is the user the organizer of the meeting
        /// </summary>
        public bool IsUserOrganizer
        {
            get { return parentAppointment.IsUserOrganizer; }
        }
        /// <summary>
        /// Gets the organizer of the meeting
        /// </summary>
        public MeetingPerson Organizer
        {
            get { return parentAppointment.Organizer; }
        }
        /// <summary>
        /// Gets the list of people that are explicitly marked as invitees and who will or may attend the meeting.
        /// </summary>
        public List<MeetingPerson> Invitees
        {
            get { return parentAppointment.Invitees; }
        }
        /// <summary>
        /// Any associated URL with the appointment
        /// </summary>
        public string Url
        {
            get { return parentAppointment.Url; }
        }
        /// <summary>
        /// Gets the typeof recurrence (None, Occurrence, Series)
        /// </summary>
        public RecurrenceType RecurrenceType
        {
            // Always Occurrence, whatever the parent reports.
            get { return RecurrenceType.Occurence; }
        }
        /// <summary>
        /// If the type is not RecurrenceType.None than this will contain the recurrence series ID
        /// </summary>
        public UniqueModelID RecurrenceSeriesId
        {
            // Derived from the combined id built in the constructor, not read from the parent.
            get { return uniqueModelID.GetSeriesId(); }
        }
        /// <summary>
        /// Gets the recurrence info associated with this recurring appointment.
        /// </summary>
        public RecurrenceInfo RecurrenceInfo
        {
            // An occurrence carries no recurrence rule of its own, so this is always null; look at
            // the parent for the pattern.
            get { return null; }
        }

        /// <summary>
        /// Gets the recurrence end date.
        /// </summary>
        /// <value>The recurrence end date.</value>
        public TZDateTime? RecurrenceEndDate
        {
            get
            {
                // Comes from the parent, so every occurrence reports the end of the whole series.
                return parentAppointment.RecurrenceEndDate;
            }            
        }


        /// <summary>
        /// Get appointment subject
        /// </summary>
        public string Subject
        {
            get { return parentAppointment.Subject; }
        }

        /// <summary>
        /// Gets the original appointment start date / time
        /// </summary>
        public virtual TZDateTime OriginalStartDateTime
        {
            // Same value as StartDateTime here; a subclass may override this to return the slot
            // the instance first had.
            get { return startDateTime; }
        }

        /// <summary>
        /// Gets the start date time.
        /// </summary>
        /// <value>The start date time.</value>
        public TZDateTime StartDateTime
        {
            get { return startDateTime; }
        }

        /// <summary>
        /// Gets the end date time.
        /// </summary>
        /// <value>The end date time.</value>
        public TZDateTime EndDateTime
        {
            get { return endDateTime; }
        }
        /// <summary>
        /// Gets the appointment start date / time
        /// </summary>
        public AppDateTime AppStartDateTime
        {
            // Built from the StartDateTime property, so it follows any change made to that
            // property.
            get { return StartDateTime.ToAppDateTime(); }
        }
        /// <summary>
        /// Gets the appointment end date / time
        /// </summary>
        public AppDateTime AppEndDateTime
        {
            get { return EndDateTime.ToAppDateTime(); }
        }

        /// <summary>
        /// Is this an all day event?  Note, this isn't the same as start / end being at midnight because an all day event's start / end time is localized to the device timezone  
        /// (Midnight to Midnight in EST may not be Midnight to Midnight in GMT) 
        /// </summary>
        public bool IsAllDay
        {
            get { return parentAppointment.IsAllDay; }
        }

        /// <summary>
        /// Gets the type of the calendar item.
        /// </summary>
        /// <value>The type of the calendar item.</value>
        public CalendarItemType CalendarItemType
        {
            get { return parentAppointment.CalendarItemType; }
        }


        /// <summary>
        /// Gets the id of the item that is unique st the storage above the account level)
        /// </summary>
        /// <value>The unique model identifier.</value>
        public UniqueModelID UniqueModelID
        {
            get { return uniqueModelID; }
        }

        /// <summary>
        /// Gets the account unique identifier.
        /// </summary>
        /// <value>The account unique identifier.</value>
        public Guid AccountID
        {
            get { return parentAppointment.AccountID; }
        }


        /// <summary>
        /// Gets the category id that was configured on the version of the service the appointment was synced to 
        /// </summary>
        public int CategoryID
        {
            get { return parentAppointment.CategoryID; }
        }


        /// <summary>
        /// Gets the appointment category id that was configured on the version of the service the appointment was synced to 
        /// </summary>
        public int? AppointmentCategoryID
        {
            get { return parentAppointment.AppointmentCategoryID; }
        }



        /// <summary>
        /// If the appointment is read only an explanation as to why that appointment is read only
        /// </summary>
        public string ReadOnlyReason
        {
            get { return parentAppointment.ReadOnlyReason; }
        }

        /// <summary>
        /// Gets the RSVP status.
        /// </summary>
        /// <value>The RSVP status.</value>
        public RsvpType RsvpStatus
        {
            get { return parentAppointment.RsvpStatus; }
        }

        #endregion
    }
}
