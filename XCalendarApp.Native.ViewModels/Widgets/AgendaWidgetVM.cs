/*
 * Builds the agenda widget's rows and the moments at which the widget should refresh. Both paths
 * query the model through GetWidgetUpcomingAppointments. GetLines reloads settings and theme,
 * covers LinesNumberOfDaysAhead days, and GenerateLines splits each item into one row per calendar
 * day, grouped and ordered by date. GenerateUpdateMoments returns the next few day boundaries plus
 * the ends of items that finish before the last of them.
 */
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common.Events;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Utils;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.ApplicationControl;
using System.Collections.Generic;
using System;
using System.Globalization;
using XCalendarApp.Common.Localization;
using System.Linq;

namespace XCalendarApp.Native.ViewModels.Widgets
{
    public class AgendaWidgetVM
    {
        private IModel mModel;
        public const int LinesNumberOfDaysAhead = 28;

        public AgendaWidgetVM()
        {
            mModel = CalendarApplication.Instance.GetModel();
        }

        /// <summary>
        /// The query runs from now to notificationMomentsNumberOfDaysAhead days ahead, so only
        /// items within that span can add extra refresh moments.
        /// </summary>
        public List<UtcDateTime> GenerateUpdateMoments(int notificationMomentsNumberOfDaysAhead = 3)
        {

            UtcDateTime dtLocalNow = UtcDateTime.Now;
            UtcDateTime dayStartDate = dtLocalNow, dayEndDate = dtLocalNow.AddDays(notificationMomentsNumberOfDaysAhead);
            List<ICalendarItem> widgetAppointments = GetWidgetUpcomingAppointments(dayStartDate, dayEndDate);
            return GenerateNotificationMoments(widgetAppointments, notificationMomentsNumberOfDaysAhead);
        }

        /// <summary>
        /// With numberOfDaysAhead 3 the list starts with the starts of the next three days in UTC
        /// plus 5 seconds; an item ending before the third adds its end plus 5 seconds unless that
        /// moment is already listed. The result is unsorted, and Last throws on an empty list, so
        /// numberOfDaysAhead must be at least 1.
        /// </summary>
        private static List<UtcDateTime> GenerateNotificationMoments(List<ICalendarItem> widgetAppointments, int numberOfDaysAhead)
        {
            int bufferSeconds = 5;
            List<UtcDateTime> dates = new List<UtcDateTime>();
            for (int i = 1; i <= numberOfDaysAhead; i++)
            {
                dates.Add(AppDate.Today.AddDays(i).ToUtcDateTime().AddSeconds(bufferSeconds));
            }

            UtcDateTime lastDate = dates.Last();
            foreach (ICalendarItem appointment in widgetAppointments)
            {
                if (appointment.AppEndDateTime.IsValidTime() == false)
                    continue;

                UtcDateTime appointmentEnd = appointment.AppEndDateTime.ToUtcDateTime();
                // The last day boundary is already the latest moment in the list, so ends at or
                // after it add nothing.
                if (appointmentEnd >= lastDate)
                    continue;

                UtcDateTime bufferedTime = appointmentEnd.AddSeconds(bufferSeconds);
                if (dates.Contains(bufferedTime) == false)
                {
                    dates.Add(bufferedTime);
                }
            }
            return dates;
        }

        public static string WidgetAppointmentsEmptyMessage
        {
            get
            {
                return Localizer.GetString("WidgetAppointmentsEmptyMessage");
            }
        }

        public List<AgendaWidgetLineVM> GetLines()
        {
            return GetLines(UtcDateTime.Now);
        }

        public List<AgendaWidgetLineVM> GetLines(UtcDateTime dtUtc)
        {
            // Reloaded before each build so the query filter and theme reflect their current
            // stored values.
            ApplicationSettings.Instance.Load();
            ThemeController.Instance.Load();

            UtcDateTime dayStartDate = dtUtc, dayEndDate = dtUtc.AddDays(LinesNumberOfDaysAhead);
            List<ICalendarItem> widgetAppointments = GetWidgetUpcomingAppointments(dayStartDate, dayEndDate);
            return GenerateLines(dtUtc.ToAppDateTime(), widgetAppointments);
        }

        /// <summary>
        /// Trace for an item from 22:00 to 10:00 two days later: the first pass gives a row timed
        /// 22:00, the second an untimed row for the whole middle day, the third a row timed at
        /// midnight for the 10-hour remainder; startDateTime then passes the end and the loop
        /// stops.
        /// </summary>
        private List<AgendaWidgetLineVM> GenerateLines(AppDateTime datetime, List<ICalendarItem> dataCalendarItems)
        {
            AppDate startDate = datetime.ToAppDate();
            AppDate endDate = startDate.AddDays(LinesNumberOfDaysAhead);
            Dictionary<AppDate, List<AgendaWidgetLineVM>> sortedByDateLines = new Dictionary<AppDate, List<AgendaWidgetLineVM>>();

            // widgetAppointments (dataCalendarItems) is supposed to be sorted by start DateTime
            foreach (var calendarItem in dataCalendarItems)
            {
                // for multiday appointments we need to generate more lines
                AppDateTime startDateTime = calendarItem.AppStartDateTime;
                // The do-while runs at least once, so an item whose end is not after its start
                // still gets a row for its start date.
                do
                {
                    AppDateTime nextDayDateTime = startDateTime.Date.AddDays(1);
                    if (nextDayDateTime > calendarItem.AppEndDateTime)
                        nextDayDateTime = calendarItem.AppEndDateTime;

                    List<AgendaWidgetLineVM> line;
                    AppDate startComponentDate = startDateTime.Date.ToAppDate();
                    // Segments outside the window are dropped, so an item that began before the
                    // start date shows only its days from that date on.
                    if (startComponentDate >= startDate && startComponentDate < endDate)
                    {
                        if (sortedByDateLines.ContainsKey(startComponentDate))
                        {
                            line = sortedByDateLines[startComponentDate];
                        }
                        else
                        {
                            line = new List<AgendaWidgetLineVM>();
                            sortedByDateLines.Add(startComponentDate, line);
                        }

                        var color = CategoryColors.GetColor(calendarItem.CategoryID);
                        bool isNewDay = line.Count == 0;
                        var (startSection, isToday) = GetStartDay(startDate, startDateTime);

                        if (isNewDay == false)
                            startSection = "";

                        string timeSection = "";
                        // A segment of exactly 86400 seconds counts as a whole day and shows no
                        // time; shorter segments show their start time.
                        if ((nextDayDateTime - startDateTime).TotalSeconds != 60 * 60 * 24)
                        {
                            timeSection = startDateTime.ToTimeFormatH();
                        }
                        line.Add(new AgendaWidgetLineVM(calendarItem.UniqueModelID, startSection, timeSection, calendarItem.Subject, isNewDay, color, isToday, calendarItem.RsvpStatus));
                    }
                    startDateTime = startDateTime.AddDays(1).Date;
                } while (startDateTime < calendarItem.AppEndDateTime);
            }
            // Dates are reordered by key here, so input order only decides row order within a date
            // and which row carries the day label.
            return sortedByDateLines.OrderBy(t => t.Key).SelectMany(t => t.Value).ToList();
        }

        /// <summary>
        /// Dates on or before currentAppDate give the localized Today text; one to six days later
        /// give the uppercased abbreviated weekday of the current culture; seven or more days later
        /// give the uppercased day number and abbreviated month.
        /// </summary>
        private (string section, bool isToday) GetStartDay(AppDate currentAppDate, AppDateTime startDateTime)
        {
            string day = "";
            bool isToday = false;
            if (startDateTime.Date <= currentAppDate)
            {
                isToday = true;
            }

            if (isToday)
            {
                day = Localizer.GetString("Today");
            }
            else if (startDateTime.Date > currentAppDate)
            {
                if(startDateTime.Date >= currentAppDate.AddDays(7))
                {
                    day = startDateTime.ToString("d MMM").ToUpper();
                }
                else
                {
                    day = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(startDateTime.DayOfWeek).ToUpper();
                }
            }
            return (day, isToday);
        }

        /// <summary>
        /// When HideBirthdaysOnWidget is set, category -2 is excluded. Items are sorted by start
        /// date; IsAllDay descending puts all-day items first, IsBirthday ascending puts false
        /// before true, then start time breaks ties.
        /// </summary>
        private List<ICalendarItem> GetWidgetUpcomingAppointments(UtcDateTime dayStartDate, UtcDateTime dayEndDate)
        {
            ViewSettings viewSettings = new ViewSettings();
            if (ApplicationSettings.Instance.HideBirthdaysOnWidget)
            {
                viewSettings.ExcludedCategories.Add(-2);
            }

            return mModel.GetCalendarItems(dayStartDate, dayEndDate, viewSettings, true).OrderBy(ua => ua.AppStartDateTime.Date)
                .ThenByDescending(ua => ua.IsAllDay) // first all day events (IsAllDay == true), then appointments.
                .ThenBy(ua => ua.IsBirthday())
                .ThenBy(ua => ua.AppStartDateTime).ToList();
        }
    }
}
