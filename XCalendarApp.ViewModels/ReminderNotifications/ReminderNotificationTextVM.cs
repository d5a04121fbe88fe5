/*
 * Builds the two text lines of a reminder notification: the subject, and a date/time range worded
 * relative to the reminder time followed by the location. The constructor copies the item's
 * values, so the text is built from that snapshot. FormatDateTimeLine gets every day label from
 * GetFormattedDay, which gives Today, Tomorrow, a weekday name or a month-day string depending on
 * the label's distance from the reminder time.
 */
using PrideTia.Apps.ViewModels.Extensions;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Extensions;

namespace XCalendarApp.ViewModels.ReminderNotifications
{
    public class ReminderNotificationTextVM
    {
        private string subject;
        private string location;
        private bool isAllDay;
        private bool isBirthday;
        private AppDateTime startDateTime;
        private AppDateTime endDateTime;

        public ReminderNotificationTextVM(ICalendarItem calendarItem)
            : this(calendarItem.Subject, calendarItem.Location, calendarItem.IsAllDay, calendarItem.IsBirthday(), calendarItem.AppStartDateTime, calendarItem.AppEndDateTime)
        {
        }

        private ReminderNotificationTextVM(string subject, string location, bool isAllDay, bool isBirthday, AppDateTime startDateTime, AppDateTime endDateTime)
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
            var dateTimeText = FormatDateTimeLine(reminderDateTime.ToAppDateTime());
            // A birthday shows the localized "Birthday" text in place of the location, and a blank
            // or whitespace-only location adds nothing.
            var locationText = isBirthday ? Localizer.GetString("Birthday") : !string.IsNullOrWhiteSpace(location) ? location : null;
            var result = dateTimeText;
            if(!string.IsNullOrEmpty(locationText)) {
                result += " " + locationText;
            }
            return result;
        }

        private string FormatDateTimeLine(AppDateTime reminderDateTime)
        {
            if (isBirthday)
                return GetFormattedDay(startDateTime, reminderDateTime);

            var day = "";
            // The all-day end date is used as exclusive: start Mar 3 with end Mar 4 gives one
            // label, while end Mar 6 gives "Mar 3 label - Mar 5 label".
            if (isAllDay)
            {
                day += GetFormattedDay(startDateTime, reminderDateTime);
                if (startDateTime.Date.AddDays(1) != endDateTime.Date)
                    day += " - " + GetFormattedDay(endDateTime.Date.AddDays(-1), reminderDateTime);
            }
            else
            {
                // The start label is left out when the start falls on the reminder's day, so the
                // line is just "start time - end time".
                if (startDateTime.Date != reminderDateTime.Date)
                {
                    day += GetFormattedDay(startDateTime, reminderDateTime) + " ";
                }
                // Start of appointment today? Or on another day? Same day?
                day += startDateTime.ToTimeFormatH() + " - ";
                // A span past midnight, such as 23:00 to 01:00 next day with the reminder on the
                // start day, gives "23:00 - Tomorrow 01:00".
                if (startDateTime.Date != endDateTime.Date)
                {
                    day += GetFormattedDay(endDateTime, reminderDateTime) + " ";
                }
                day += endDateTime.ToTimeFormatH();
            }
            return day;
        }

        /// <summary>
        /// The first parameter is the date being labeled, including end dates. The checks run in
        /// order and the first match wins.
        /// </summary>
        private static string GetFormattedDay(AppDateTime startDateTime, AppDateTime reminderDateTime)
        {
            // The reminder is later than midnight after the labeled day, so the day is past and
            // gets the month-day pattern.
            if (reminderDateTime > startDateTime.Date.AddDays(1))
                return startDateTime.Date.ToString("m");
            if (reminderDateTime.Date == startDateTime.Date)
                return Localizer.GetString("Today");
            if (reminderDateTime.Date.AddDays(1) == startDateTime.Date)
                return Localizer.GetString("Tomorrow");
            // With a Monday reminder, a Saturday five days later gives its weekday name; a date
            // eight days later falls through to month-day.
            if (reminderDateTime.Date.AddDays(6) >= startDateTime.Date)
                return startDateTime.DayOfWeek.GetDayName();
            return startDateTime.Date.ToString("m");
        }
    }
}
