/*
 * Builds the list shown in a popup for one calendar day and keeps it current. The constructor
 * fills the list once. After that, model updates, changes to the excluded categories and birthday
 * color changes each rebuild it from scratch. A rebuild reads the day's items from the model,
 * sorts them and clips their times to the day. Each item becomes an entry whose detail text is
 * either the location alone or a time range plus the location. The add and go-to-day commands
 * first close the popup and then open a new appointment or the day view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Model;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.ViewModels.Main;

namespace XCalendarApp.Native.ViewModels.Views.MonthView.MonthDayPopup
{
    public class MonthDayPopupVM : DialogVMBase
    {
        protected IModel mModel;
        public AppDate Date { get; private set; }
        public List<MonthDayCalendarItemVM> CalendarItems 
        { 
            get { return calendarItems; }
            set { SetProperty(ref calendarItems, value); }
        }

        /// <summary>
        /// Backing field for CalendarItems; the view is notified only when a whole new list is
        /// assigned through the property, not when this list is changed in place.
        /// </summary>
        public List<MonthDayCalendarItemVM> calendarItems = new List<MonthDayCalendarItemVM>();

        public MonthDayPopupVM(AppDate date) : base()
        {
            Date = date;
            // The title is the date formatted with the weekday-name and day-of-month pattern, then
            // upper-cased.
            Title = date.ToString("dddd d").ToUpper();

            mModel = CalendarApplication.Instance.GetModel();
            // These handlers are added here and removed in Dispose, so the model lets go of the
            // popup once it closes.
            mModel.ModelUpdated += mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
            Category.BirthdayColorChanged += Category_CategoryColorChanged;
            // Fills the list once so the popup has content before any change event arrives.
            UpdateCalendarItems();
        }

        public XColor TitleColor
        {
            get
            {
                // Today's date is highlighted with the theme's signal color; every other day uses
                // the dark color.
                return IsToday ? ThemeController.Instance.SignalColor : ThemeController.XColorDark;
            }
        } 

        public bool IsToday => Date == AppDate.Today;

        /// <summary>
        /// Custom command that fires when the add command is initiated. This command will take
        /// the user to the custom Add Event View that is provided to add a new event for the day 
        /// that the command was initiated on. 
        ///
        /// No default commands will fire from the Native.API.
        /// </summary>
        public void OnAddCommand()
        {
            CloseDialog();
            // The new appointment is timed, not all-day, and starts at noon of the popup's date.
            new CalendarItemVMBuilder().ShowNewAppointment(false, Date.ToAppDateTime().AddHours(12));
        }

        /// <summary>
        /// Custom command that fires when the goto day command is initiated. This command is executed
        /// to bring the user to the initiated date.
        /// 
        /// No default commands will fire from the Native.API.
        /// </summary>
        public void OnGotoDayCommand()
        {
            CloseDialog();
            MainVM.Instance.NavigateToView(ContentViewType.Day, Date);
        }

        private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
        {
            UpdateCalendarItems();
        }

        private void ViewedCalendarTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCalendarItems();
        }

        private void Category_CategoryColorChanged(object sender, EventArgs e)
        {
            UpdateCalendarItems();
        }

        /// <summary>
        /// Any exception from a rebuild is passed to the global handler as a fatal error, so it
        /// does not propagate out of this method.
        /// </summary>
        private void UpdateCalendarItems()
        {
            try
            {
                UpdateDays();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, "UpdateCalendarItems");
            }
        }

        private void UpdateDays()
        {
            // The query covers the popup's date up to the start of the following day.
            CalendarItems = BuildCalendarItems(Date, Date.AddDays(1)); 
        }

        private List<MonthDayCalendarItemVM> BuildCalendarItems(AppDate dtStart, AppDate dtEnd)
        {
            // Sorted by start time, and among equal starts by end time descending, so the longer
            // item is listed first.
            var items = mModel.GetCalendarItems(dtStart, dtEnd).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();
            List<MonthDayCalendarItemVM> calendarItems = new List<MonthDayCalendarItemVM>();

            foreach (var calendarItem in items)
            {
                var startDateTime = calendarItem.AppStartDateTime;
                var endDateTime = calendarItem.AppEndDateTime;

                // Times are clipped to the day's bounds; e.g. an event from 22:00 the day before
                // until 02:00 today is treated as running from the day's start until 02:00.
                if (startDateTime < dtStart)
                {
                    startDateTime = dtStart.ToAppDateTime();
                }
                if (endDateTime > dtEnd)
                {
                    endDateTime = dtEnd.ToAppDateTime();
                }

                MonthDayCalendarItemVM event2VM = new MonthDayCalendarItemVM()
                {
                    UniqueModelID = calendarItem.UniqueModelID,
                    Text = calendarItem.Subject,
                    TimeAndLocation = calendarItem.Location,
                    Color = CategoryColors.GetColor(calendarItem.CategoryID),
                    RsvpStatus = calendarItem.RsvpStatus
                };

                // A clipped span of exactly 86400 seconds, one full day, keeps only the location;
                // e.g. a three-day event clipped to this day shows just its location, while 09:00
                // to 10:30 (5400 seconds) gets the time range in front of the location.
                if ((endDateTime - startDateTime).TotalSeconds != 86400)
                {
                    event2VM.TimeAndLocation = $"{startDateTime.ToTimeFormatH()} - {endDateTime.ToTimeFormatH()} {calendarItem.Location}";
                }

                calendarItems.Add(event2VM);
            }

            // A single entry gets both flags. An empty list skips the loop, so First() and Last()
            // are never called on it.
            foreach (var calendarItem2 in calendarItems)
            {
                if (calendarItem2 == calendarItems.First())
                {
                    calendarItem2.First = true;
                }
                if (calendarItem2 == calendarItems.Last())
                {
                    calendarItem2.Last = true;
                }
            }

            return calendarItems;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mModel.ModelUpdated -= mModel_ModelUpdated;
                mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
                Category.BirthdayColorChanged -= Category_CategoryColorChanged;
            }
            base.Dispose(disposing);
        }
    }
}
