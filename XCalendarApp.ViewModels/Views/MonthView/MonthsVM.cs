/*
 * Pages the month view across every month from the application's first month, mapping page
 * positions to months and back. CreatePage builds a month's week grid at once and then loads its
 * items on a background thread. For each week inside an update range, items are queried and turned
 * into bars, with short overnight ends trimmed and optional start-time prefixes.
 * WeekCalendarItemLocationCalculator then lays the bars out and yields per-day counts.
 * GetCalendarItems is the single place items are fetched and can be overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Threading;
using static PrideTia.Apps.ViewModels.VMBase;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthsVM : ContentViewPagesBase<MonthVM>
{
    protected bool ShowTimesInMonthWeekViews;

    public override ContentViewType CurrentView => ContentViewType.Month;

    public MonthsVM(AppDate initialDate)
        : base(initialDate)
    {
        // Start times are prefixed to item text only on the large form factor, where the week rows are wide
        // enough.
        ShowTimesInMonthWeekViews = DeviceInfo.FormFactor == FormFactorType.Large;
    }

    protected override int PositionCount => ApplicationDates.TotalMonthCount;

    public override AppDate GetDate(int position)
    {
        // Inverse of CalculatePagePosition: position 0 is the application's first month.
        return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
    }

    protected override int CalculatePagePosition(AppDate dt)
    {
        // The day of month is ignored. With a first month of March in year Y, January of Y+2 gives
        // 2*12 + (1-3) = 22.
        int yearsOffset = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
        int monthsOffset = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;

        return yearsOffset * 12 + monthsOffset;
    }

    protected override MonthVM CreatePage(AppDate dt)
    {
        // Any date in the month maps to the same page, keyed by its first day.
        dt = dt.GetFirstDayOfMonth();
        // The month name includes the year only for years other than the current one; small form
        // factors get the short weekday header.
        var monthVM = new MonthVM
        {
            FirstDayOfMonth = dt,
            MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
            WeekHeaderDescription = DeviceInfo.FormFactor == FormFactorType.Small ? WeekHeaderDescription.WeekHeaderShortDescription : WeekHeaderDescription.WeekHeaderLongDescription,
            Weeks = null
        };

        // Weeks are set before the background load starts, since UpdateCalendarItems reads
        // month.Weeks.
        monthVM.Weeks = FillWeeks(monthVM);

        // The page is returned right away with empty week item lists, which fill in once the
        // background load finishes.
        ThreadHelper.RunInBackground(() => UpdateCalendarItems(monthVM, UpdateRange.All), "CreatePage");

        return monthVM;
    }

    public MonthWeekVM[] FillWeeks(MonthVM month)
    {
        var weeks = CreateWeeks(month);
        // The day after the grid's last day is the start of the week following the final row.
        month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
        month.LastDayOfMonthLastWeek = weeks[weeks.Count - 1].FirstDayOfWeek.AddDays(7);

        // Padded to six rows with nulls so every page has the same length; UpdateCalendarItems
        // skips the null rows. A month needing only four rows gets two nulls.
        while (weeks.Count < 6)
        {
            weeks.Add(null);
        }

        return weeks.ToArray();
    }

    private List<MonthWeekVM> CreateWeeks(MonthVM month)
    {
        AppDate firstDayOfMonth = month.FirstDayOfMonth;
        AppDate dt = firstDayOfMonth;

        DayOfWeek dayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek;
        // Steps back from the 1st to the configured first weekday; for example, a month starting
        // on a Wednesday with Monday as the first weekday begins two days earlier, in the previous
        // month.
        while (dt.DayOfWeek != dayOfWeek)
        {
            dt = dt.AddDays(-1);
        }

        var calendarWeeks = new List<MonthWeekVM>();
        AppDate monthEndDate = firstDayOfMonth.AddMonths(1);
        // A row is added while its start is before the next month's 1st, so the last row may run
        // into the next month.
        while (dt < monthEndDate)
        {
            var week = BuildWeek(dt, firstDayOfMonth);
            calendarWeeks.Add(week);
            dt = dt.AddDays(7);
        }

        return calendarWeeks;
    }

    private MonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
    {
        var week = new MonthWeekVM
        {
            FirstDayOfWeek = firstDayOfWeekDate,
            WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
            MonthNumber = firstDayOfMonthDate.Month
        };
        AppDate today = AppDate.Today;
        for (int i = 0; i < 7; i++)
        {
            AppDate day = firstDayOfWeekDate.AddDays(i);
            MonthWeekDayVM dayVM = week.Days[i];
            dayVM.Day = day;
            dayVM.IsDayInMonth = week.MonthNumber == day.Month;
            dayVM.IsToday = day == today;
        }

        return week;
    }

    protected override bool IsUpdated(MonthVM pageVM, UpdateRange updateRange)
    {
        // The span tested is the whole grid plus one day at the end.
        return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
    }

    protected override void UpdateCalendarItems(MonthVM month, UpdateRange updateRange)
    {
        MonthWeekVM[] weeks = month.Weeks;
        for (int weekNumber = weeks.Length - 1; weekNumber >= 0; weekNumber--)
        {
            MonthWeekVM weekVM = weeks[weekNumber];
            if (weekVM == null)
            {
                continue;
            }

            AppDate dtWeekStart = weekVM.FirstDayOfWeek;
            AppDate dtWeekEnd = dtWeekStart.AddDays(7);

            // Each real week is checked over its seven days plus the following day; weeks outside
            // the update range keep their current items.
            if (!updateRange.IsUpdated(dtWeekStart, dtWeekEnd.AddDays(1)))
            {
                continue;
            }

            var calendarItems = BuildCalendarItemsForWeek(dtWeekStart, dtWeekEnd);

            var locations = new List<IWeekCalendarItemLocation>(calendarItems);
            // The calculator works on the same item objects as calendarItems, typed as
            // IWeekCalendarItemLocation, and also outputs per-day totals.
            new WeekCalendarItemLocationCalculator().Calculate(locations, dtWeekStart, dtWeekEnd, out int[] totalAppointments);

            // Both properties are replaced with new values, each raising its own change
            // notification.
            weekVM.CalendarItems.TotalAppointments = totalAppointments;
            weekVM.CalendarItems.Items = calendarItems;
        }
    }

    private List<MonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
    {
        var calendarItems = new List<MonthWeekCalendarItemVM>();
        foreach (ICalendarItem modelVM in GetCalendarItems(weekStartDate, weekEndDate))
        {
            var calendarItem = new MonthWeekCalendarItemVM
            {
                CalendarItemType = modelVM.CalendarItemType,
                Text = modelVM.Subject,
                UniqueModelID = modelVM.UniqueModelID,
                AppStartDateTime = modelVM.AppStartDateTime,
                AppEndDateTime = modelVM.AppEndDateTime,
                IsAllDay = modelVM.IsAllDay,
                Color = CategoryColors.GetColor(modelVM.CategoryID),
                RsvpStatus = modelVM.RsvpStatus
            };

            // An item ending on the next calendar day and lasting under eight hours has its end
            // moved to midnight at the start of that day, so it occupies only its start day: 22:00
            // to 02:00 becomes 22:00 to 00:00, while 20:00 to 05:00 (nine hours) still spans two
            // days.
            if (calendarItem.AppStartDateTime.Date.AddDays(1) == calendarItem.AppEndDateTime.Date)
            {
                if (calendarItem.AppEndDateTime.Subtract(calendarItem.AppStartDateTime).TotalHours < 8) // ok to end on the next day at Midnight
                {
                    calendarItem.AppEndDateTime = calendarItem.AppEndDateTime.Date;
                }
            }

            if (!modelVM.IsAllDay)
            {
                // The start time is prefixed only to timed items that start within this week, not
                // to those carried over from an earlier week, and only on the large form factor.
                if (modelVM.AppStartDateTime.Date >= weekStartDate && ShowTimesInMonthWeekViews)
                {
                    calendarItem.Text = modelVM.AppStartDateTime.ToTimeFormatH() + " " + calendarItem.Text;
                }
            }

            calendarItems.Add(calendarItem);
        }
        return calendarItems;
    }

    protected virtual List<ICalendarItem> GetCalendarItems(AppDate weekStartDate, AppDate weekEndDate)
    {
        // Virtual, so a subclass can supply items without sending the mediator query.
        return Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate));
    }
}
