/*
 * Drives the date picker's month pager. Positions count months from the application's first month.
 * Each page is built on demand with weeks starting on the configured first day of the week, padded
 * to six rows. The chosen date is stored here. A day calls SetSelectedDate, which marks the date
 * in every pooled month and raises SelectedDateChanged. Each week's calendar items come from a
 * date-range query and pass through WeekCalendarItemLocationCalculator before being assigned. This
 * happens when a page is created and when a model update overlaps a week.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;


namespace XCalendarApp.ViewModels.Views.DatePicker;


public class DatePickerMonthsVM : ContentViewPagesBase<DatePickerMonthVM>
{
    #region Events

    public event Action<AppDate>? SelectedDateChanged;

    #endregion  


    private AppDate minimumDate;

    private AppDate selectedDate;


    /// <summary>
    /// This pager is not a main content view, so reading CurrentView throws NotSupportedException.
    /// </summary>
    public override Main.ContentViewType CurrentView => throw new NotSupportedException();


       
    public DatePickerMonthsVM(AppDate initialDate, AppDate minimumDate )
        : base(initialDate)
    {
        // Starting from the initial date lets the first pages built mark it as selected.
        this.selectedDate = initialDate;

        this.minimumDate = minimumDate;
    }



    #region ContentViewPageBase Members


    protected override int PositionCount => ApplicationDates.TotalMonthCount;



    public override AppDate GetDate(int position) => ApplicationDates.FirstMonthOfApplication.AddMonths(position);
        
    

    /// <summary>
    /// The day of month is ignored. With a first month of March 2020, January 2022 gives 2 * 12 +
    /// (1 - 3) = 22.
    /// </summary>
    protected override int CalculatePagePosition(AppDate dt)
    {
        int yearOffset = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;

        int monthOffset = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;

        return yearOffset * 12 + monthOffset;        
    }



    protected override DatePickerMonthVM CreatePage(AppDate dt)
    {
        // Normalized to the first of the month so the page Date matches what GetDate returns for
        // the position.
        dt = dt.GetFirstDayOfMonth();

        var month = new DatePickerMonthVM
        {
            FirstDayOfMonth = dt,

            MonthName = dt.ToString("MMMM"),

            YearName = dt.ToString("yyyy"),

            WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,

            Weeks = null!
        };
                    
        // Weeks is filled after construction because FillWeeks writes the displayed range back
        // into the month.
        month.Weeks = FillWeeks(month);

        // set selected date
        month.SetSelectedDate(selectedDate);

        // The page is not pooled yet, so the base refresh cannot reach it. Its items are loaded
        // here instead.
        ThreadHelper.RunInBackground(() => UpdateCalendarItems(month, UpdateRange.All), nameof(CreatePage));

        return month;
    }



    public DatePickerMonthWeekVM?[] FillWeeks(DatePickerMonthVM month)
    {
        List<DatePickerMonthWeekVM> weeks = CreateWeeks(month);

        month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;

        // Exclusive end of the shown span: if the last row starts on the 28th, the end is the 28th
        // plus 7 days, the following 4th.
        month.LastDayOfMonthLastWeek = weeks[weeks.Count - 1].FirstDayOfWeek.AddDays(7);

        // fill in remaining weeks
        while (weeks.Count < 6)
            weeks.Add(null!);

        return weeks.ToArray();
    }

    

    private List<DatePickerMonthWeekVM> CreateWeeks(DatePickerMonthVM month)
    {
        AppDate firstDayOfMonthDate = month.FirstDayOfMonth;
        
        AppDate firstDayOfWeekDate = firstDayOfMonthDate;

        // move to first day of week
        while (firstDayOfWeekDate.DayOfWeek != ApplicationSettings.Instance.FirstDayOfWeek)        
            firstDayOfWeekDate = firstDayOfWeekDate.AddDays(-1);

        List<DatePickerMonthWeekVM> weeks = new List<DatePickerMonthWeekVM>();

        var lastWeekDate = firstDayOfMonthDate.AddMonths(1);

        // loop weeks
        for (; firstDayOfWeekDate < lastWeekDate; firstDayOfWeekDate = firstDayOfWeekDate.AddDays(7))
        {
            var week = BuildWeek(firstDayOfWeekDate, firstDayOfMonthDate);

            weeks.Add(week);               
        }

        return weeks;
    }



    /// <summary>
    /// The stored date also applies to pages created later, not just the pooled ones updated here.
    /// </summary>
    internal void SetSelectedDate(AppDate date)
    {
        this.selectedDate = date;

        foreach (DatePickerMonthVM item in PagesPool.ToList())
            item.SetSelectedDate(date);

        SelectedDateChanged?.Invoke(date);
    }

    

    private DatePickerMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
    {    
        bool showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;

        var week = new DatePickerMonthWeekVM(this)
        {
            FirstDayOfWeek = firstDayOfWeekDate,

            WeekNumber = showWeekNumbers ? firstDayOfWeekDate.GetWeekNumber().ToString() : "",

            MonthNumber = firstDayOfMonthDate.Month
        };


        // Today is read once so all seven cells compare against the same date.
        AppDate today = AppDate.Today;
     
        for (int dayNumber = 0; dayNumber < 7; dayNumber++)
        {
            AppDate day = firstDayOfWeekDate.AddDays(dayNumber);

            var weekDay = week.Days[dayNumber];

            weekDay.Day = day;

            weekDay.IsLessThanMinimumDate = day < minimumDate;

            weekDay.IsToday = day == today;            
        }

        return week;
    }

    

    #endregion  


    #region ContentViewPagesBase<AppDate> Members


    /// <summary>
    /// Uses the whole shown span, from the first shown day to one day past its exclusive end.
    /// </summary>
    protected override bool IsUpdated(DatePickerMonthVM pageVM, UpdateRange updateRange) => updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));



    protected override void UpdateCalendarItems(DatePickerMonthVM month, UpdateRange updateRange)
    {
        // Null padding rows are skipped.
        for (int weekNumber = month.Weeks.Length - 1; weekNumber >= 0; weekNumber--)
        {
            DatePickerMonthWeekVM? week = month.Weeks[weekNumber];

            if (week == null)
                continue;

            AppDate weekStartDate = week.FirstDayOfWeek;

            AppDate weekEndDate = weekStartDate.AddDays(7);

            // Only weeks overlapping the update range are queried again.
            if (!updateRange.IsUpdated(weekStartDate, weekEndDate.AddDays(1)))
                continue;

            List<DatePickerMonthWeekCalendarItemVM> calendarItems = BuildCalendarItemsForWeek(weekStartDate, weekEndDate);

            WeekCalendarItemLocationCalculator calculator = new WeekCalendarItemLocationCalculator();

            // Same item objects, typed as IWeekCalendarItemLocation for the calculator. Its int
            // array output is discarded.
            var calendarItemLocations = new List<IWeekCalendarItemLocation>(calendarItems);

            calculator.Calculate(calendarItemLocations, weekStartDate, weekEndDate, out int[] _);

            // Assigning a new list raises the change notification for this row.
            week.CalendarItems = calendarItems;                
        }
    }

        

    private List<DatePickerMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
    {                
        List<DatePickerMonthWeekCalendarItemVM> items = new List<DatePickerMonthWeekCalendarItemVM>();

        var query = new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate, null, false);

        foreach (ICalendarItem item in Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(query))
        {
            var calendarItemVM = new DatePickerMonthWeekCalendarItemVM
            {
                UniqueModelID = item.UniqueModelID,

                AppStartDateTime = item.AppStartDateTime,

                AppEndDateTime = item.AppEndDateTime,

                Color = Colors.CategoryColors.GetColor(item.CategoryID),

                RsvpStatus = item.RsvpStatus,

                CalendarItemType = item.CalendarItemType
            };

            // this is the 12 am to 12 am case where we want to only show the start day and not the end day.
            if (calendarItemVM.AppStartDateTime.Date.AddDays(1) == calendarItemVM.AppEndDateTime.Date
                && calendarItemVM.AppEndDateTime.Subtract(calendarItemVM.AppStartDateTime).TotalHours < 8.0)
            {
                calendarItemVM.AppEndDateTime = calendarItemVM.AppEndDateTime.Date;
            }

            items.Add(calendarItemVM);                    
        }

        return items;
    }


    #endregion  
}
