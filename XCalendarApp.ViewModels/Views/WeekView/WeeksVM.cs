/*
 * Pages the week view, where each page is a WeekVM for one week, indexed by whole weeks since
 * ApplicationDates.FirstDayOfApplication. CreatePage builds the week's title, week number and
 * seven WeekDayVM columns, returns the page at once and loads its items on a background thread
 * through UpdateCalendarItems. IsUpdated tells whether an update range touches a page's week.
 * Items come from CalendarItemsByDateRangeQuery: one query per week supplies all-day items and one
 * query per day supplies timed items. Each item is clipped to its range, passed to a location
 * calculator, then assigned to the page.
 */
using System;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Main;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;
using static PrideTia.Apps.ViewModels.VMBase;
using BraneLin.Apps.Common.Platform;
using XCalendarApp.Model.Updates;
using System.Collections.Generic;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Model.Data;
using System.Linq;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.Common;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.ViewModels.Views.WeekView;

public class WeeksVM : ContentViewPagesBase<WeekVM>
{
    public override ContentViewType CurrentView => ContentViewType.Week;

    public WeeksVM(AppDate initialDate) : base(initialDate)
    {
    }

    protected override int PositionCount => ApplicationDates.TotalWeekCount;

    public override AppDate GetDate(int position)
    {
        // The result is not snapped to a week start; CreatePage snaps whatever date it receives
        // with GetFirstDayOfWeek.
        return ApplicationDates.FirstDayOfApplication.AddDays(position * 7);
    }

    protected override int CalculatePagePosition(AppDate dt)
    {
        AppDate dtFirstDay = dt.GetFirstDayOfWeek();
        // The cast applies to TotalDays, then integer division drops partial weeks. A week start
        // 17 days after the first day gives 17 / 7 = 2. A start up to 6 days before it still gives
        // 0, because C# division truncates toward zero.
        return (int)(dtFirstDay - ApplicationDates.FirstDayOfApplication).TotalDays / 7;
    }

    protected override WeekVM CreatePage(AppDate dt)
    {
        AppDate today = AppDate.Today;
        AppDate weekStartDate = dt.GetFirstDayOfWeek();
        AppDate weekEndDate = dt.GetLastDayOfWeek();
        // Tested against the half-open range from the week start up to seven days later, not
        // against weekEndDate.
        bool containsToday = today >= weekStartDate && today < weekStartDate.AddDays(7);

        // Builds seven consecutive days from dtStart with columns 0 to 6. Only the day equal to
        // today gets IsToday and the shared TimeTickerVM.
        List<WeekDayVM> CreateWeekDays(AppDate dtStart)
        {
            List<WeekDayVM> days = new List<WeekDayVM>();

            for (int i = 0; i < 7; i++)
            {
                AppDate day = dtStart.AddDays(i);
                days.Add(new WeekDayVM
                {
                    Date = day,
                    IsToday = day == today,
                    TimeTickerVM = (day == today ? TimeTickerVM.Instance : null),
                    Weekday = day.DayOfWeek,
                    Name = day.GetCustomizedShortDayNameWithNumber(),
                    Column = i
                });
            }

            return days;
        }

        WeekVM week = new WeekVM
        {
            FirstDayOfWeek = weekStartDate,
            TimeTickerVM = containsToday ? TimeTickerVM.Instance : null,
            WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? PrideTia.Apps.ViewModels.VMBase.Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber().ToString() : string.Empty,
        };

        string strTitle = "";
        // A week that crosses a month shows both abbreviated months, such as "Dec / Jan", with the
        // end's year added when it differs from the current year. A week inside one month shows
        // the full month name in the current year, or the abbreviated month with its year
        // otherwise.
        if (weekStartDate.Month != weekEndDate.Month)
        {
            strTitle = weekStartDate.ToString("MMM") + " / " + weekEndDate.ToString("MMM");
            if (weekEndDate.Year != AppDate.Today.Year)
            {
                strTitle += " " + weekEndDate.ToString("yyyy");
            }
        }
        else
        {
            strTitle = weekStartDate.Year == AppDate.Today.Year
                ? weekStartDate.ToString("MMMM")
                : weekStartDate.ToString("MMM yyyy");
        }

        week.WeekName = strTitle;
        week.Days = CreateWeekDays(weekStartDate);

        // The page is returned before its items exist, so the day lists start empty and are filled
        // later from the background thread.
        ThreadHelper.RunInBackground(() => UpdateCalendarItems(week, UpdateRange.All), "CreatePage");

        return week;
    }

    protected override bool IsUpdated(WeekVM pageVM, UpdateRange updateRange)
    {
        // Uses the same end-exclusive seven-day range as the item queries, so the week ends before
        // the next week's start.
        return updateRange.IsUpdated(pageVM.FirstDayOfWeek, pageVM.FirstDayOfWeek.AddDays(7));
    }

    protected override void UpdateCalendarItems(WeekVM week, UpdateRange updateRange)
    {
        AppDate startDtWeek = week.Date;
        // The week range ends one day past its last day; each day range below likewise ends at the
        // next midnight.
        AppDate endDtWeek = startDtWeek.AddDays(7);

        // -------------------------- Whole day calendar items ------------------------

        var wholeDayCalendarItems = this.BuildWholeDayCalendarItemsForWeek(startDtWeek, endDtWeek);
        var wholeDayCalendarItemLocations = new List<IWeekCalendarItemLocation>(wholeDayCalendarItems);

        if (wholeDayCalendarItemLocations.Count > 0)
        {
            // The copied list holds the same item objects, so whatever the calculator sets on them
            // is visible through wholeDayCalendarItems. The calculator is skipped when the week
            // has no all-day items.
            new WeekCalendarItemLocationCalculator().Calculate(wholeDayCalendarItemLocations, startDtWeek, endDtWeek, out int[] wholeDayRowItemCounts);
        }
        week.WholeDayCalendarItems = wholeDayCalendarItems;

        // -------------------------- Calendar items ------------------------
        foreach (WeekDayVM dayVM in week.Days)
        {
            AppDate dayStartDate = dayVM.Date;
            AppDate dayEndDate = dayStartDate.AddDays(1);

            var calendarItems = this.BuildCalendarItemsForDay(dayStartDate, dayEndDate);
            
            // As with the whole-day items, the location list shares its objects with
            // calendarItems, and the calculator only runs when the day has items.
            var locations = new List<IDayCalendarItemLocation>(calendarItems);
            if (locations.Count > 0)
            {
                new DayCalendarItemLocationCalculator().Calculate(locations);
            }

            // Assigned through WeekDayVM's SetProperty-backed setter, replacing the previous list
            // instead of changing it in place.
            dayVM.HourCalendarItems = calendarItems;
        }
    }

    private List<WeekViewWholeDayCalendarItemVM> BuildWholeDayCalendarItemsForWeek(
        AppDate weekStartDate,
        AppDate weekEndDate)
    {
        List<WeekViewWholeDayCalendarItemVM> calendarItemsVM = new List<WeekViewWholeDayCalendarItemVM>();

        // Queries the whole week and keeps only all-day items; timed items are fetched again per
        // day by BuildCalendarItemsForDay.
        var calendarItems = PrideTia.Apps.ViewModels.VMBase.Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate));

        var allDayItems = calendarItems.Where(a => a.IsAllDay == true).ToList();

        foreach (ICalendarItem wholeDayCalendarItem in allDayItems)
        {
            WeekViewWholeDayCalendarItemVM calendarItemVM = new WeekViewWholeDayCalendarItemVM
            {
                AppStartDateTime = wholeDayCalendarItem.AppStartDateTime < weekStartDate ? weekStartDate.ToAppDateTime() : wholeDayCalendarItem.AppStartDateTime,
                AppEndDateTime = wholeDayCalendarItem.AppEndDateTime > weekEndDate ? weekEndDate.ToAppDateTime() : wholeDayCalendarItem.AppEndDateTime,
                Text = wholeDayCalendarItem.Subject,
                IsAllDay = wholeDayCalendarItem.IsAllDay,
                UniqueModelID = wholeDayCalendarItem.UniqueModelID,
                CalendarItemType = wholeDayCalendarItem.CalendarItemType,
                Color = CategoryColors.GetColor(wholeDayCalendarItem.CategoryID),
                RsvpStatus = wholeDayCalendarItem.RsvpStatus
            };
            calendarItemsVM.Add(calendarItemVM);
        }

        return calendarItemsVM;
    }

    private List<DayViewCalendarItemVM> BuildCalendarItemsForDay(
        AppDate dayStartDate,
        AppDate dayEndDate)
    {
        List<DayViewCalendarItemVM> calendarItemsVM = new List<DayViewCalendarItemVM>();

        // Keeps timed items only, ordered by start time. For equal starts the later end comes
        // first, so longer items come before shorter ones.
        var calendarItems = PrideTia.Apps.ViewModels.VMBase.Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(dayStartDate, dayEndDate)).Where(a => a.IsAllDay == false).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();

        // On small form factors the start hour is put in front of the subject, as formatted by
        // ToTimeFormatH.
        bool isIcsfxPhone = DeviceInfo.FormFactor == FormFactorType.Small;

        foreach (ICalendarItem hourCalendarItem in calendarItems)
        {
            string strHour = null;
            // An item carried over from the previous day starts before dayStartDate, so it keeps
            // its bare subject.
            if (!hourCalendarItem.IsAllDay && hourCalendarItem.AppStartDateTime >= dayStartDate && isIcsfxPhone)
            {
                strHour = hourCalendarItem.AppStartDateTime.ToTimeFormatH();
            }



            DayViewCalendarItemVM calendarItemVM = new DayViewCalendarItemVM
            {
                AppStartDateTime = hourCalendarItem.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : hourCalendarItem.AppStartDateTime,
                AppEndDateTime = hourCalendarItem.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : hourCalendarItem.AppEndDateTime,
                Text = string.IsNullOrEmpty(strHour) ? hourCalendarItem.Subject : strHour + " " + hourCalendarItem.Subject,
                IsAllDay = hourCalendarItem.IsAllDay,
                UniqueModelID = hourCalendarItem.UniqueModelID,
                CalendarItemType = hourCalendarItem.CalendarItemType,
                Color = CategoryColors.GetColor(hourCalendarItem.CategoryID),
                RsvpStatus = hourCalendarItem.RsvpStatus
            };
            calendarItemsVM.Add(calendarItemVM);
        }

        return calendarItemsVM;
    }
}
