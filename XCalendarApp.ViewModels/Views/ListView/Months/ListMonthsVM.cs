/*
 * Pages the list view's month strip, one page per month from the first application month. Each
 * page is created with its week grid and the current selection, then its items are loaded in a
 * background task. Item loads fetch each week's items, trim short overnight items, and run the
 * week layout calculator before assigning the list. The selected date is remembered so that pages
 * created later start with it, and pooled pages are updated when it changes.
 */
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.ViewModels.Views.ListView.Months
{
    public class ListMonthsVM : ContentViewPagesBase<ListMonthVM>
    {
        public ListMonthsVM(AppDate initialDate) : base(initialDate)
        {
            selectedDate = initialDate;
        }

        #region Content View

        public override ContentViewType CurrentView => ContentViewType.List;

        /// <summary>
        /// One position per month over the application's span.
        /// </summary>
        protected override int PositionCount => ApplicationDates.TotalMonthCount;

        public override AppDate GetDate(int position)
            => ApplicationDates.FirstMonthOfApplication.AddMonths(position);

        /// <summary>
        /// Inverse of GetDate. With a first month of March 2020, January 2022 gives 2 * 12 + (1 -
        /// 3) = 22, and GetDate(22) adds 22 months back to January 2022. The day of the month is
        /// ignored.
        /// </summary>
        protected override int CalculatePagePosition(AppDate dt)
        {
            var yearNum = dt.Year - ApplicationDates.FirstMonthOfApplication.Year;
            var monthNum = dt.Month - ApplicationDates.FirstMonthOfApplication.Month;

            var position = yearNum * 12 + monthNum;
            return position;
        }

        protected override ListMonthVM CreatePage(AppDate dt)
        {
            // Any date inside the month maps to the same page content.
            dt = dt.GetFirstDayOfMonth();
            var month = new ListMonthVM
            {
                FirstDayOfMonth = dt,
                MonthName = dt.Year == AppDate.Today.Year ? dt.ToString("MMMM") : dt.ToString("MMM yyyy"),
                WeekHeaderDescription = WeekHeaderDescription.WeekHeaderOneLetterDescription,
                Weeks = null, ///! not added until after creating weeks
            };

            month.Weeks = FillWeeks(month);

            // Applies the selection remembered from SetSelectedDate, so a new page matches the
            // pages already shown.
            month.SetSelectedDate(selectedDate);

            ///! Need to update items after as quickly as possible to reduce chance
            ///! of program freezing with a non-responsive Android UI.
            ThreadHelper.RunInBackground(() =>
            {
                // Every week of a new page is loaded, whatever range the last update covered.
                UpdateCalendarItems(month, UpdateRange.All);
            });

            return month;
        }

        #endregion Content View

        #region Build Weeks

        #region Build BEGIN/END Weeks

        /// <summary>
        /// Returns exactly six slots. For example, a 28-day February whose first day falls on the
        /// first day of the week fills four weeks, followed by two nulls.
        /// </summary>
        public ListMonthWeekVM[] FillWeeks(ListMonthVM month)
        {
            var weeks = CreateWeeks(month);

            month.FirstDayOfMonthFirstWeek = weeks[0].FirstDayOfWeek;
            month.LastDayOfMonthLastWeek = weeks[^1].FirstDayOfWeek.AddDays(7); // Add 7 so can be BEGIN %lt; END.

            // Create the rest of the weeks as null.
            while (weeks.Count < 6)
                weeks.Add(null!);

            return weeks.ToArray();
        }

        private List<ListMonthWeekVM> CreateWeeks(ListMonthVM month)
        {
            // Weeks run from the week containing the 1st through the week containing the last day
            // of the month.
            var minDate = month.FirstDayOfMonth;
            var weekDate = minDate;

            // Minumize Back.
            while (weekDate.DayOfWeek != ApplicationSettings.Instance.FirstDayOfWeek)
                weekDate = weekDate.AddDays(-1);

            var weeks = new List<ListMonthWeekVM>();

            var maxDate = minDate.AddMonths(1);
            // Stops once a week would start in the next month.
            while (weekDate < maxDate)
            {
                var weekItem = BuildWeek(weekDate, minDate);
                weeks.Add(weekItem);
                weekDate = weekDate.AddDays(7);
            }

            return weeks;
        }

        #endregion Build BEGIN/END Weeks

        /// <summary>
        /// Remembered so that pages created after a selection change still show it.
        /// </summary>
        private AppDate selectedDate;

        internal void SetSelectedDate(AppDate date)
        {
            selectedDate = date;

            // The loop works on a copy of the pool, so a page added to the pool during the loop
            // cannot disturb it.
            foreach (var month in PagesPool.ToList())
            {
                month.SetSelectedDate(date);
            }
        }

        private ListMonthWeekVM BuildWeek(AppDate firstDayOfWeekDate, AppDate firstDayOfMonthDate)
        {
            var model = new ListMonthWeekVM
            {
                FirstDayOfWeek = firstDayOfWeekDate,
                WeekNumber = firstDayOfWeekDate.GetWeekNumber().ToString(),
                MonthNumber = firstDayOfMonthDate.Month,
            };

            var now = AppDate.Today;

            for (var i = 0; i < 7; i++)
            {
                var dt = firstDayOfWeekDate.AddDays(i);
                var dayModel = model.Days[i];
                dayModel.Day = dt;
                // Only the month number is compared, which is enough because a week spans at most
                // seven days.
                dayModel.IsDayInMonth = model.MonthNumber == dt.Month;
                dayModel.IsToday = dt == now;
            }     
            return model;
        }

        #endregion Build Weeks

        #region Update Calendar Items

        protected override bool IsUpdated(ListMonthVM pageVM, UpdateRange updateRange)
        {
            // Checks the whole shown range of the page, extended by one day past its exclusive
            // end.
            return updateRange.IsUpdated(pageVM.FirstDayOfMonthFirstWeek, pageVM.LastDayOfMonthLastWeek.AddDays(1));
        }

        protected override void UpdateCalendarItems(ListMonthVM month, UpdateRange updateRange)
        {
            var weeks = month.Weeks;
            // Null padding weeks are skipped. Each remaining week is refreshed only if the update
            // range touches it.
            for (var i = weeks.Length - 1; i >= 0; i--)
            {
                var weekVM = weeks[i];
                if (weekVM != null)
                {
                    var firstDayOfWeekDate = weekVM.FirstDayOfWeek;
                    var firstDayOfWeekNextDate = firstDayOfWeekDate.AddDays(7);

                    // The week's range is also extended by one day, matching the page-level check.
                    if (updateRange.IsUpdated(firstDayOfWeekDate, firstDayOfWeekNextDate.AddDays(1)))
                    {
                        var items = BuildCalendarItemsForWeek(firstDayOfWeekDate, firstDayOfWeekNextDate);

                        var itemLocationCalculator = new WeekCalendarItemLocationCalculator();
                        // The calculator receives the same item objects, typed as
                        // IWeekCalendarItemLocation, before the list is assigned to the week.
                        itemLocationCalculator.Calculate(
                            new List<IWeekCalendarItemLocation>(items), 
                            firstDayOfWeekDate, 
                            firstDayOfWeekNextDate,
                            out var columnMaxNumRows);

                        weekVM.CalendarItems = items;
                    }
                }
            }
        }

        private List<ListMonthWeekCalendarItemVM> BuildCalendarItemsForWeek(AppDate weekStartDate, AppDate weekEndDate)
        {
            var items = new List<ListMonthWeekCalendarItemVM>();

            var calendarItems = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(weekStartDate, weekEndDate)).ToList();
            foreach (var calendarItem in calendarItems)
            {
                var viewModel = new ListMonthWeekCalendarItemVM()
                {
                    UniqueModelID = calendarItem.UniqueModelID,
                    AppStartDateTime = calendarItem.AppStartDateTime,
                    AppEndDateTime = calendarItem.AppEndDateTime,
                    Color = CategoryColors.GetColor(calendarItem.CategoryID),
                    RsvpStatus = calendarItem.RsvpStatus,
                    CalendarItemType = calendarItem.CalendarItemType,
                };

                // True when the item ends on the calendar day after it starts.
                bool endsAtStartOfNextDay = viewModel.AppStartDateTime.Date.AddDays(1) == viewModel.AppEndDateTime.Date;
                if (endsAtStartOfNextDay)
                {
                    // A next-day item lasting under 8 hours is cut back to midnight, so it draws
                    // on its start day only. For example, 22:00 to 03:00 becomes 22:00 to
                    // midnight, while 20:00 to 06:00, which lasts 10 hours, keeps both days.
                    if (viewModel.AppEndDateTime.Subtract(viewModel.AppStartDateTime).TotalHours < 8)
                        viewModel.AppEndDateTime = viewModel.AppEndDateTime.Date;
                }

                items.Add(viewModel);
            }

            return items;
        }

        #endregion Update Calendar Items 
    }
}
