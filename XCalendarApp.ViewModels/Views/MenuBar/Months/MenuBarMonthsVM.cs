/*
 * Pages the menu-bar month navigator across every month the application covers, mapping page
 * positions to months and back. Creating a page builds its week rows at once and applies the
 * remembered selected date. It then loads the entries for all weeks on a background thread, so a
 * page can be shown before its entries arrive. Later updates rebuild only the weeks whose span the
 * update range accepts.
 */
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.MenuBar.Months
{

    public class MenuBarMonthsVM : ContentViewPagesBase<MenuBarMonthVM>
    {
        private bool showWeekNumbers;
        private MenuBarVM menuBarVM;
        private AppDate selectedDate;

        public MenuBarMonthsVM(AppDate initialDate,MenuBarVM menuBarVM) : base(initialDate)
        {
            this.selectedDate = initialDate;
            // Read once here, so later changes to the setting do not reach week numbers built by
            // this instance.
            this.showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;
            this.menuBarVM = menuBarVM;
        }

        public override Main.ContentViewType CurrentView => throw new NotSupportedException();

        protected override int PositionCount
        {
            get { return ApplicationDates.TotalMonthCount; }
        }

        public override AppDate GetDate(int position)
        {
            // Position 0 is the first month of the application, and each step adds one month.
            return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
        }

        protected override int CalculatePagePosition(AppDate dt)
        {
            var yearsApart = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
            var monthsApart = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;
            // This is the inverse of GetDate. Example: a first month of November and a target of
            // February the following year give 1 * 12 + (2 - 11) = 3.
            var position = yearsApart * 12 + monthsApart;
            return position;
        }

        protected override MenuBarMonthVM CreatePage(AppDate dt)
        {
            dt = dt.GetFirstDayOfMonth();

            var month = new MenuBarMonthVM()
            {
                FirstDayOfMonth = dt,
                MonthName = (dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy")),
                WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
                Weeks = null
            };
            month.Weeks = FillWeeks(month);
            month.SetSelectedDate(selectedDate);

            // The page is returned while its entries load, and each week's list is replaced when
            // that week's build finishes.
            ThreadHelper.RunInBackground(() =>
            {
                UpdateCalendarItems(month, UpdateRange.All);
            }, "CreatePage");

            return month;
        }

        public MenuBarMonthWeekVM[] FillWeeks(MenuBarMonthVM month)
        {
            var weeks = CreateWeeks(month);
            month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
            month.LastDayOfMonthLastWeek = weeks[weeks.Count-1].FirstDayOfWeek.AddDays(7);
            // A month spans four to six weeks, and padding keeps the array at six slots. Example:
            // a 28-day month that starts on the first weekday gets two nulls.
            while(weeks.Count < 6)
                weeks.Add(null);
            return weeks.ToArray();
        }

        List<MenuBarMonthWeekVM> CreateWeeks(MenuBarMonthVM month)
        {
            var firstDayOfMonth = month.FirstDayOfMonth;
            var dtStart = firstDayOfMonth;
            var firstDayOfWeek = XCalendarApp.Common.Settings.ApplicationSettings.Instance.FirstDayOfWeek;
            // Steps back to the configured first weekday. Example: with weeks starting on Monday,
            // a month that starts on a Wednesday begins two days earlier.
            while (dtStart.DayOfWeek != firstDayOfWeek)
                dtStart = dtStart.AddDays(-1);
            var weeks = new List<MenuBarMonthWeekVM>();
            var dtEnd = firstDayOfMonth.AddMonths(1);
            // Weeks are added while their start lies before the first of the next month, so the
            // last week may run into that month.
            while (dtStart < dtEnd)
            {
                var week = BuildWeek(dtStart,firstDayOfMonth);
                weeks.Add(week);
                dtStart = dtStart.AddDays(7);
            }
            return weeks;
        }

        internal void SetSelectedDate(AppDate date)
        {
            this.selectedDate = date;
            // Copies the pool first, then applies the date to each cached page. Pages created
            // later pick up the date from selectedDate.
            foreach(var page in PagesPool.ToList())
            {
                page.SetSelectedDate(date);
            }
        }

        MenuBarMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate,AppDate firstDayOfMonthDate)
        {
            var week = new MenuBarMonthWeekVM(menuBarVM)
            {
                FirstDayOfWeek = firstDayOfWeekDate,
                WeekNumber = showWeekNumbers ? firstDayOfWeekDate.GetWeekNumber().ToString() : "",
                MonthNumber = firstDayOfMonthDate.Month
            };
            for (int i = 0; i < 7; i++)
            {
                var date = firstDayOfWeekDate.AddDays(i);
                var day = week.Days[i];
                day.Day = date;
                day.IsDayInMonth = (week.MonthNumber == date.Month);
            }
            return week;
        }

        protected override bool IsUpdated(MenuBarMonthVM pageVM, UpdateRange updateRange)
        {
            return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
        }

        protected override void UpdateCalendarItems(MenuBarMonthVM month, UpdateRange updateRange)
        {
            var weeks = month.Weeks;
            // Null padding slots are skipped. A remaining week is queried again only when
            // updateRange.IsUpdated accepts its span extended by one day.
            for (int i = weeks.Length - 1; i >= 0; i--)
            {
                var week = weeks[i];
                if (week == null)
                    continue;
                var weekStart = week.FirstDayOfWeek;
                var weekEnd = week.FirstDayOfWeek.AddDays(7);
                if (!updateRange.IsUpdated(weekStart, weekEnd.AddDays(1)))
                    continue;
                var calendarItems = BuildCalendarItemsForWeek(weekStart, weekEnd);
                int[] daysLeft;
                var monthWeekItems = new List<IWeekCalendarItemLocation>(calendarItems);
                // The calculator gets the same item objects, viewed through
                // IWeekCalendarItemLocation, before the list is assigned to the week.
                new WeekCalendarItemLocationCalculator().Calculate(monthWeekItems, weekStart, weekEnd, out daysLeft);
                week.CalendarItems = calendarItems;
            }
        }
        List<MenuBarMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate,AppDate weekEndDate)
        {
            var calendarItems = new List<MenuBarMonthWeekCalendarItemVM>();
            var items = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate));
            foreach (var item in items)
            {
                var calendarItem = new MenuBarMonthWeekCalendarItemVM()
                {
                    UniqueModelID = item.UniqueModelID,
                    AppStartDateTime = item.AppStartDateTime,
                    AppEndDateTime = item.AppEndDateTime,
                    Color = XCalendarApp.ViewModels.Colors.CategoryColors.GetColor(item.CategoryID),
                    RsvpStatus = item.RsvpStatus,
                    CalendarItemType = item.CalendarItemType
                };
                // An entry that ends on the next day within eight hours is cut at midnight.
                // Example: 22:00 to 03:00 (5 h) ends at 00:00, while 18:00 to 04:00 (10 h) keeps
                // its end.
                if ((calendarItem.AppStartDateTime.Date.AddDays(1) == calendarItem.AppEndDateTime.Date
                    && calendarItem.AppEndDateTime.Subtract(calendarItem.AppStartDateTime).TotalHours < 8))
                {
                    calendarItem.AppEndDateTime = calendarItem.AppEndDateTime.Date;
                }
                calendarItems.Add(calendarItem);
            }
            return calendarItems;
        }


    }
}
