/*
 * Represents a contact's birthday as an all-day calendar item. The item type, all-day flag,
 * category, location and RSVP status are fixed by their getters. The subject, time-zoned start and
 * end, reminder, contact and new age are set by whoever builds the item. The app-time start and
 * end are converted from the time-zoned values on every read, so they follow any later change to
 * those values.
 */
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Model.Data
{
    public class Birthday : ICalendarItem
    {
        public CalendarItemType CalendarItemType
        {
            get { return CalendarItemType.Birthday; }
        }

        public UniqueModelID UniqueModelID { get; set; }

        public string Subject { get; set; }
        public TZDateTime StartDateTime { get; set; }

        public TZDateTime EndDateTime { get; set; }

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
            get { return true; }
        }

        // Age in the new year
        public int? NewAge { get; set; }

        public IContact Contact { get; set; }

        public int CategoryID
        {
            // Every birthday reports -2 here rather than the category of a calendar.
            get { return -2; }
        }

        public int? ReminderMinutesBeforeStart { get; set; }

        public string Location
        {
            // Always empty, so any location search or display finds nothing for birthdays.
            get { return ""; }
        }

        public RsvpType RsvpStatus
        {
            get { return RsvpType.None; }
        }
    }
}
