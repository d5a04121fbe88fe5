/*
 * Produces the text lines of a reminder notification for one calendar item. The public constructor
 * copies the subject, location, flags and start and end times from the item, so later edits to the
 * item are not reflected. GetDateTimeLocationLine joins a relative date and time range with the
 * location. Every day name in that line comes from GetFormattedDay, judged against the moment the
 * reminder fires.
 */
using System;
using System.Globalization;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Resources;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.ReminderNotifications
{
    public class ReminderNotificationTextVM
    {
        string subject;
        string location;
        bool isAllDay;
        bool isBirthday;
        AppDateTime startDateTime;
        AppDateTime endDateTime;
        
        public ReminderNotificationTextVM(ICalendarItem calendarItem)
            : this(calendarItem.Subject, calendarItem.Location, calendarItem.IsAllDay, calendarItem.IsBirthday(), calendarItem.AppStartDateTime, calendarItem.AppEndDateTime)
        {
        }

        ReminderNotificationTextVM(string subject, string location, bool isAllDay, bool isBirthday, AppDateTime startDateTime, AppDateTime endDateTime)
        {
            this.subject = subject;
            this.location = location;
            this.isAllDay = isAllDay;
            this.isBirthday = isBirthday;
            this.startDateTime = startDateTime;
            this.endDateTime = endDateTime;
        }

        public string GetSubjectLine()
        {
            return subject;
        }

        public string GetDateTimeLocationLine(UtcDateTime reminderDateTime)
        {
            // The UTC reminder time is converted to app time before any day comparisons are made.
            var dateTimeLine = FormatDateTimeLine(reminderDateTime.ToAppDateTime());

            string locationLine = null;
            // For birthdays the localized Birthday word replaces the location. Otherwise a blank
            // or whitespace-only location is left out entirely.
            if (isBirthday)
                locationLine = Localizer.GetString("Birthday");
            else
            {
                if (!string.IsNullOrWhiteSpace(location))
                    locationLine = location;
            }

            var totalLine = dateTimeLine;
            if (!string.IsNullOrEmpty(locationLine))
                totalLine += " " + locationLine;
            return totalLine;
        }

        string FormatDateTimeLine(AppDateTime reminderDateTime)
        {
            if (isBirthday)
            {
                return GetFormattedDay(startDateTime, reminderDateTime);
            }

            var str = "";
            if (isAllDay)
            {
                str += GetFormattedDay(startDateTime, reminderDateTime);
                // The end date is treated as exclusive. An all-day item from the 10th to the 13th
                // shows the 10th, then " - ", then the 12th. A one-day item ending on the 11th
                // shows only the start day.
                if (startDateTime.Date.AddDays(1) != endDateTime.Date)
                    str += " - " + GetFormattedDay(endDateTime.Date.AddDays(-1), reminderDateTime);
            }
            else
            {
                // For timed items the start day is named only when it differs from the reminder
                // day. The end day is named only when the item ends on a different date than it
                // starts.
                if (startDateTime.Date != reminderDateTime.Date)
                    str += GetFormattedDay(startDateTime, reminderDateTime) + " ";
                str += startDateTime.ToTimeFormatH() + " - ";
                if (startDateTime.Date != endDateTime.Date)
                    str += GetFormattedDay(endDateTime, reminderDateTime) + " ";
                str += endDateTime.ToTimeFormatH();
            }
            return str;
        }

        /// <summary>
        /// Checks run in order. A reminder later than the start of the following day gets the
        /// month-day pattern. The same date gives Today, and the day before gives Tomorrow. Up to
        /// six days before gives the weekday name, and anything earlier gives the month-day
        /// pattern. Example: a Monday reminder for a Thursday item gives Thursday's name, while one
        /// for nine days later gives month and day.
        /// </summary>
        private static string GetFormattedDay(AppDateTime startDateTime, AppDateTime reminderDateTime)
        {
            if (reminderDateTime > startDateTime.Date.AddDays(1))
                return startDateTime.Date.ToString("m", CultureInfo.CurrentCulture);
            if (reminderDateTime.Date == startDateTime.Date)
                return Localizer.GetString("Today");
            if (reminderDateTime.Date.AddDays(1) == startDateTime.Date)
                return Localizer.GetString("Tomorrow");
            if (reminderDateTime.Date.AddDays(6) >= startDateTime.Date)
                return startDateTime.DayOfWeek.GetDayName();
            return startDateTime.Date.ToString("m", CultureInfo.CurrentCulture);
        }
    }
}
