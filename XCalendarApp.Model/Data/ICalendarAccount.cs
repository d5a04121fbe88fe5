/*
 * An account that holds calendars and appointments, built on the base IAccount sync contract.
 * Appointment edits go through add, update, delete and RSVP calls, each returning an UpdateRange,
 * and lookups resolve a UniqueModelID to an item or appointment. Per-calendar settings, birthday
 * syncing, meeting contact search and the expanded data range are also managed here.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Updates;

namespace XCalendarApp.Model.Data
{
    public interface ICalendarAccount : IAccount
    {
        bool SyncContactsBirthdays { get; set; }

        SyncResult LastSyncResult { get; }

        List<ICalendar> Calendars { get; }

        IAccountSupportsFeatures SupportedFeatures { get; }

        void Preload();

        void Remove();

        List<ICalendar> GetCalendars();

        /// <summary>
        /// The new item's ID comes back through the out parameter, alongside the UpdateRange of the
        /// change.
        /// </summary>
        UpdateRange AddAppointment(ICalendar calendar, IAppointmentFields appointmentFields, out UniqueModelID newModelId);

        UpdateRange UpdateAppointment(UniqueModelID uniqueModelID, IAppointmentFields appointmentFields);

        UpdateRange DeleteAppointment(UniqueModelID uniqueModelID);

        UpdateRange SetAppointmentStatus(UniqueModelID uniqueModelID, IAppointment currentAppointment,  RsvpType rsvpType);

        ICalendarItem GetCalendarItem(UniqueModelID uniqueModelID);

        IAppointment GetAppointmentByModelId(UniqueModelID modelId);

        void SetCalendarDisplay(Guid calendarID, bool newDisplay);

        void SetCalendarCategoryID(Guid calendarID, int categoryID);

        void SetSyncBirthdays(bool syncBirthdays);

        void SetCalendarHideOnWidget(Guid calendarID, bool hideOnWidget);

        Task<List<MeetingPerson>> SearchMeetingContacts(string searchText, int maxResults);

        void UpdateExpandedData(UtcDateTime oldRangeEnd, UtcDateTime newRangeEnd);

        void ResetHistory();

        void DeleteContactsForAccount();
    }
}
