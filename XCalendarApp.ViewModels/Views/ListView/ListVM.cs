/*
 * Keeps a day-by-day agenda list and its companion month strip in step with the model. The
 * constructor subscribes to model updates and to changes in the excluded categories. Each of these
 * events, and construction itself, queues a background rebuild. A rebuild queries the model's
 * expanded range, groups the items into per-day entries with month headers, and replaces Days,
 * which also refreshes the flat CalendarItems list. Scroll positions reported by the views are
 * mapped back to dates, which move CurrentDate and the month strip's selection and raise the
 * scroll events. Dispose detaches both subscriptions and disposes the month strip.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ListView.Months;

namespace XCalendarApp.ViewModels.Views.ListView
{
    public class ListVM : VMBase, IMainContentView
    {
        /// <summary>
        /// Model reference taken from the dependency service in the constructor. Dispose needs it
        /// to remove the same handlers that the constructor added.
        /// </summary>
        protected IModel mModel;
        private bool disposed;

        #region IMainContentView implementation

        public ContentViewType CurrentView => ContentViewType.List;

        public event Action<AppDate> CurrentDateChanged = null!;
        public event Action<AppDate> ScrollToDateRequested = null!;
        public event Action<AppDate> ScrollMonthToDateRequested = null!;
        public event Action<AppDate> ScrollListToDateRequested = null!;

        #endregion IMainContentView implementation

        #region Static Properties

        public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
        public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

        #endregion Static Properties

        public AppDate CurrentDate { get; private set; }
        public string Title  => Localizer.GetString("List");

        public ListMonthsVM Months { get; set; }

        /// <summary>
        /// Days starts as an empty list rather than null, so GetDaysDate and the index lookups can
        /// run before the first background rebuild finishes.
        /// </summary>
        private ListDayVMList days = new();
        public ListDayVMList Days
        { 
            get => days;
            set
            {
                // Assignments come from background rebuild threads. Holding the lock keeps the
                // Days value and the CalendarItems list derived from it paired with each other.
                lock (this)
                {
                    // Assigning an equal list is ignored, so CalendarItems is not rebuilt and no
                    // change is raised for it.
                    if (days == null || !days.Equals(value))
                    {
                        SetProperty(ref days, value);

                        // Also build a list of all items for indexing purposes.
                        CalendarItems = Days.SelectMany(d => d.CalendarItems, (d, ci) => ci).ToList();
                    }
                }
            }
        }


        /// <summary>
        /// A flat list of every item from every day, in the same order as Days. The CalendarItems
        /// position helpers index into this list instead of into Days.
        /// </summary>
        private List<ListCalendarItemVM> calendarItems = new();
        public List<ListCalendarItemVM> CalendarItems
        {
            get => calendarItems;
            set => SetProperty(ref calendarItems, value);
        }

        public ListVM(AppDate initialDate)
        {
            // CurrentDate and Months are set first because the rebuild queued at the end of the
            // constructor, and any model event, could otherwise run against them before they
            // exist.
            CurrentDate = initialDate;
            Months = new ListMonthsVM(initialDate);

            // Listen for model updates after initializing to prevent update before initializing...I think.
            mModel = XDependencyService.Get<IModel>();
            mModel.ModelUpdated += mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;

            // Loads the first set of days. The constructor returns without waiting, so Days stays
            // empty until the rebuild completes.
            UpdateCalendarItemsInBackground();
        }

        public void RequestNavigateToDate(AppDate newDate)
        {
            // If no day with items falls on or after newDate, the requested date is passed through
            // unchanged.
            var smoothScrollToDate = newDate;

            // If there is a date on or after newDate, use that date.
            var index = Days.FindIndex(0, d => d.Date >= newDate);
            if (index >= 0)
                smoothScrollToDate = Days[index].Date;

            // Both the month strip and the list are told to scroll, unlike a position change,
            // which only moves the month strip.
            ScrollMonthToDateRequested?.Invoke(smoothScrollToDate);
            ScrollListToDateRequested?.Invoke(smoothScrollToDate);
        }

        /// <summary>
        /// For updating the days...ex. to see the items making up the more item
        /// </summary>
        public void OnCurrentDaysPositionChangedCommand(int position)
        {
            // Negative positions are ignored, as a view may report them when nothing is current.
            if (position < 0)
                return;

            var dt = GetDaysDate(position);
            OnCurrentCalendarItemsPositionChanged(dt);
        }

        /// <summary>
        /// An empty list maps any position to today. Otherwise the position must be a valid index
        /// into Days.
        /// </summary>
        private AppDate GetDaysDate(int position)
            => Days.Count == 0 ? AppDate.Today : Days[position].Date;

        /// <summary>
        /// For updating the days...ex. to see the items making up the more item
        /// </summary>
        public void OnCurrentCalendarItemsPositionChangedCommand(int position)
        {
            if (position < 0)
                return;

            var dt = GetCalendarItemsDate(position);
            OnCurrentCalendarItemsPositionChanged(dt);
        }

        /// <summary>
        /// Position must be a valid index into CalendarItems. Each entry carries the day it was
        /// listed under, so an item spanning several days resolves to the day of that segment.
        /// </summary>
        private AppDate GetCalendarItemsDate(int position)
            => CalendarItems[position].Day;

        /// <summary>
        /// Runs only when the date actually changes. Only the month strip is scrolled here, because
        /// the list's own scroll position is what produced this date.
        /// </summary>
        private void OnCurrentCalendarItemsPositionChanged(AppDate date)
        {
            if (CurrentDate != date)
            {
                CurrentDate = date;
                CurrentDateChanged?.Invoke(date);
                Months.SetSelectedDate(date);

                ScrollMonthToDateRequested?.Invoke(date);
            }
        }

        private void mModel_ModelUpdated(object? sender, ModelUpdateEventArgs e)
        {
            UpdateCalendarItemsInBackground();
        }

        private void ViewedCalendarTypes_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCalendarItemsInBackground();
        }

        #region Continuously Update

        private readonly object updateDaysLock = new();

        /// <summary>
        /// Each call queues its own work item and returns at once. Several rapid events therefore
        /// produce several full rebuilds that take turns on updateDaysLock.
        /// </summary>
        private void UpdateCalendarItemsInBackground()
        {
            ThreadHelper.RunInBackgroundNoWait(() =>
            {
                try
                {
                    // Rebuilds run one at a time, so the last to run reads the newest model state.
                    lock (updateDaysLock)
                    {
                        UpdateDays();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from a rebuild goes to the fatal handler instead of being lost
                    // on the background thread.
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            });
        }

        private void UpdateDays()
        {
            var expanded = mModel.GetExpandedRange();
            // The model's UTC expanded range is converted to app dates, and those dates bound the
            // query and the days kept in BuildDays.
            var newDays = BuildDays(expanded.UtcExpandedStartDateTime.ToAppDateTime().ToAppDate(), expanded.UtcExpandedEndDateTime.ToAppDateTime().ToAppDate());

            Days = newDays;
        }

        #endregion Continuously Update

        /// <summary>
        /// Builds one ListDayVM for each date in [dtStart, dtEnd) that has at least one item,
        /// ordered by date. Dates with no items get no entry.
        /// </summary>
        private ListDayVMList BuildDays(AppDate dtStart, AppDate dtEnd)
        {
            var today = AppDate.Today;

            // Items are sorted by start, and longer items come first when starts tie. Each day's
            // CalendarItems then fill in that order.
            var items =
                Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(dtStart, dtEnd)).OrderBy(a => a.AppStartDateTime)
                .ThenByDescending(a => a.AppEndDateTime)
                .ToList();

            // First, create a Dictionary from each day to each item for that day.
            var daysDictionary = new Dictionary<AppDate, ListDayVM>();
            foreach (var item in items)
            {
                // Walks an item one day segment at a time. For example, an item from 22:00 to
                // 02:00 the next day gives the segment 22:00 to midnight on its start date, then
                // midnight to 02:00 on the following date.
                var date = item.AppStartDateTime;
                do
                {
                    // Get the next date as a start time.
                    var nextDay = date.Date.AddDays(1);
                    // A segment ends at the next midnight or at the item's end, whichever comes
                    // first.
                    if (nextDay > item.AppEndDateTime)
                        nextDay = item.AppEndDateTime;

                    // Check if the date is in the current date range before including it.
                    var appDate = date.Date.ToAppDate();
                    // dtEnd is exclusive. Segments of multi-day items that fall outside the range
                    // are skipped, but the walk continues.
                    if (appDate < dtEnd && appDate >= dtStart) 
                    {
                        // Need to include this item.
                        ListDayVM? day;
                        if (daysDictionary.ContainsKey(appDate))
                            day = daysDictionary[appDate];
                        else
                        {
                            // The day label comes from the "d dddd" pattern in upper case, so it
                            // is culture-formatted day number and weekday name.
                            day = new ListDayVM
                            {
                                Date = appDate,
                                DayName = appDate.ToString("d dddd").ToUpper(),
                                IsToday = appDate == today,
                                CalendarItems = new(),
                            };
                            daysDictionary.Add(appDate, day);
                        }

                        var viewModel = new ListCalendarItemVM()
                        {
                            UniqueModelID = item.UniqueModelID,
                            Day = appDate,
                            Text = item.Subject,
                            TimeAndLocation = item.Location?.Replace(Environment.NewLine, " "),
                            Color = CategoryColors.GetColor(item.CategoryID),
                            RsvpStatus = item.RsvpStatus,
                        };

                        // Only a segment covering exactly 24 hours keeps the plain location text.
                        // A partial day, such as 22:00 to midnight, shows the segment's start and
                        // end times before the location.
                        if ((nextDay - date).TotalSeconds != 86400d)
                            viewModel.TimeAndLocation = $"{date.ToTimeFormatH()} - {nextDay.ToTimeFormatH()} {item.Location}";

                        // The first item added to a day carries that day as its header.
                        if (day.CalendarItems.Count == 0)
                            viewModel.Header = day;

                        day.CalendarItems.Add(viewModel);
                    }

                    // Later segments always start at midnight. A zero-length item still runs the
                    // loop once, because the test comes after the body.
                    date = date.AddDays(1).Date;
                } while (date < item.AppEndDateTime); // Always at least one day, so do loop.
            }

            // Convert the dictionary into a list ordered by date.
            var days = daysDictionary.Values.OrderBy(t => t.Date).ToList();

            // Determine the header tf it's the first day or the month changes between days.
            var curMonth = 0;
            // Both trackers start at zero, which never matches a real month, so the first day
            // always gets a month name.
            var curYear = 0;
            var currYear = AppDate.Today.Year;
            for (var i = 0; i < days.Count; i++)
            {
                var day = days[i];
                var m = day.Date.Month;
                var y = day.Date.Year;
                // A day gets MonthName only when its month or year differs from the previous
                // listed day. The current year shows just the month name, and other years add the
                // year.
                if (m != curMonth || y != curYear)
                    day.MonthName = (day.Date.Year == currYear ? day.Date.ToString("MMMM") : day.Date.ToString("MMM yyyy")).ToUpper();
                curMonth = m;
                curYear = y;
            }

            var list = new ListDayVMList();
            list.AddRange(days);

            return list;
        }

        /// <summary>
        /// Returns the index of the first day on or after date, or -1 when every day is earlier.
        /// </summary>
        public int GetDayPosition(AppDate date)
        {
            return Days.FindIndex(0, d => d.Date >= date);
        }

        public int GetCalendarItemPosition(AppDate date)
        {
            ///! This will actually get items after if there are no items on that date
            return CalendarItems.FindIndex(0, ci => ci.Day >= date);
        }

        #region Disposable

        /// <summary>
        /// Guarded by disposed, so a second call does nothing. The managed cleanup mirrors the
        /// constructor's subscriptions and the ownership of Months.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                mModel.ModelUpdated -= mModel_ModelUpdated;
                mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;

                Months.Dispose();
            }
            disposed = true;
            base.Dispose(disposing);
        }

        #endregion Disposable
    }
}
