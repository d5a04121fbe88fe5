/*
 * Builds the pages of a pager of months, each page being a grid of weeks with the calendar items
 * of each week. A page position maps to a month counted from the application's first month.
 * CreatePage fills the weeks, marks the currently selected date, and loads the items on a
 * background run after the page is returned. The selected date is kept here so that newly created
 * pages pick it up, and SetSelectedDate also pushes it to the pages already in the pool. After an
 * update, only weeks whose span meets the update range get their items rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.ContentView;

namespace XCalendarApp.Native.ViewModels.FilterView
{
    public class FilterMonthsVM : ContentViewPagesBase<FilterMonthVM>
    {
        /// <summary>
        /// Read once in the constructor, so weeks built by this instance keep the setting as it was
        /// then.
        /// </summary>
        bool showWeekNumbers;
        AppDate selectedDate;

        public FilterMonthsVM(AppDate initialDate)
            :base(initialDate)
        {
            this.selectedDate = initialDate;
            showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;
        }

        protected override int PositionCount
        {
            get { return ApplicationDates.TotalMonthCount; }
        }

        public override AppDate GetDate(int position)
        {
            return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
        }

        /// <summary>
        /// Inverse of GetDate, and the day of the month is ignored. If the first month is March
        /// 2020, then January 2021 gives 1*12 + (1-3) = 10.
        /// </summary>
        public override int GetPagePosition(AppDate dt)
        {
            int yearDif = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
            int monthDif = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;
            return yearDif * 12 + monthDif;
        }

        /// <summary>
        /// Weeks must exist before SetSelectedDate, which walks them. The year is shown in the name
        /// only for months outside the current year.
        /// </summary>
        protected override FilterMonthVM CreatePage(AppDate dt)
        {
            dt = dt.GetFirstDayOfMonth();
            FilterMonthVM month = new FilterMonthVM
            {
                FirstDayOfMonth = dt, 
                MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
                WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
                Weeks = null
            };
            month.Weeks = FillWeeks(month);
            month.SetSelectedDate(selectedDate);
            ApplicationResponsiveness.RunInBackground(() => UpdateCalendarItems(month, UpdateRange.All), "CreatePage");
            return month;
        }

        /// <summary>
        /// LastDayOfMonthLastWeek is the day after the last week shown. Grids are padded with nulls
        /// up to six rows, so a five-week month gets one null row, and every reader of Weeks skips
        /// nulls.
        /// </summary>
        public FilterMonthWeekVM[] FillWeeks(FilterMonthVM month)
        {
            List<FilterMonthWeekVM> weeks = CreateWeeks(month);
            month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
            month.LastDayOfMonthLastWeek = weeks[weeks.Count - 1].FirstDayOfWeek.AddDays(7);

            while (weeks.Count < 6)
            {
                //Ensure there are always enough records to fill the pager
                weeks.Add(null);
            }

            return weeks.ToArray();
        }


        /// <summary>
        /// Steps back from the first of the month to the configured first day of the week, which
        /// takes at most six steps. It then adds weeks until a week would start in the next month.
        /// With Monday first and the month starting on a Wednesday, the grid begins two days
        /// earlier.
        /// </summary>
        private List<FilterMonthWeekVM> CreateWeeks(FilterMonthVM month)
        {
            var firstDayOfMonthDate = month.FirstDayOfMonth;
            //Walk back to the first day of the week
            AppDate firstDayOfWeekDate = firstDayOfMonthDate;
            DayOfWeek firstDayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek;
            while (firstDayOfWeekDate.DayOfWeek != firstDayOfWeek)
            {
                firstDayOfWeekDate = firstDayOfWeekDate.AddDays(-1);
            }
            var weeks = new List<FilterMonthWeekVM>();
            AppDate lastDayOfMonthDate = firstDayOfMonthDate.AddMonths(1);
            while (firstDayOfWeekDate < lastDayOfMonthDate)
            {
                var week = BuildWeek(firstDayOfWeekDate, firstDayOfMonthDate);
                weeks.Add(week);
                firstDayOfWeekDate = firstDayOfWeekDate.AddDays(7);
            }
            return weeks;
        }


        /// <summary>
        /// The ToList snapshot means the loop runs over a copy of the pool.
        /// </summary>
        internal void SetSelectedDate(AppDate date)
        {
            this.selectedDate = date;
            foreach (var month in PagesPool.ToList())
            {
                month.SetSelectedDate(date);
            }
        }

        /// <summary>
        /// Days is already filled with seven empty slots by the week's constructor. A day's month
        /// membership is judged by month number only, and the week number is an empty string when
        /// week numbers are off.
        /// </summary>
        private FilterMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
        {
            FilterMonthWeekVM week = new FilterMonthWeekVM
            {
                FirstDayOfWeek = firstDayOfWeekDate, 
                WeekNumber = showWeekNumbers ? firstDayOfWeekDate.GetWeekNumber().ToString() : "", 
                MonthNumber = firstDayOfMonthDate.Month
            };
            AppDate today = AppDate.Today;
            for(int i=0; i<7; i++)
            {
                AppDate day = firstDayOfWeekDate.AddDays(i);
                var weekDay = week.Days[i];
                weekDay.Day = day;
                weekDay.IsDayInMonth = week.MonthNumber == day.Month;
                weekDay.IsToday = day == today;
            }
            return week;
        }

        /// <summary>
        /// The checked span runs from the first shown day to one day past LastDayOfMonthLastWeek.
        /// </summary>
        protected override bool IsUpdated(FilterMonthVM pageVM, UpdateRange updateRange)
        {
            return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
        }

        /// <summary>
        /// Null padding rows are skipped. Each week is checked against its own 7-day span plus one
        /// day, and only matching weeks get a new item list. The calculator receives the same item
        /// objects as week locations, so whatever it sets is on the list assigned to the week.
        /// </summary>
        protected override void UpdateCalendarItems(FilterMonthVM month, UpdateRange updateRange)
        {
            FilterMonthWeekVM[] weeks = month.Weeks;
            for (int i = weeks.Length - 1; i >= 0; i--)
            {
                FilterMonthWeekVM week = weeks[i];
                if(week != null)
                {
                    AppDate startDate = week.FirstDayOfWeek;
                    AppDate endDate = startDate.AddDays(7);
                    if (updateRange.IsUpdated(startDate, endDate.AddDays(1)))
                    {
                        var calendarItemVMs = BuildCalendarItemsForWeek(startDate, endDate);
                        int[] heights;
                        List<IWeekCalendarItemLocation> weekCalendarItemLocations = new List<IWeekCalendarItemLocation>(calendarItemVMs);
                        new WeekCalendarItemLocationCalculator().Calculate(weekCalendarItemLocations, startDate, endDate, out heights);
                        week.CalendarItems = calendarItemVMs;
                    }
                }
            }
        }

        /// <summary>
        /// Asks the model for the items in the week's range and maps each one to a view item, with
        /// its colour taken from its category.
        /// </summary>
        private List<FilterMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
        {
            List<FilterMonthWeekCalendarItemVM> calendarItems = new List<FilterMonthWeekCalendarItemVM>();
            var modelItems = mModel.GetCalendarItems(weekStartDate, weekEndDate);
            foreach (var modelItem in modelItems)
            {
                FilterMonthWeekCalendarItemVM calendarItemVM = new FilterMonthWeekCalendarItemVM
                {
                    UniqueModelID = modelItem.UniqueModelID, 
                    AppStartDateTime = modelItem.AppStartDateTime, 
                    AppEndDateTime = modelItem.AppEndDateTime, 
                    Color = Colors.CategoryColors.GetColor(modelItem.CategoryID),
                    RsvpStatus = modelItem.RsvpStatus
                };
                AppDateTime startDate = calendarItemVM.AppStartDateTime.Date;
                // Example: 22:00 to 02:00 the next day lasts 4 hours, so its end becomes midnight.
                // 20:00 to 05:00 lasts 9 hours and keeps spanning both days.
                if (startDate.AddDays(1) == calendarItemVM.AppEndDateTime.Date &&
                    calendarItemVM.AppEndDateTime.Subtract(calendarItemVM.AppStartDateTime).TotalHours < 8)
                {
                    //Short events that run past midnight are cut off at midnight instead
                    //of spanning into the following day.
                    calendarItemVM.AppEndDateTime = calendarItemVM.AppEndDateTime.Date;
                }
                calendarItems.Add(calendarItemVM);
            }
            return calendarItems;
        }

    }
    /// <summary>
    /// One month page. Its Date is the first day of the month, not the first day shown in the grid.
    /// </summary>
    public class FilterMonthVM : ContentViewPageBase
    {
        public override AppDate Date
        {
            get { return FirstDayOfMonth; }
        }

        public AppDate FirstDayOfMonth { get; set; }

        /// <summary>
        /// May fall in the previous month when the month does not start on the first day of the
        /// week.
        /// </summary>
        public AppDate FirstDayOfMonthFirstWeek { get; set; }

        /// <summary>
        /// Exclusive end of the grid: the first day of the last week plus seven.
        /// </summary>
        public AppDate LastDayOfMonthLastWeek { get; set; }

        public WeekHeaderDescription WeekHeaderDescription { get; set; }
        public FilterMonthWeekVM[] Weeks { get; set; }

        public string MonthName { get; set; }
        public static XColor HeaderTextColor
        {
            get
            {
                return Themes.ThemeController.Instance.GetHeaderTextXColor();
            }
        }

        public static bool ShowWeekNumbers
        {
            get
            {
                return ApplicationSettings.Instance.ShowWeekNumbers;
            }
        }

        public static XColor ChromeTransparentBackgroundColor
        {
            get
            {
                return Themes.ThemeController.Instance.ChromeTransparentBackgroundColor;
            }
        }
        
        /// <summary>
        /// Every real week gets the index of the date within its seven days, or -1. Weeks do not
        /// overlap, so at most one week of a page marks the date.
        /// </summary>
        internal void SetSelectedDate(AppDate date)
        {
            foreach (var week in Weeks)
            {
                if (week != null)
                {
                    int selectedDayIndex = GetSelectedDayIndex(week, date);
                    week.SelectedDayIndex = selectedDayIndex;
                }
            }
        }

        /// <summary>
        /// Linear search over the seven days, comparing by AppDate equality.
        /// </summary>
        private int GetSelectedDayIndex(FilterMonthWeekVM week, AppDate date)
        {
            for (int i = 0; i < week.Days.Length; i++)
			{
			    if(week.Days[i].Day == date)
                {
                    return i;
                }
			}
            return -1;
        }
    }

    public class FilterMonthWeekCalendarItemVM : Common.IWeekCalendarItemLocation
    {
        public AppDateTime AppStartDateTime
        {
            get;
            set;
        }
        public AppDateTime AppEndDateTime
        {
            get;
            set;
        }
        public XColor Color
        {
            get;
            set;
        }
        public Model.Data.RsvpType RsvpStatus
        {
            get;
            set;
        }
        public short StartDay
        {
            get;
            set;
        }
        public short NumberOfDays
        {
            get;
            set;
        }
        public short Row
        {
            get;
            set;
        }
        public Model.Data.UniqueModelID UniqueModelID
        {
            get;
            set;
        }
    }

    /// <summary>
    /// One cell of a week row. Its text colour gives today priority over membership in the month,
    /// and days outside the month use the disabled colour.
    /// </summary>
    public class FilterMonthWeekDayVM
    {
        public AppDate Day { get; set; }
        public int DayNumber { get { return Day.Day; } }
        public bool IsDayInMonth { get; set; }
        public bool IsToday { get; set; }

        public XColor DayHeaderTextColor
        {
            get
            {
                if(IsToday)
                {
                    return Themes.ThemeController.Instance.SignalColor;
                }
                else if (IsDayInMonth)
                {
                    return Themes.ThemeController.Instance.GetChromeTextColor();
                }
                else
                {
                    return Themes.ThemeController.Instance.GetDisabledChromeTextColor();
                }
            }
        }

        public void OnDaySelectedCommand()
        {
            MainVM.Instance.RequestNavigateToDate(Day);
        }

        /// <summary>
        /// Hands the dropped item's id and this cell's date to the drag-and-drop picker.
        /// </summary>
        public void OnDropCommand(string modelId, Action onCloseAction)
        {
            Views.DragAndDropOptionPickerVM.HandleDropOnDay(modelId, onCloseAction, Day);
        }

        public static XColor DayBackgroundColor
        {
            get
            {
                return Themes.ThemeController.Instance.ChromeTransparentBackgroundColor;
            }
        }
    }

    /// <summary>
    /// The constructor creates the seven day slots that BuildWeek later fills in place.
    /// </summary>
    public class FilterMonthWeekVM : Common.BindableBase
    {
        public FilterMonthWeekVM()
        {
            Days = new FilterMonthWeekDayVM[7];
            for (int i = 0; i < 7; i++)
			{
			    Days[i] = new FilterMonthWeekDayVM();
			}
        }

        public AppDate FirstDayOfWeek { get; set; }

        public string WeekNumber { get; set; }

        public int MonthNumber { get; set; }
        public FilterMonthWeekDayVM[] Days { get; set; }

        /// <summary>
        /// -1 means the selected date is not in this week.
        /// </summary>
        public int selectedDayIndex = -1;
        public int SelectedDayIndex { get { return selectedDayIndex; } 
            set { SetProperty(ref selectedDayIndex, value); } }

        /// <summary>
        /// Empty until the background update assigns the week's items.
        /// </summary>
        public List<FilterMonthWeekCalendarItemVM> calendarItems = new List<FilterMonthWeekCalendarItemVM>();
        public List<FilterMonthWeekCalendarItemVM> CalendarItems
        {
            get
            {
                return calendarItems;
            }
            set
            {
                SetProperty(ref calendarItems, value);
            }
        }

        public override string ToString()
        {
            return FirstDayOfWeek.ToString();
        } 

        public static XColor ChromeTextColor
        {
            get
            {
                return Themes.ThemeController.Instance.GetChromeTextColor();
            }
        }

        public static XColor ChromeGrayTextColor
        {
            get 
            {
                return Themes.ThemeController.Instance.GetDisabledChromeTextColor();
            }
        }

        public static XColor ChromeTransparentBackgroundColor
        {
            get
            {
                return Themes.ThemeController.Instance.ChromeTransparentBackgroundColor;
            }
        }

        public static bool ShowDayLines
        {
            get { return Themes.ThemeController.Instance.ShowDayLines; }
        }
    }

}
