/*
 * Shows months as pages of week rows for a filter view, with each page built on demand from its
 * offset in months since the application's first month. Each page gets up to six weeks of seven
 * day cells, padded with nulls. The calendar items for each week are then loaded in the background
 * and placed by the week location calculator. The selected date is kept here so that later pages
 * pick it up, and it is also pushed to every page already in the pool.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using BraneLin.Apps.Common.Threading;
using CalDav.iCalendar;
using PrideTia.Apps.Model;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Views.ContentView;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.FilterView.Months;

public class FilterMonthsVM :ContentViewPagesBase<FilterMonthVM>
{

    private bool showWeekNumbers;
    private AppDate selectedDate;

    /// <summary>
    /// The initial date is stored so that pages created later can mark it. The week-number setting
    /// is read only once, so changing it later does not affect weeks that this instance builds.
    /// </summary>
    public FilterMonthsVM( AppDate initialDate) : base( initialDate )
    {
        selectedDate = initialDate;        
        showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;
    }

    /// <summary>
    /// Any access to this property throws.
    /// </summary>
    public override Main.ContentViewType CurrentView => throw new NotSupportedException();

    protected override int PositionCount => ApplicationDates.TotalMonthCount;

    public override AppDate GetDate( int position )
    {
        return ApplicationDates.FirstMonthOfApplication.AddMonths( position );
    }

    /// <summary>
    /// Only year and month count, and the day is ignored. For example, with a first month of March
    /// 2020 and a date in January 2021, years is 1 and months is -2, so the position is 12 - 2 =
    /// 10. Dates before the first month give a negative position.
    /// </summary>
    protected override int CalculatePagePosition( AppDate dt )
    {
        int years = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
        int months = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;

        int position = (years * 12) + months;

        return position;
    }

    protected override FilterMonthVM CreatePage( AppDate dt )
    {
        // The date is moved to the first of its month, so any date inside a month yields the same
        // page.
        dt = dt.GetFirstDayOfMonth();

        // MonthName is the full month name for the current year and a short month name with the
        // year for any other year.
        FilterMonthVM month = new FilterMonthVM()
        {
            FirstDayOfMonth = dt,
            MonthName = dt.Year == AppDate.Today.Year ? dt.ToString( "MMMM" ) : dt.ToString( "MMM yyyy" ),
            WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
            Weeks = null
        };

        month.Weeks = FillWeeks( month );

        month.SetSelectedDate( selectedDate );
        // The page is returned at once, and its weeks keep their initially empty item lists until
        // this background load assigns them.
        ThreadHelper.RunInBackground( ()=>
        {
            UpdateCalendarItems( month, UpdateRange.All );
        } , nameof(CreatePage));

        return month;
    }

    public FilterMonthWeekVM[] FillWeeks( FilterMonthVM month )
    {
        List<FilterMonthWeekVM> weeks = CreateWeeks( month );
        // LastDayOfMonthLastWeek is set seven days after the last week's start, so it is the day
        // after the last displayed day.
        month.FirstDayOfMonthFirstWeek = weeks[ 0 ].FirstDayOfWeek;
        month.LastDayOfMonthLastWeek = weeks[ weeks.Count - 1 ].FirstDayOfWeek.AddDays( 7 ); 
        // Every month gets exactly six rows, so short months end in null weeks that every consumer
        // has to skip.
        while( weeks.Count < 6 )
        {
            weeks.Add( null );
        }

        return weeks.ToArray();
    }

    private List<FilterMonthWeekVM> CreateWeeks( FilterMonthVM month )
    {
        AppDate firstDayOfMonth = month.FirstDayOfMonth;
        AppDate firstDayOfCalendarMonth = firstDayOfMonth;
            
        DayOfWeek firstDayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek;
        // This steps back from the first of the month to the configured first weekday, taking at
        // most six steps. The leading days belong to the previous month.
        while( firstDayOfCalendarMonth.DayOfWeek != firstDayOfWeek )
        {
            firstDayOfCalendarMonth = firstDayOfCalendarMonth.AddDays(-1);
        }

        List<FilterMonthWeekVM> weeks = new List<FilterMonthWeekVM>();
        AppDate nextMonth = firstDayOfMonth.AddMonths(1);
        // A week is added while its start is before the first of the next month. For example, a
        // 28-day month that starts on the first weekday gives four weeks, and a 31-day month that
        // starts on the last weekday gives six.
        for(AppDate dt = firstDayOfCalendarMonth; dt < nextMonth; dt = dt.AddDays(7))
        {
            FilterMonthWeekVM week = BuildWeek(dt, firstDayOfMonth);
                

            weeks.Add( week );
        }

        return weeks;
    }


    /// <summary>
    /// The pool is copied with ToList before the loop, and each pooled page updates the selected
    /// index of its own weeks.
    /// </summary>
    internal void SetSelectedDate(AppDate date)
    {
        selectedDate = date;
        foreach( var month in PagesPool.ToList() )
        {
            month.SetSelectedDate( date );
        }
    }

    #region building

    private FilterMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
    {
        FilterMonthWeekVM week = new FilterMonthWeekVM()
        {
            FirstDayOfWeek = firstDayOfWeekDate,
            WeekNumber = showWeekNumbers ? firstDayOfWeekDate.GetWeekNumber().ToString() : "",
            MonthNumber = firstDayOfMonthDate.Month
        };

        AppDate today = AppDate.Today;
        for(int i = 0; i < 7; i++)
        {
            AppDate iDate = firstDayOfWeekDate.AddDays(i);
            var dayVm = week.Days[ i ];
            dayVm.Day = iDate;
            // A day counts as in the month only when its month number matches, so leading and
            // trailing days from neighbouring months are marked as outside.
            dayVm.IsDayInMonth = week.MonthNumber == iDate.Month;
            dayVm.IsToday = iDate == today;
        }

        return week;
    }


    #endregion

    protected override bool IsUpdated( FilterMonthVM pageVM, UpdateRange updateRange )
    {
        // The page counts as affected when the update range overlaps its whole displayed span,
        // with the end extended by one day.
        return updateRange.IsUpdated( pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1) );
    }

    protected override void UpdateCalendarItems(FilterMonthVM month, UpdateRange updateRange)
    {
        var weeks = month.Weeks;

        // Null padding weeks are skipped, and a week whose span lies outside the update range
        // keeps its current items.
        for(int i=weeks.Length-1; i>=0; i--)
        {
            var week = weeks[i];

            if(week == null)
            {
                continue;
            }

            var weekStartDate = week.FirstDayOfWeek;
            var endDate = weekStartDate.AddDays(7);
            if( !updateRange.IsUpdated( weekStartDate, endDate.AddDays(1) ) )
            {
                continue;
            }

            var calendarItems = BuildCalendarItemsForWeek( weekStartDate, endDate );

            int[] rows;
            List<IWeekCalendarItemLocation> weekCalendarItems = new List<IWeekCalendarItemLocation>(calendarItems);
            // The calculator works on the same item objects through the location interface. It
            // fills their StartDay, NumberOfDays and Row before the list is handed to the week.
            new WeekCalendarItemLocationCalculator().Calculate( weekCalendarItems, weekStartDate, endDate, out rows);

            // Assigning a new list goes through SetProperty, so bound views get a change
            // notification.
            week.CalendarItems = calendarItems;
        }
    }

    private List<FilterMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
    {
        List<FilterMonthWeekCalendarItemVM> calendarItems = new List<FilterMonthWeekCalendarItemVM>();

        // Items from week start to week end are fetched through the mediator without view
        // settings.
        List<ICalendarItem> items = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate, (ViewSettings?)null, false ) );
        foreach( ICalendarItem item in items )
        {                
            FilterMonthWeekCalendarItemVM itemVm = new FilterMonthWeekCalendarItemVM()
            {
                UniqueModelID = item.UniqueModelID,
                AppStartDateTime = item.AppStartDateTime,
                AppEndDateTime = item.AppEndDateTime,
                Color = CategoryColors.GetColor( item.CategoryID ),
                RsvpStatus = item.RsvpStatus,
                CalendarItemType = item.CalendarItemType
            };

            // An item that ends on the calendar day after its start, and lasts under eight hours,
            // is cut at midnight so it spans only its start day. For example, 22:00 to 02:00
            // becomes 22:00 to 00:00 of the next day.
            if( itemVm.AppStartDateTime.Date.AddDays(1) == itemVm.AppEndDateTime.Date && itemVm.AppEndDateTime.Subtract(itemVm.AppStartDateTime).TotalHours < 8)
            {
                itemVm.AppEndDateTime = itemVm.AppEndDateTime.Date;
            }

            calendarItems.Add( itemVm );
        }

        return calendarItems;
    }
}

/// <summary>
/// Holds one month page: its week rows, the span those rows cover and its header text. Date reports
/// the first day of the month to the base class.
/// </summary>
public class FilterMonthVM : ContentViewPageBase
{

    public override AppDate Date => FirstDayOfMonth;

    public AppDate FirstDayOfMonth { get; set; }
    public AppDate FirstDayOfMonthFirstWeek { get; set; }
    public AppDate LastDayOfMonthLastWeek { get; set; }
    public WeekHeaderDescription WeekHeaderDescription { get; set; }
    public FilterMonthWeekVM[] Weeks { get; set; }
    public string MonthName { get; set; }
    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
    public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;
    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;



    /// <summary>
    /// Each non-null week gets the index of the date within its days, or -1. Days from neighbouring
    /// months can also match, so a shared date can show as selected on two adjacent pages.
    /// </summary>
    internal void SetSelectedDate(AppDate date)
    {
        foreach( FilterMonthWeekVM week in Weeks )
        {
            if( week == null ) { continue; }

            int selectedDayIndex = GetSelectedDayIndex( week, date );
            week.SelectedDayIndex = selectedDayIndex;
        }
    }


    /// <summary>
    /// This searches the seven days in order and returns -1 when the date is not in the week.
    /// </summary>
    private int GetSelectedDayIndex(FilterMonthWeekVM week, AppDate date)
    {
        for( int i = 0; i < week.Days.Length; i++ )
        {
            if( week.Days[ i ].Day == date )
            {
                return i;
            }
        }

        return -1;
    }
}

/// <summary>
/// Holds the display data for one item in a week row, while the location calculator fills StartDay,
/// NumberOfDays and Row.
/// </summary>
public class FilterMonthWeekCalendarItemVM : IWeekCalendarItemLocation
{

    public AppDateTime AppStartDateTime { get; set; }

    public AppDateTime AppEndDateTime { get; set; }
    public Color Color { get; set; }
    public RsvpType RsvpStatus { get; set; }
    public CalendarItemType CalendarItemType { get; set; }

    #region IWeekCalendarItemLocation

    public short StartDay { get; set; }
    public short NumberOfDays { get; set; }
    public short Row { get; set; }
    public UniqueModelID UniqueModelID { get; set; }

    #endregion
}

public class FilterMonthWeekDayVM
{
    public AppDate Day { get; set; }
    public int DayNumber => Day.Day;
    public bool IsDayInMonth { get; set; }
    public bool IsToday { get; set; }

    /// <summary>
    /// The text color checks today first, so today's signal color wins over the in-month and
    /// out-of-month colors.
    /// </summary>
    public Color DayHeaderTextColor => IsToday ? ThemeController.Instance.SignalColor : IsDayInMonth ? ThemeController.Instance.GetChromeTextColor() : ThemeController.Instance.GetDisabledChromeTextColor();

    public static Color DayBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public void OnDaySelectedCommand()
    {
        MainVM.Instance.RequestNavigateToDate(Day);
    }

    /// <summary>
    /// The dropped item's model id and the close callback go to the drag-and-drop picker, together
    /// with this cell's day as the target.
    /// </summary>
    public void OnDropCommand( string modelId, Action onCloseAction )
    {
        DragAndDropOptionPickerVM.HandleDropOnDay( modelId, onCloseAction, Day );
    }
    
}

public class FilterMonthWeekVM :BindableBase
{
    /// <summary>
    /// Seven day view models are created up front so that BuildWeek can fill them by index.
    /// </summary>
    public FilterMonthWeekVM()
    {
        Days = new FilterMonthWeekDayVM[7];
        for( int i = 0; i < 7; i++ )
        {
            Days[ i ] = new FilterMonthWeekDayVM();
        }
    }

    public AppDate FirstDayOfWeek { get; set; }
    public string WeekNumber { get; set; }
    public int MonthNumber { get; set; }
    public FilterMonthWeekDayVM[] Days { get; set; }

    /// <summary>
    /// A value of -1 means that no day in this week is selected.
    /// </summary>
    public int selectedDayIndex = -1;
    public int SelectedDayIndex
    {
        get => selectedDayIndex;
        set => SetProperty( ref selectedDayIndex, value );
    }

    public List<FilterMonthWeekCalendarItemVM> calendarItems = new List<FilterMonthWeekCalendarItemVM>();
    public List<FilterMonthWeekCalendarItemVM> CalendarItems
    {
        get => calendarItems;
        set => SetProperty( ref calendarItems, value );
    }

    public override string ToString()
    {
        return FirstDayOfWeek.ToString();
    }

    #region static form properties

    public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();
    public static Color ChromeGrayTextColor => ThemeController.Instance.GetDisabledChromeTextColor();
    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
    public static bool ShowDayLines => ThemeController.Instance.ShowDayLines;

    #endregion
}
