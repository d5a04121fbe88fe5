/*
 * Backs the scrolling agenda list by rebuilding a per-day list of calendar items from the model's
 * expanded date range on a background task whenever the model, the excluded categories or the
 * birthday colour changes. BuildDays splits each item into one row per day it covers, groups rows
 * by day and labels month starts. The Days setter publishes a result only when it differs from the
 * current one, and flattens it into CalendarItems. Scroll-position callbacks map a list position
 * back to a date, update CurrentDate and the ListMonthsVM selection, and raise events; Dispose
 * unhooks the subscriptions made in the constructor.
 */
namespace XCalendarApp.Native.ViewModels.ListView
{
    using XCalendarApp.Common.Localization;
    using XCalendarApp.Common.Logging;
    using XCalendarApp.Model;
    using XCalendarApp.Common.Responsiveness;
    using System;
    using XCalendarApp.Common.ExceptionHandling;
    using System.Collections.Generic;
    using System.Linq;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Model.ExpandedData;
    using XCalendarApp.Native.ViewModels.Colors;
    using XCalendarApp.Native.ViewModels.Themes;
    using XCalendarApp.ApplicationControl;
    using XCalendarApp.Common.Colors;
    using XCalendarApp.Native.ViewModels.Main;

    public class ListVM : VMBase, IMainContentView
    {
        /// <summary>
        /// Shared application model, subscribed to in the constructor and unsubscribed in Dispose.
        /// </summary>
        protected IModel mModel;

        #region GUI 

        public static XColor HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();

        public static XColor ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

        #endregion 

        #region Interface Implementation

        public event Action<AppDate> CurrentDateChanged;
        public event Action<AppDate> ScrollToDateRequested;
        public event Action<AppDate> ScrollMonthToDateRequested;
        public event Action<AppDate> ScrollListToDateRequested;

        public ContentViewType CurrentView => ContentViewType.List;

        public AppDate CurrentDate { get; private set; }
        public string Title => Localizer.GetString("List");

        #endregion

        public ListMonthsVM Months { get; set; }

        /// <summary>
        /// Starts empty rather than null so FindIndex and the position lookups work before the
        /// first rebuild finishes.
        /// </summary>
        private ListDayVMList days = new ListDayVMList();
        public ListDayVMList Days
        {
            get { return this.days; }
            set
            {
                // The rebuild runs on a background task, so the compare-and-replace of days and
                // the flattened CalendarItems happen together under this lock.
                lock (this)
                {
                    // Skipping equal lists avoids property notifications, and a view reload, when
                    // a rebuild yields the same content.
                    if (this.days == null || !this.days.Equals(value))
                    {
                        this.SetProperty(ref this.days, value);
                        // The flattened rows keep day order, so a position in CalendarItems maps
                        // to one row and its Day.
                        this.CalendarItems = value.SelectMany(d => d.CalendarItems, (d, ci) => ci).ToList();
                    }
                }
            }
        }

        private List<ListCalendarItemVM> calendarItems = new List<ListCalendarItemVM>();
        public List<ListCalendarItemVM> CalendarItems
        {
            get { return this.calendarItems; }
            set { this.SetProperty(ref this.calendarItems, value); }
        }

        /// <summary>
        /// Snaps to the first listed day on or after newDate, keeping newDate when none exists.
        /// With days listed on the 3rd, 5th and 9th, a request for the 4th scrolls to the 5th.
        /// CurrentDate is not changed here.
        /// </summary>
        public void RequestNavigateToDate(AppDate newDate)
        {
            AppDate dtTarget = newDate;

            int index = this.Days.FindIndex(0, d => d.Date >= newDate);

            if (index >= 0)
            {
                dtTarget = this.Days[index].Date;
            }
                      
            if (this.ScrollMonthToDateRequested != null)
            {
                this.ScrollMonthToDateRequested.Invoke(dtTarget);
            }

            if (this.ScrollListToDateRequested != null)
            {
                this.ScrollListToDateRequested.Invoke(dtTarget);
            }
        }

        /// <summary>
        /// CurrentDate and Months are set before the first rebuild starts; the handlers are hooked
        /// first so a change during that rebuild queues another one.
        /// </summary>
        public ListVM(AppDate initialDate)
        {
            this.CurrentDate = initialDate;
            this.Months = new ListMonthsVM(initialDate);
            this.mModel = CalendarApplication.Instance.GetModel();
            this.mModel.ModelUpdated += this.mModel_ModelUpdated;
            this.mModel.ViewSettings.ExcludedCategories.CollectionChanged += this.ViewedCalendarTypes_CollectionChanged;
            Model.Settings.Category.BirthdayColorChanged += this.Category_CategoryColorChanged;
            this.UpdateCalendarItemsInBackground();
        }

        private void mModel_ModelUpdated(object sender, Model.Updates.ModelUpdateEventArgs e)
        {
            this.UpdateCalendarItemsInBackground();
        }

        private void ViewedCalendarTypes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateCalendarItemsInBackground();
        }

        private void Category_CategoryColorChanged(object sender, EventArgs e)
        {
            this.UpdateCalendarItemsInBackground();
        }

        private readonly object updateDaysLock = new object();

        /// <summary>
        /// Fire-and-forget: the caller does not wait, and any exception in a rebuild goes to the
        /// fatal error handler.
        /// </summary>
        private void UpdateCalendarItemsInBackground()
        {
            ApplicationResponsiveness.RunInBackgroundNoWait(() =>
            {
                try
                {
                    // Rebuilds run one at a time, so the last to run reads the newest model state.
                    lock (this.updateDaysLock)
                    {
                        this.UpdateDays();
                    }
                }
                catch (Exception exc)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
                }
            }, "UpdateCalendarItemsInBackground");
        }
                      
        private void UpdateDays()
        {
            // The expanded range is in UTC and is converted to app time before being cut down to
            // dates.
            IExpansionRange expansion = this.mModel.GetExpandedRange();
            ListDayVMList days = this.BuildDays(expansion.UtcExpandedStartDateTime.ToAppDateTime().ToAppDate(), expansion.UtcExpandedEndDateTime.ToAppDateTime().ToAppDate());
            this.Days = days;
        }

        /// <summary>
        /// Builds days in [dtStart, dtEnd): the end date itself is excluded. Only days with at
        /// least one item appear.
        /// </summary>
        private ListDayVMList BuildDays(AppDate dtStart, AppDate dtEnd)
        {
            AppDate dtToday = AppDate.Today;
            // Items are sorted by start, then by end descending, so among items starting together
            // the longest comes first. Rows are appended in this item order, so a multi-day item's
            // later-day rows come before items that start on those days.
            var items = (from a in mModel.GetCalendarItems(dtStart, dtEnd) orderby a.AppStartDateTime, a.AppEndDateTime descending select a).ToList();
            Dictionary<AppDate, ListDayVM> dayDictionary = new Dictionary<AppDate, ListDayVM>();

            foreach (var item in items)
            {                
                AppDateTime dt = item.AppStartDateTime;
                // Walks the item one day segment at a time; the do-while gives even a zero-length
                // item one row.
                do
                {
                    // A segment ends at the next midnight or at the item's end, whichever is
                    // earlier.
                    AppDateTime dtNextDay = dt.Date.AddDays(1);
                    if (dtNextDay > item.AppEndDateTime)
                    {
                        dtNextDay = item.AppEndDateTime;
                    }                    
                    ListDayVM dayVM;
                    AppDate dtDay = dt.Date.ToAppDate();
                    // Days outside the range get no row, but the walk still advances to later
                    // days.
                    if (dtDay >= dtStart && dtDay < dtEnd)
                    {
                        if (dayDictionary.ContainsKey(dtDay))
                        {
                            dayVM = dayDictionary[dtDay];
                        }
                        else
                        {
                            dayVM = new ListDayVM
                            {
                                Date = dtDay,
                                DayName = dtDay.ToString("d dddd").ToUpper(),
                                IsToday = dtDay == dtToday,
                                CalendarItems = new List<ListCalendarItemVM>(),
                            };
                            dayDictionary.Add(dtDay, dayVM);
                        }
                        ListCalendarItemVM ci = new ListCalendarItemVM
                        {
                            UniqueModelID = item.UniqueModelID,
                            Day = dtDay,
                            Text = item.Subject,
                            TimeAndLocation = item.Location != null ? (item.Location.Replace(Environment.NewLine, " ")) : null,
                            Color = CategoryColors.GetColor(item.CategoryID),
                            RsvpStatus = item.RsvpStatus,
                        };
                        // Segments other than a full 24 hours show times. For an item from 22:00
                        // on day 1 to 02:00 on day 3: day 1 runs 22:00 to midnight (timed), day 2
                        // is a full day (location only), and day 3 runs midnight to 02:00 (timed).
                        if ((dtNextDay - dt).TotalSeconds != 86400d)
                        {
                            ci.TimeAndLocation = string.Format("{0} - {1} {2}", dt.ToTimeFormatH(), dtNextDay.ToTimeFormatH(), item.Location);
                        }

                        // Only the first row of a day carries Header, so the view draws the day
                        // heading once, above that row.
                        if (dayVM.CalendarItems.Count == 0)
                        {
                            ci.Header = dayVM;
                        }
                        dayVM.CalendarItems.Add(ci);
                    }
                    // Moves to the next midnight. An item ending exactly at midnight therefore
                    // gets no row on its end day: Monday 00:00 to Tuesday 00:00 gives one row.
                    dt = dt.AddDays(1).Date;
                }
                while (dt < item.AppEndDateTime);
            }

            var days = dayDictionary.Values.OrderBy(t => t.Date).ToList();

            // Starting at zero guarantees the first listed day gets a month label. Later days get
            // one only when month or year differs from the previous listed day.
            int monthCurrent = 0;
            int yearCurrent = 0;
            int yearThis = AppDate.Today.Year;
            for (int k = 0; k < days.Count; k++)
            {
                ListDayVM day = days[k];
                int month = day.Date.Month;
                int year = day.Date.Year;
                if (month != monthCurrent || year != yearCurrent)
                {
                    // Months in the current year show the full month name; other years show the
                    // abbreviated name with the year.
                    day.MonthName = (day.Date.Year == yearThis ? day.Date.ToString("MMMM") : day.Date.ToString("MMM yyyy")).ToUpper();
                }
                monthCurrent = month;
                yearCurrent = year;
            }

            ListDayVMList lstDays = new ListDayVMList();
            lstDays.AddRange(days);
            return lstDays;
        }

        /// <summary>
        /// Returns -1 when no listed day falls on or after date.
        /// </summary>
        public int GetDayPosition(AppDate date)
        {
            return this.Days.FindIndex(0, d => d.Date >= date);
        }

        /// <summary>
        /// Same search over the flattened rows, so the index is a row position rather than a day
        /// position.
        /// </summary>
        public int GetCalendarItemPosition(AppDate date)
        {
            return this.CalendarItems.FindIndex(0, ci => ci.Day >= date);
        }

        /// <summary>
        /// Negative positions, such as no visible item, are ignored.
        /// </summary>
        public void OnCurrentDaysPositionChangedCommand(int position)
        {
            if (position < 0)
            {
                return;
            }

            AppDate newDate = this.GetDaysDate(position);
            this.OnCurrentCalendarItemsPositionChanged(newDate);
        }

        private AppDate GetDaysDate(int position)
        {
            if (this.Days.Count == 0)
            {
                // With no days yet, the list reports today as its date.
                return AppDate.Today;
            }
            return this.Days[position].Date;
        }

        /// <summary>
        /// Position must index CalendarItems; unlike the day variant, there is no empty-list
        /// fallback.
        /// </summary>
        public void OnCurrentCalendarItemsPositionChangedCommand(int position)
        {
            if (position < 0)
            {
                return;
            }

            AppDate newDate = this.GetCalendarItemsDate(position);
            this.OnCurrentCalendarItemsPositionChanged(newDate);
        }

        private AppDate GetCalendarItemsDate(int position)
        {
            return this.CalendarItems[position].Day;
        }

        /// <summary>
        /// Acts only on a real change. It updates CurrentDate, notifies listeners, moves the month
        /// selection and scrolls the month strip, but does not scroll the list, which is where the
        /// change came from.
        /// </summary>
        private void OnCurrentCalendarItemsPositionChanged(AppDate date)
        {
            if (this.CurrentDate != date)
            {
                this.CurrentDate = date;
                if (this.CurrentDateChanged != null)
                {
                    this.CurrentDateChanged.Invoke(date);
                }
                this.Months.SetSelectedDate(date);
                if (this.ScrollMonthToDateRequested != null)
                {
                    this.ScrollMonthToDateRequested.Invoke(date);
                }                
            }
        }

        #region IDisposable

        private bool disposed = false;

        /// <summary>
        /// Detaches the same three handlers attached in the constructor, including the static
        /// birthday-colour event, then disposes Months. A second call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                this.mModel.ModelUpdated -= this.mModel_ModelUpdated;
                this.mModel.ViewSettings.ExcludedCategories.CollectionChanged -= this.ViewedCalendarTypes_CollectionChanged;
                Model.Settings.Category.BirthdayColorChanged -= this.Category_CategoryColorChanged;
                this.Months.Dispose();
            }
            this.disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
