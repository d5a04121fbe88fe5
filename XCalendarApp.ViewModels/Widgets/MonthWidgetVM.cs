/*
 * Supplies month grids for the widget using the paging of MonthsVM. GetMonth maps a date to a page
 * position and fetches that page. CreatePage builds a MonthVM for the date's month, fills its
 * weeks, then loads items for the whole month. Items come from a date-range query that leaves out
 * birthdays when the widget setting says so.
 */
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.ViewModels.Widgets;

public class MonthWidgetVM: MonthsVM
{
    public MonthWidgetVM(AppDate initialDate, bool? showTimes = null): base(initialDate)
    {
        // A null showTimes keeps the inherited ShowTimesInMonthWeekViews value.
        if (showTimes != null)
        {
            ShowTimesInMonthWeekViews = showTimes.Value;
        }
    }

    public MonthVM GetMonth(AppDate dt)
    {
        return GetPage(GetPagePosition(dt));
    }
    
    protected override MonthVM CreatePage(AppDate dt)
    {
        dt = dt.GetFirstDayOfMonth();
        // The month name drops the year for the current year. Other years use the abbreviated
        // month with the year.
        var monthVM = new MonthVM()
        {
            FirstDayOfMonth = dt,
            MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
            WeekHeaderDescription = WeekHeaderDescription.WeekHeaderShortDescription,
            Weeks = null
        };
        
        // Weeks are null in the initializer and filled here from the built month. After that,
        // items are loaded for the full range.
        monthVM.Weeks = FillWeeks(monthVM);
        UpdateCalendarItems(monthVM, Model.Updates.UpdateRange.All);
            
        return monthVM;
    }
    
    protected override List<ICalendarItem> GetCalendarItems(AppDate weekStartDate, AppDate weekEndDate)
    {
        var viewSettings = ViewSettings.Empty();
        if (ApplicationSettings.Instance.HideBirthdaysOnWidget)
        {
            viewSettings.ExcludedCategories.Add(Category.BirthdayCategoryID);
        }
        
        var result = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate, viewSettings, true));
        return result;
    }

    /// <summary>
    /// Gives only one moment per day, at the next midnights plus five seconds. No moments are added
    /// for item end times, unlike the agenda widget.
    /// </summary>
    public List<UtcDateTime> GenerateUpdateMoments(int notificationMomentsNumberOfDaysAhead = 3)
    {
        const int DELAY = 5;
        var notificationMoments = new List<UtcDateTime>();
        for (int i = 1; i <= notificationMomentsNumberOfDaysAhead; i++)
        {
            notificationMoments.Add(AppDate.Today.AddDays(i).ToUtcDateTime().AddSeconds(DELAY));
        }

        return notificationMoments;
    }

}
