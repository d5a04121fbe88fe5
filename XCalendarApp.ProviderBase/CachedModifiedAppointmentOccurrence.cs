/*
 * Presents one changed occurrence of a recurring series as a read-only IAppointmentOccurence.
 * Per-occurrence values such as subject, times, location, description, reminder, RSVP, invitees
 * and URL come from the stored update fields. Identity, calendar, account, recurrence end and
 * meeting details come from the series appointment. Nothing is copied: each getter reads through
 * the references taken in the constructor on every call. Sync status, message, read-only reason
 * and recurrence info are fixed as None or null, and IsInDateRange and GetRecurrenceDebugData
 * throw a not-implemented exception.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using System.Collections.Generic;
    using Common.ExceptionHandling;
    using Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;
    using Model.Data;
    using Model.Recurrences;
    using PrideTia.Apps.Model.Domain.Sync;

    public class CachedModifiedAppointmentOccurrence : IAppointmentOccurence
    {
        private IAppointment mSeriesAppointment;
        private CachedAppointmentOccurrenceFields mUpdateFields;
        private AppointmentSupportedType mEnabled;

        /// <summary>
        /// The getters dereference both references, so seriesAppointment and updateFields must not
        /// be null for those reads to work.
        /// </summary>
        public CachedModifiedAppointmentOccurrence(IAppointment seriesAppointment, CachedAppointmentOccurrenceFields updateFields, AppointmentSupportedType enabled)
        {
            mSeriesAppointment = seriesAppointment;
            mUpdateFields = updateFields;
            mEnabled = enabled;
        }

        public TZDateTime OriginalStartDateTime
        {
            get { return mUpdateFields.OriginalStartDateTime; }
        }

        public SyncOperation SyncOperation
        {
            get { return mUpdateFields.SyncOperation; }
        }

        public AppointmentSyncStatus SyncStatus
        {
            get { return AppointmentSyncStatus.None; }
        }

        public string SyncStatusMessage
        {
            get { return null; }
        }

        public string ReadOnlyReason
        {
            get { return null; }
        }

        public bool IsRecurrence
        {
            // Always true, with the type set to a single occurrence, as the object stands for one
            // instance of a series.
            get { return true; }
        }

        public RecurrenceType RecurrenceType
        {
            get { return RecurrenceType.Occurence; }
        }

        public CalendarItemType CalendarItemType
        {
            get { return CalendarItemType.Appointment; }
        }

        public string Description
        {
            get { return mUpdateFields.Description; }
        }

        public RecurrenceInfo RecurrenceInfo
        {
            get { return null; }
        }

        public int? AppointmentCategoryID
        {
            get { return mUpdateFields.AppointmentCategoryID; }
        }

        public string Subject
        {
            get { return mUpdateFields.Subject; }
        }

        public string Location
        {
            get { return mUpdateFields.Location; }
        }

        public TZDateTime StartDateTime
        {
            get { return mUpdateFields.StartDateTime; }
        }

        public TZDateTime EndDateTime
        {
            get { return mUpdateFields.EndDateTime; }
        }

        public AppDateTime AppStartDateTime
        {
            get { return mUpdateFields.AppStartDateTime; }
        }

        public AppDateTime AppEndDateTime
        {
            get { return mUpdateFields.AppEndDateTime; }
        }

        public bool IsAllDay
        {
            get { return mUpdateFields.IsAllDay; }
        }

        public int? ReminderMinutesBeforeStart
        {
            get { return mUpdateFields.ReminderMinutesBeforeStart; }
        }

        public int CategoryID
        {
            // The occurrence's own category takes precedence, and the calendar's is used when it
            // has none: a null AppointmentCategoryID and calendar category 3 give 3.
            get { return AppointmentCategoryID ?? Calendar.CategoryID; }
        }

        public RsvpType RsvpStatus
        {
            get { return mUpdateFields.RsvpStatus; }
        }

        public UniqueModelID RecurrenceSeriesId
        {
            get { return mSeriesAppointment.UniqueModelID; }
        }

        public ICalendar Calendar
        {
            get { return mSeriesAppointment.Calendar; }
        }

        public Guid AccountID
        {
            get { return mSeriesAppointment.AccountID; }
        }

        public AppointmentSupportedType Enabled
        {
            get { return mEnabled; }
        }

        public TZDateTime? RecurrenceEndDate
        {
            get { return mSeriesAppointment.RecurrenceEndDate; }
        }

        public UniqueModelID UniqueModelID
        {
            // Rebuilt on each read from the series id and the original start, not the current
            // start, so the id stays the same when the changed occurrence is moved to another
            // time.
            get { return new UniqueModelID(mSeriesAppointment.UniqueModelID, this.OriginalStartDateTime); }
        }

        public bool IsMeeting
        {
            get { return mSeriesAppointment.IsMeeting; }
        }

        public string MeetingUrl
        {
            get { return mSeriesAppointment.MeetingUrl; }
        }

        public bool IsUserOrganizer
        {
            get { return mSeriesAppointment.IsUserOrganizer; }
        }

        public MeetingPerson Organizer
        {
            get { return mSeriesAppointment.Organizer; }
        }

        /// <summary>
        /// Invitees are per occurrence, while Organizer and IsUserOrganizer follow the series.
        /// </summary>
        public List<MeetingPerson> Invitees
        {
            get { return mUpdateFields.Invitees;}
        }

        public string Url
        {
            get { return mUpdateFields.Url; }
        }

        public bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate)
        {
            // Callers must not use this type for range checks; the call always throws.
            throw ExceptionCreator.CreateNotImplementedException("IsInDateRange", Statistics.SourceFileName(), Statistics.LineNumber());
        }

        public string GetRecurrenceDebugData()
        {
            throw ExceptionCreator.CreateNotImplementedException("GetRecurrenceDebugData", Statistics.SourceFileName(), Statistics.LineNumber());
        }
    }
}
