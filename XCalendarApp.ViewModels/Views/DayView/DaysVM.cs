/*
 * Supplies day pages for paging through the application's date range, where a page index is the
 * number of days after the first application day. Each page is created with its header texts and
 * then filled in the background. The fill queries the items for the day, clips them to the day,
 * splits them into all-day and timed lists, and lays out the timed ones before assigning them to
 * the page.
 */
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views.ContentView;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.ViewModels.Views.DayView;

public class DaysVM : ContentViewPagesBase<DayVM>
{
    public override ContentViewType CurrentView
    {
        get { return ContentViewType.Day; }
    }

    public DaysVM(AppDate initialDate)
        : base(initialDate)
    {
    }

    /// <summary>
    /// One page exists for each day in the application's range.
    /// </summary>
    protected override int PositionCount
    {
        get
        {
            return ApplicationDates.TotalDayCount;
        }
    }

    public override AppDate GetDate(int position)
    {
        return ApplicationDates.FirstDayOfApplication.AddDays(position);
    }

    /// <summary>
    /// The inverse of GetDate: the first application day maps to 0 and the day after it maps to 1.
    /// </summary>
    protected override int CalculatePagePosition(AppDate dt)
    {
        var position = (int)((dt - ApplicationDates.FirstDayOfApplication).TotalDays);
        return position;
    }

    /// <summary>
    /// The year appears in the month title only for dates outside the current year, and the week
    /// label is empty when week numbers are turned off.
    /// </summary>
    protected override DayVM CreatePage(AppDate dt)
    {
        var today = AppDate.Today;
        var dayVM = new DayVM()
        {
            DayDate = dt,
            IsToday = dt == today,
            TimeTickerVM = dt == today ? TimeTickerVM.Instance : null,
            DayName = dt.GetCustomizedDayNameWithNumber(),
            MonthName = dt.Year == today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
            WeekNumber = ApplicationSettings.Instance.ShowWeekNumbers ? VMBase.Localizer.GetString("WeekNumberTitle") + " " + dt.GetWeekNumber().ToString() : string.Empty,
        };

        // The page is returned at once; its item lists arrive later when the background update
        // assigns them.
        ThreadHelper.RunInBackground(() => UpdateCalendarItems(dayVM, UpdateRange.All), "CreatePage");

        return dayVM;
    }

    protected override bool IsUpdated(DayVM pageVM, UpdateRange updateRange)
    {
        // A page needs a refresh when the changed range touches its day, from its start up to the
        // next midnight.
        return updateRange.IsUpdated(pageVM.DayDate, pageVM.DayDate.AddDays(1));
    }

    protected override void UpdateCalendarItems(DayVM day, UpdateRange updateRange)
    {
        var dayDate = day.DayDate;
        var nextDayDate = dayDate.AddDays(1);

        var calendarItems = BuildCalendarItemsForDay(dayDate, nextDayDate);

        day.WholeDayCalendarItems = calendarItems.Where(a => a.IsAllDay).ToList();

        var hourCalendarItems = calendarItems.Where(a => !a.IsAllDay).ToList();

        // The copied list holds the same view model instances, so the calculator's positions land
        // on the items the page shows; it is skipped when there are no timed items.
        List<IDayCalendarItemLocation> calItems = new List<IDayCalendarItemLocation>(hourCalendarItems);
        if (calItems.Count > 0)
            new DayCalendarItemLocationCalculator().Calculate(calItems);


        // The list is assigned only after layout, so bindings never see items without positions.
        day.HourCalendarItems = hourCalendarItems;
    }

    private List<DayViewCalendarItemVM> BuildCalendarItemsForDay(AppDate dayStartDate, AppDate dayEndDate)
    {
        var collectionPathPropsVMs = new List<DayViewCalendarItemVM>();

        // First fetch all the ICalendarItems
        var calendarItems = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(dayStartDate, dayEndDate)).
            OrderBy(a => a.AppStartDateTime).
            ThenByDescending(a => a.AppEndDateTime).
            ToList();

        // Now convert the results to the kind of ViewModel we need
        var rowIndexWholeDay = 0;
        foreach (var calItem in calendarItems)
        {
            string timeText = null;
            // A start time is shown only for timed items that begin on this day, not for items
            // carried over from the day before.
            if (!calItem.IsAllDay && calItem.AppStartDateTime >= dayStartDate)
            {
                timeText = calItem.AppStartDateTime.ToTimeFormatH();
            }

            // Items that cross midnight are clipped. For example, an item running from 22:00 the
            // day before to 02:00 starts at this day's midnight here.
            var collectionPathVm =
                new DayViewCalendarItemVM()
                {
                    AppStartDateTime = calItem.AppStartDateTime < dayStartDate ? dayStartDate.ToAppDateTime() : calItem.AppStartDateTime,
                    AppEndDateTime = calItem.AppEndDateTime > dayEndDate ? dayEndDate.ToAppDateTime() : calItem.AppEndDateTime,
                    Text = string.IsNullOrEmpty(timeText) ? calItem.Subject : timeText + " " + calItem.Subject,
                    IsAllDay = calItem.IsAllDay,
                    UniqueModelID = calItem.UniqueModelID,
                    CalendarItemType = calItem.CalendarItemType,
                    RowIndexWholeDayGrid = rowIndexWholeDay,
                    Color = Colors.CategoryColors.GetColor(calItem.CategoryID),
                    RsvpStatus = calItem.RsvpStatus
                };
            // The location, when present, goes on a second line under the time and subject.
            if (!string.IsNullOrEmpty(calItem.Location))
            {
                collectionPathVm.Text = collectionPathVm.Text + Environment.NewLine + calItem.Location;
            }

            // Only all-day items advance the row counter, so they get rows 0, 1, 2 and so on in
            // start order.
            if (calItem.IsAllDay)
                rowIndexWholeDay++;

            collectionPathPropsVMs.Add(collectionPathVm);
        }

        return collectionPathPropsVMs;
    }
}
