/*
 * Holds the field values of an appointment being saved as a plain set of settable properties that
 * satisfy both IAppointmentFields and ICalendarItemFields. Only three members compute anything:
 * IsNew, which depends on UniqueModelID, and the two App date properties, which convert the stored
 * start and end on every read.
 */
using System.Collections.Generic;
using XCalendarApp.Common;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Data;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.ApplicationControl
{
    public class SaveAppointmentData  : IAppointmentFields, ICalendarItemFields
    {
        #region IAppointmentFields implementation
        /// <summary>
        /// An item counts as new exactly when no UniqueModelID has been assigned; setting
        /// UniqueModelID to any non-null value makes this false.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return UniqueModelID == null;
            }
        }

        public string Description
        {
            get;
            set;
        }

        public bool IsMeeting
        {
            get;
            set;
        }

        public string MeetingUrl
        {
            get;
            set;
        }

        public bool IsUserOrganizer
        {
            get;
            set;
        }

        public MeetingPerson Organizer
        {
            get;
            set;
        }

        /// <summary>
        /// Has no initializer, so it is null until a list is assigned, not an empty list.
        /// </summary>
        public List<MeetingPerson> Invitees
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public RecurrenceType RecurrenceType
        {
            get;
            set;
        }

        public UniqueModelID RecurrenceSeriesId
        {
            get;
            set;
        }

        public RecurrenceInfo RecurrenceInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable, so null is accepted here besides any numeric ID.
        /// </summary>
        public int? AppointmentCategoryID
        {
            get;
            set;
        }
        #endregion

        #region ICalendarItemFields implementation
        public string Subject
        {
            get;
            set;
        }

        public string Location
        {
            get;
            set;
        }

        public TZDateTime StartDateTime
        {
            get;
            set;
        }

        public TZDateTime EndDateTime
        {
            get;
            set;
        }

        /// <summary>
        /// Not stored: recomputed from StartDateTime on each read, so it always follows the current
        /// StartDateTime value.
        /// </summary>
        public AppDateTime AppStartDateTime
        {
            get
            {
                return StartDateTime.ToAppDateTime();
            }
        }

        public AppDateTime AppEndDateTime
        {
            get
            {
                return EndDateTime.ToAppDateTime();
            }
        }

        public bool IsAllDay
        {
            get;
            set;
        }

        /// <summary>
        /// Nullable; null is a separate value from zero minutes.
        /// </summary>
        public int? ReminderMinutesBeforeStart
        {
            get;
            set;
        }

        public RsvpType RsvpStatus
        {
            get;
            set;
        }
        #endregion

        public UniqueModelID UniqueModelID
        {
            get;
            set;
        }

        public ICalendar Calendar
        {
            get;
            set;
        }
    }
}
