/*
 * Pages the calendar one year per position. For each year it builds a twelve-month grid of week
 * rows and lays calendar items onto it as day-spanning bars. CreatePage fills the month grids at
 * once and then loads the year's items on a background thread. UpdateCalendarItems queries those
 * items, merges them into one non-overlapping run and cuts the run into per-week bar segments
 * stored on each month. IsUpdated tells whether a changed range touches a page's year.
 */
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Updates;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views.ContentView;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.ViewModels.Views.YearView
{
    public class YearsVM : ContentViewPagesBase<YearVM>
    {
        public override ContentViewType CurrentView => ContentViewType.Year;

        public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;

        public YearsVM(AppDate initialDate) : base(initialDate)
        {
        }

        /// <summary>
        /// Position 0 is FirstYearOfApplication, and GetDate and CalculatePagePosition convert in
        /// both directions. With first year Y, position 5 is 1 January of Y+5.
        /// </summary>
        protected override int PositionCount => ApplicationDates.TotalYearCount;

        public override AppDate GetDate(int position)
        {
            return new AppDate(ApplicationDates.FirstYearOfApplication + position, 1, 1);
        }

        /// <summary>
        /// Calculates the page position corresponding to the given date.
        /// </summary>
        protected override int CalculatePagePosition(AppDate dt)
        {
            return dt.Year - ApplicationDates.FirstYearOfApplication;
        }

        protected override YearVM CreatePage(AppDate dt)
        {
            using (new DebugTimer("YearsVM.CreatePage: " + dt.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)))
            {
                // EndDayOfYear is 1 January of the next year and is used as an exclusive end
                // throughout.
                var pageVM = new YearVM
                {
                    FirstDayOfYear = dt,
                    EndDayOfYear = dt.AddYears(1),
                    Title = dt.ToString("yyyy"),
                    Months = null
                };

                pageVM.Months = FillMonths(pageVM);
                // Items load after the page is returned, so Months must already be filled; until
                // then the page shows the grids without bars.
                ThreadHelper.RunInBackground(() => UpdateCalendarItems(pageVM, UpdateRange.All), nameof(CreatePage));

                return pageVM;
            }
        }

        /// <summary>
        /// Builds twelve months and pads each one to six week rows with EmptyWeek, so every month
        /// grid has the same height. CurrentMonth marks the month that contains today.
        /// </summary>
        private YearViewMonthVM[] FillMonths(YearVM pageVM)
        {
            List<YearViewMonthVM> months = new List<YearViewMonthVM>();

            var currentDate = AppDate.Today;

            for (int month = 0; month < 12; month++)
            {
                AppDate firstDayOfMonth = new AppDate(pageVM.FirstDayOfYear.Year, month + 1, 1);

                YearViewMonthVM monthVM = new YearViewMonthVM
                {
                    Title = firstDayOfMonth.ToString("MMMM"),
                    FirstDayOfMonth = firstDayOfMonth,
                    WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
                    CurrentMonth = (currentDate.Year == firstDayOfMonth.Year && currentDate.Month == firstDayOfMonth.Month)
                };

                var weeks = CreateWeeks(firstDayOfMonth);

                while (weeks.Count() < 6)
                {
                    weeks.Add(YearViewWeekVM.EmptyWeek);
                }

                monthVM.Weeks = weeks.ToArray();

                months.Add(monthVM);
            }

            return months.ToArray();
        }

        /// <summary>
        /// MonthNumber records the month the grid belongs to, while Day holds seven consecutive
        /// dates that may fall into neighbouring months.
        /// </summary>
        private YearViewWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
        {
            var week = new YearViewWeekVM
            {
                FirstDayOfWeek = firstDayOfWeekDate,
                WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
                MonthNumber = firstDayOfMonthDate.Month
            };

            week.Day[0] = firstDayOfWeekDate.AddDays(0);
            week.Day[1] = firstDayOfWeekDate.AddDays(1);
            week.Day[2] = firstDayOfWeekDate.AddDays(2);
            week.Day[3] = firstDayOfWeekDate.AddDays(3);
            week.Day[4] = firstDayOfWeekDate.AddDays(4);
            week.Day[5] = firstDayOfWeekDate.AddDays(5);
            week.Day[6] = firstDayOfWeekDate.AddDays(6);

            return week;
        }

        /// <summary>
        /// Steps back from the 1st to the configured first day of the week, then adds whole weeks
        /// until a week would start in the next month. With Monday first, a month beginning on a
        /// Wednesday gets a first row starting two days earlier, and a 31-day month beginning on a
        /// Sunday needs six rows.
        /// </summary>
        private List<YearViewWeekVM> CreateWeeks(AppDate firstDayOfMonth)
        {
            AppDate firstWeekStart = firstDayOfMonth.AddDays(0);

            AppDate firstDayOfweek = firstWeekStart;

            DayOfWeek firstDayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek;

            while (firstDayOfweek.DayOfWeek != firstDayOfWeek)
            {
                firstDayOfweek = firstDayOfweek.AddDays(-1);
            }

            var weeks = new List<YearViewWeekVM>();

            AppDate firstDayOfNextMonthTemp = firstWeekStart.AddMonths(1);

            while (firstDayOfweek < firstDayOfNextMonthTemp)
            {
                YearViewWeekVM week = BuildWeek(firstDayOfweek, firstWeekStart);

                weeks.Add(week);
                firstDayOfweek = firstDayOfweek.AddDays(7);
            }

            return weeks;
        }
        
        protected override bool IsUpdated(YearVM pageVM, UpdateRange updateRange)
        {
            return updateRange.IsUpdated(pageVM.FirstDayOfYear, pageVM.EndDayOfYear);
        }

        /// <summary>
        /// Items are sorted by start, with the longer one first when starts are equal, and merged
        /// into a single lane. Each item is clipped so that it begins no earlier than the end of
        /// what was already placed.
        /// </summary>
        protected override void UpdateCalendarItems(YearVM pageVM, UpdateRange updateRange)
        {
            var items = Mediator.Send<CalendarItemsByDateRangeQuery, List<XCalendarApp.Model.Data.ICalendarItem>>(
                    new CalendarItemsByDateRangeQuery(pageVM.FirstDayOfYear, pageVM.EndDayOfYear))
                .OrderBy(ci => ci.AppStartDateTime)
                .ThenByDescending(ci => ci.AppEndDateTime)
                .ToList();

            var resultItems       = new List<YearViewCalendarItemVM>[12];
            
            for (var i = 0; i < 12; i++)
            {
                resultItems[i] = new List<YearViewCalendarItemVM>();
            }
            
            var latestEndDateTime = pageVM.FirstDayOfYear;

            foreach (var item in items)
            {
                var startDateTime = item.AppStartDateTime;
                var endDateTime = item.AppEndDateTime;

                if (startDateTime < pageVM.FirstDayOfYear)
                {
                    startDateTime = pageVM.FirstDayOfYear.ToAppDateTime();
                }

                if (endDateTime > pageVM.EndDayOfYear)
                {
                    endDateTime = pageVM.EndDayOfYear.ToAppDateTime();
                }

                // An item that ends on the day after its start, less than eight hours later,
                // counts only for its start day. For 22:00 to 02:00 the end moves to midnight,
                // giving start day D and exclusive end D+1, which is one day.
                if (startDateTime.Date.AddDays(1) == endDateTime.Date)
                {
                    if (endDateTime.Subtract(startDateTime).TotalHours < 8)
                    {
                        endDateTime = endDateTime.Date;
                    }
                }

                var start = startDateTime.Date.ToAppDate();
                // The end is exclusive and rounded up to a whole day. 09:00 on the 3rd to 10:00 on
                // the 5th gives days 3 to 6 exclusive, which is three days.
                var end   = endDateTime > endDateTime.Date ? endDateTime.Date.AddDays(1).ToAppDate() : endDateTime.ToAppDate();

                // latestEndDateTime only grows. An item lying wholly inside earlier ones gets
                // start >= end and is skipped, and a partly covered item keeps only its uncovered
                // tail.
                if (start < latestEndDateTime)
                {
                    start = latestEndDateTime;
                }

                if (start >= end)
                {
                    continue;
                }

                var currentMonth = start.Month;
                // Walks each month from the start's month through the month of the last covered
                // day, which is end minus one, because end itself may be the 1st of the next month
                // or of the next year.
                while (currentMonth <= end.AddDays(-1).Month)
                {
                    var currentMonthVM = pageVM.Months[currentMonth - 1];
                    var currentMonthItems = resultItems[currentMonth - 1];
                
                    for (var week = 0;week < currentMonthVM.Weeks.Count();week++)
                    {
                        var currentWeek = currentMonthVM.Weeks[week];

                        var weekStart = currentWeek.FirstDayOfWeek;
                        var weekEnd = currentWeek.FirstDayOfWeek.AddDays(7);
                        
                        // Each week is clipped to its month, so the days a row shows from
                        // neighbouring months get no bar in this month's grid.
                        if (weekStart < currentMonthVM.FirstDayOfMonth)
                        {
                            weekStart = currentMonthVM.FirstDayOfMonth;
                        }

                        if (weekEnd > currentMonthVM.FirstDayOfMonth.AddMonths(1))
                        {
                            weekEnd = currentMonthVM.FirstDayOfMonth.AddMonths(1);
                        }

                        if (!DateTimeRange.IsInRange(start, end, weekStart, weekEnd))
                        {
                            continue;
                        }
                    
                        var iStart = start;
                        var iEnd   = end;

                        if (iStart < weekStart)
                        {
                            iStart = weekStart;
                        }

                        if (iEnd > weekEnd)
                        {
                            iEnd = weekEnd;
                        }

                        // Row is the week index, and StartDay counts from the row's first day.
                        // With Monday first, a month starting on a Wednesday and an item from the
                        // 1st gives StartDay 2.
                        var yearViewCalendarItemVM = new YearViewCalendarItemVM
                        {
                            Row         = week,
                            StartDay    = (int) (iStart - currentWeek.FirstDayOfWeek).TotalDays,
                            NumberOfDays = (int) (iEnd - iStart).TotalDays,
                            Color       = CategoryColors.GetColor(item.CategoryID),
                            RsvpStatus  = item.RsvpStatus
                        };

                        currentMonthItems.Add(yearViewCalendarItemVM);
                    }
                    
                    currentMonth++;
                }
                latestEndDateTime = end;
                // end is capped at EndDayOfYear, so once a run reaches the next year the rest of
                // the year is already covered and later items could add nothing.
                if (latestEndDateTime.Year > pageVM.FirstDayOfYear.Year)
                {
                    break;
                }

            }

            // The lists are built locally and assigned to their months only at the end.
            for (var i = 0; i < 12;i++)
            {
                pageVM.months[i].CalendarItems = resultItems[i];
            }
        }
    }

    /// <summary>
    /// Places one bar inside a month grid by week row, first column (0 to 6) and day count,
    /// together with the category colour and the item's RSVP status.
    /// </summary>
    public class YearViewCalendarItemVM
    {
        public int StartDay { get; set; }
        public int NumberOfDays { get; set; }
        public int Row { get; set; }
        public BraneLin.Apps.Common.Drawing.Color Color { get; set; }
        public XCalendarApp.Model.Data.RsvpType RsvpStatus { get; set; }
    }
}
