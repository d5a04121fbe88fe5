/*
 * Builds the agenda widget's lines and its refresh schedule. GetLines and GenerateUpdateMoments
 * both fetch items through GetWidgetUpcomingAppointments. That method queries the mediator for a
 * UTC range, optionally without birthdays, and sorts the results. GenerateLines splits multi-day
 * items into one line per day, groups the lines by date within the window, and labels only the
 * first line of each day. GetLines reloads application settings and the theme before querying, so
 * the birthday filter it reads is current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Themes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Mediator;

namespace XCalendarApp.ViewModels.Widgets;

public class AgendaWidgetVM
{
    /// <summary>
    /// Days covered by the agenda lines. It sets both the query range and the date cutoff in
    /// GenerateLines.
    /// </summary>
    public const int LinesNumberOfDaysAhead = 28;
    readonly ApplicationSettings _applicationSettings;
    readonly IMediator _mediator;


    public AgendaWidgetVM()
    {
        _applicationSettings = XDependencyService.Get<ApplicationSettings>();
        _mediator = XDependencyService.Get<IMediator>();
    }

    public List<UtcDateTime> GenerateUpdateMoments(int notificationMomentsNumberOfDaysAhead = 3)
    {
        var currentDate = UtcDateTime.Now;
        var startDate = currentDate;
        var endDate = currentDate.AddDays(notificationMomentsNumberOfDaysAhead);
        // Only items in the next notificationMomentsNumberOfDaysAhead days are fetched, since only
        // their end times can add refresh moments.
        var widgetAppointments = GetWidgetUpcomingAppointments(startDate, endDate);
        return GenerateNotificationMoments(widgetAppointments, notificationMomentsNumberOfDaysAhead);
    }

    //At least one every day, some for appointments ending during day (+5 seconds)
    static List<UtcDateTime> GenerateNotificationMoments(List<ICalendarItem> widgetAppointments, int numberOfDaysAhead)
    {
        // The five-second offset puts each refresh just after midnight or an item's end. For
        // example, with numberOfDaysAhead 3 the list starts with 00:00:05 of tomorrow, of the day
        // after, and of three days out, converted to UTC.
        const int delay = 5;
        var notificationMoments = new List<UtcDateTime>();
        for (int i = 1; i <= numberOfDaysAhead; i++)
        {
            notificationMoments.Add(AppDate.Today.AddDays(i).ToUtcDateTime().AddSeconds(delay));
        }

        // End moments are added only before the last daily moment. The list is not sorted: daily
        // moments come first, then end moments in item order.
        var lastMoment = notificationMoments.Last();
        foreach (var calendarItem in widgetAppointments)
        {
            // Only items whose end passes IsValidTime get an end moment.
            if (calendarItem.AppEndDateTime.IsValidTime())
            {
                var endTimeUtc = calendarItem.AppEndDateTime.ToUtcDateTime();
                if (endTimeUtc < lastMoment)
                {
                    var endMoment = endTimeUtc.AddSeconds(delay);
                    // Skips duplicates, for example two items ending at the same time, or an end
                    // that falls on a midnight already listed.
                    if (!notificationMoments.Contains(endMoment))
                    {
                        notificationMoments.Add(endMoment);
                    }
                }
            }
        }

        return notificationMoments;
    }

    public static string WidgetAppointmentsEmptyMessage => Localizer.GetString("WidgetAppointmentsEmptyMessage");

    public List<AgendaWidgetLineVM> GetLines()
    {
        return GetLines(UtcDateTime.Now);
    }

    public List<AgendaWidgetLineVM> GetLines(UtcDateTime dtUtc)
    {
        _applicationSettings.Load();
        ThemeController.Instance.Load();

        var startDate = dtUtc;
        var endDate = dtUtc.AddDays(LinesNumberOfDaysAhead);
        var dataCalendarItems = GetWidgetUpcomingAppointments(startDate, endDate);

        return GenerateLines(dtUtc.ToAppDateTime(), dataCalendarItems);
    }

    /// <summary>
    /// Each item is walked one calendar day at a time from start to end. Every day inside [today,
    /// today + LinesNumberOfDaysAhead) gets a line in that day's group. Groups are then joined in
    /// date order.
    /// </summary>
    List<AgendaWidgetLineVM> GenerateLines(AppDateTime datetime, List<ICalendarItem> dataCalendarItems)
    {
        var currentAppDate = datetime.ToAppDate();
        var endDate = currentAppDate.AddDays(LinesNumberOfDaysAhead);

        var lineGroups = new Dictionary<AppDate, List<AgendaWidgetLineVM>>();

        foreach (var calendarItem in dataCalendarItems)
        {
            var startDateTime = calendarItem.AppStartDateTime;

            do
            {
                // nextDate is the next midnight, clipped to the item's end. It marks where this
                // item's part on the current day stops.
                var nextDate = startDateTime.Date.AddDays(1);
                if (nextDate > calendarItem.AppEndDateTime)
                {
                    nextDate = calendarItem.AppEndDateTime;
                }

                var startAppDate = startDateTime.Date.ToAppDate();
                // Days before today or at or after the cutoff get no line, but the loop still goes
                // on to later days.
                if (startAppDate >= currentAppDate && startAppDate < endDate)
                {
                    List<AgendaWidgetLineVM> group;
                    if (lineGroups.ContainsKey(startAppDate))
                    {
                        group = lineGroups[startAppDate];
                    }
                    else
                    {
                        group = [];
                        lineGroups.Add(startAppDate, group);
                    }

                    var color = CategoryColors.GetColor(calendarItem.CategoryID);

                    // Only the first line of a day carries the day label, so each date appears
                    // once. Because the input is sorted, that first line is the day's all-day or
                    // earliest item.
                    bool isFirstForGroup = group.Count == 0;
                    var (startDay, isToday) = GetStartDay(currentAppDate, startDateTime);
                    if (!isFirstForGroup)
                    {
                        startDay = "";
                    }

                    string time = "";
                    // A time is shown unless this day's part spans a whole day. Example: an item
                    // from 22:00 to 02:00 the next day gives a 22:00 line on day one. On day two
                    // it gives a line at 00:00, since neither part is a full day.
                    if ((nextDate - startDateTime).TotalSeconds != AppTime.SecondsInDay)
                    {
                        time = startDateTime.ToTimeFormatH();
                    }

                    group.Add(new AgendaWidgetLineVM(calendarItem.UniqueModelID, startDay, time, calendarItem.Subject, isFirstForGroup,
                        color, isToday, calendarItem.RsvpStatus));
                }

                // Moves to the following midnight. The loop stops once that reaches the end, so an
                // item ending exactly at midnight gets no line for that day. A zero-length item
                // still gets one line because this is a do-while.
                startDateTime = startDateTime.AddDays(1).Date;
            } while (startDateTime < calendarItem.AppEndDateTime);
        }

        // Dictionary order is not relied on, so keys are sorted explicitly. Within a day, lines
        // keep the query's order.
        List<AgendaWidgetLineVM> result = lineGroups.OrderBy(t => t.Key).SelectMany(t => t.Value).ToList();
        return result;
    }

    (string startDay, bool isToday) GetStartDay(AppDate currentAppDate, AppDateTime startDateTime)
    {
        string startDay = "";
        bool isToday = false;

        // Any start on or before today is labelled Today.
        if (startDateTime.Date <= currentAppDate)
        {
            isToday = true;
        }

        if (isToday)
        {
            startDay = Localizer.GetString("Today");
        }
        else if (startDateTime.Date > currentAppDate)
        {
            // Starts less than seven days ahead show the abbreviated weekday. Later ones show day
            // and month, e.g. "d MMM" gives "12 MAR" in an English culture.
            if (startDateTime.Date >= currentAppDate.AddDays(7))
            {
                startDay = startDateTime.ToString("d MMM").ToUpper();
            }
            else
            {
                startDay = System.Globalization.CultureInfo.CurrentCulture
                    .DateTimeFormat.GetAbbreviatedDayName(startDateTime.DayOfWeek).ToUpper();
            }
        }

        return (startDay, isToday);
    }

    List<ICalendarItem> GetWidgetUpcomingAppointments(UtcDateTime dayStartDate, UtcDateTime dayEndDate)
    {
        var viewSettings = ViewSettings.Empty();
        if (_applicationSettings.HideBirthdaysOnWidget)
        {
            // Birthdays are hidden by excluding their category from the query.
            viewSettings.ExcludedCategories.Add(Category.BirthdayCategoryID);
        }
        // Sorted by start day, then all-day items first, then non-birthdays before birthdays
        // (false sorts first), then start time.
        List<ICalendarItem> dataCalendarItems = _mediator
            .Send<CalendarItemsQuery, List<ICalendarItem>>(new CalendarItemsQuery(dayStartDate, dayEndDate, viewSettings, true))
            .OrderBy(ua => ua.AppStartDateTime.Date)
            .ThenByDescending(ua => ua.IsAllDay)
            .ThenBy(ua => ua.IsBirthday())
            .ThenBy(ua => ua.AppStartDateTime)
            .ToList();
        return dataCalendarItems;
    }
}
