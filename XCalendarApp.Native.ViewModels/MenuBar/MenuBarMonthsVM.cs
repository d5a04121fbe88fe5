/*
 * Supplies the menu bar's month pages, one per month counted from
 * ApplicationDates.FirstMonthOfApplication, and maps page positions to months and back. Each page
 * gets a fixed grid of week rows starting on the user's first day of the week and the current
 * selection. It is then filled with calendar items on a background task, and later model updates
 * refill only the weeks whose dates were touched. SetSelectedDate records the selection for pages
 * built later and pushes it to every pooled page.
 */
namespace XCalendarApp.Native.ViewModels.MenuBar
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using XCalendarApp.Common.Settings;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Model;
    using XCalendarApp.Model.Updates;
    using XCalendarApp.Native.ViewModels.Colors;
    using XCalendarApp.Native.ViewModels.Common;
    using XCalendarApp.Native.ViewModels.Main;
    using XCalendarApp.Native.ViewModels.Views.ContentView;
    using XCalendarApp.Native.ViewModels.Views.MenuBar;
    using XCalendarApp.Common.Responsiveness;

    public class MenuBarMonthsVM : ContentViewPagesBase<MenuBarMonthVM>
    {
        /// <summary>
        /// Read once at construction; later setting changes do not affect weeks built by this
        /// instance.
        /// </summary>
        private bool showWeekNumbers;
        private MenuBarVM menuBarVM;
        /// <summary>
        /// Kept so pages created after a selection change start with the right day marked.
        /// </summary>
        private AppDate selectedDate;

        public MenuBarMonthsVM(AppDate initialDate, MenuBarVM menuBarVM) : base(initialDate)
        {
            this.selectedDate = initialDate;
            this.showWeekNumbers = ApplicationSettings.Instance.ShowWeekNumbers;
            this.menuBarVM = menuBarVM;
        }

        protected override int PositionCount => ApplicationDates.TotalMonthCount;
                
        public override AppDate GetDate(int position)
        {
            // Position 0 is the first application month, position 1 the next, and so on.
            return ApplicationDates.FirstMonthOfApplication.AddMonths(position);
        }

        /// <summary>
        /// Inverse of GetDate, ignoring the day of month. If the first month is November of year Y
        /// and dt is in February of Y+1, then yearDiff is 1, monthDiff is -9, and the position is
        /// 12 - 9 = 3.
        /// </summary>
        public override int GetPagePosition(AppDate dt)
        {
            int yearDiff = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
            int monthDiff = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;

            return (yearDiff * 12) + monthDiff;
        }

        /// <summary>
        /// Weeks are built synchronously; calendar items are filled on a background task, so the
        /// page is returned before its items arrive.
        /// </summary>
        protected override MenuBarMonthVM CreatePage(AppDate dt)
        {
            dt = dt.GetFirstDayOfMonth();
            MenuBarMonthVM month = new MenuBarMonthVM
            {
                FirstDayOfMonth = dt,
                MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
                WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
                Weeks = null,
            };

            // Weeks must exist before SetSelectedDate and UpdateCalendarItems iterate them.
            month.Weeks = this.FillWeeks(month);
            month.SetSelectedDate(selectedDate);
            ApplicationResponsiveness.RunInBackground(() =>
            {
                this.UpdateCalendarItems(month, UpdateRange.All);
            }, "CreatePage");

            return month;
        }

        public MenuBarMonthWeekVM[] FillWeeks(MenuBarMonthVM month)
        {
            List<MenuBarMonthWeekVM> weeks = this.CreateWeeks(month);
            month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
            // The end is the day after the grid. Padding to six rows gives every page the same row
            // count: a 28-day month starting on the first weekday has 4 real weeks plus 2 nulls.
            month.LastDayOfMonthLastWeek = weeks[weeks.Count - 1].FirstDayOfWeek.AddDays(7);
            while (weeks.Count < 6)
            {
                weeks.Add(null);
            }
            return weeks.ToArray();
        }

        private List<MenuBarMonthWeekVM> CreateWeeks(MenuBarMonthVM month)
        {
            AppDate dtFirst = month.FirstDayOfMonth;
            AppDate dtCurrent = dtFirst;
            DayOfWeek firstDayOfWeek = ApplicationSettings.Instance.FirstDayOfWeek;
            // Steps back at most six days to the configured first day of the week.
            while (dtCurrent.DayOfWeek != firstDayOfWeek)
            {
                dtCurrent = dtCurrent.AddDays(-1);
            }
            List<MenuBarMonthWeekVM> weeks = new List<MenuBarMonthWeekVM>();
            AppDate dtLast = dtFirst.AddMonths(1);
            // Adds weeks until a week would start in the next month. A 31-day month starting on
            // the grid's last weekday needs six weeks.
            while (dtCurrent < dtLast)
            {
                MenuBarMonthWeekVM week = this.BuildWeek(dtCurrent, dtFirst);
                weeks.Add(week);
                dtCurrent = dtCurrent.AddDays(7);
            }
            return weeks;
        }

        internal void SetSelectedDate(AppDate date)
        {
            this.selectedDate = date;
            // Iterates over a copy of the pool, so the loop is not affected if the pool changes
            // meanwhile.
            foreach (MenuBarMonthVM mb in this.PagesPool.ToList())
            {
                mb.SetSelectedDate(date);
            }
        }

        private MenuBarMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
        {
            MenuBarMonthWeekVM week = new MenuBarMonthWeekVM(this.menuBarVM)
            {
                FirstDayOfWeek = firstDayOfWeekDate,
                WeekNumber = this.showWeekNumbers ? firstDayOfWeekDate.GetWeekNumber().ToString() : string.Empty,
                MonthNumber = firstDayOfMonthDate.Month,
            };
            for (int k = 0; k < 7; k++)
            {
                AppDate dt = firstDayOfWeekDate.AddDays(k);
                MenuBarMonthWeekDayVM day = week.Days[k];
                day.Day = dt;
                day.IsDayInMonth = week.MonthNumber == dt.Month;
            }
            return week;
        }

        protected override bool IsUpdated(MenuBarMonthVM pageVM, UpdateRange updateRange)
        {
            // Checks the whole grid span, with the end widened by one day.
            return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
        }


        protected override void UpdateCalendarItems(MenuBarMonthVM month, UpdateRange updateRange)
        {
            MenuBarMonthWeekVM[] weeks = month.Weeks;
            // Null padding rows are skipped; each real week is rebuilt only if the update range
            // touches its seven days plus one.
            for (int k = weeks.Length - 1; k >= 0; k--)
            {
                MenuBarMonthWeekVM week = weeks[k];
                if (week != null)
                {
                    AppDate dtStart = week.FirstDayOfWeek;
                    AppDate dtEnd = dtStart.AddDays(7);
                    if (updateRange.IsUpdated(dtStart, dtEnd.AddDays(1)))
                    {
                        List<MenuBarMonthWeekCalendarItemVM> weekItems = this.BuildCalendarItemsForWeek(dtStart, dtEnd);
                        int[] rows;
                        List<IWeekCalendarItemLocation> iWeekCalendarItemLocation = new List<IWeekCalendarItemLocation>(weekItems);
                        WeekCalendarItemLocationCalculator weekCalendarItemLocationCalculator = new WeekCalendarItemLocationCalculator();
                        // The calculator works on the items through IWeekCalendarItemLocation
                        // before the list is published.
                        weekCalendarItemLocationCalculator.Calculate(iWeekCalendarItemLocation, dtStart, dtEnd, out rows);
                        // Assigned only after layout, so the view never sees a half-positioned
                        // list.
                        week.CalendarItems = weekItems;
                    }
                }
            }
        }

        private List<MenuBarMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
        {
            List<MenuBarMonthWeekCalendarItemVM> list = new List<MenuBarMonthWeekCalendarItemVM>();
            foreach (var item in this.mModel.GetCalendarItems(weekStartDate, weekEndDate))
            {
                MenuBarMonthWeekCalendarItemVM ci = new MenuBarMonthWeekCalendarItemVM
                {
                    UniqueModelID = item.UniqueModelID,
                    AppStartDateTime = item.AppStartDateTime,
                    AppEndDateTime = item.AppEndDateTime,
                    Color = CategoryColors.GetColor(item.CategoryID),
                    RsvpStatus = item.RsvpStatus,
                };
                // An item ending on the following day after less than 8 hours is cut off at
                // midnight so it stays on its start day. From 22:00 to 03:00 (5 hours), it ends at
                // midnight; from 10:00 to 20:00 the next day (34 hours), it is kept whole.
                if (ci.AppStartDateTime.Date.AddDays(1) == ci.AppEndDateTime.Date && ci.AppEndDateTime.Subtract(ci.AppStartDateTime).TotalHours < 8)
                {
                    ci.AppEndDateTime = ci.AppEndDateTime.Date;
                }
                list.Add(ci);
            }
            return list;
        }
    }
}
