/*
 * Builds and keeps current the list of calendar items shown for one day in a dialog. The
 * constructor takes the model from the application instance, subscribes to model updates,
 * excluded-category changes and birthday color changes, then builds the list once. Each of those
 * events rebuilds the whole list through UpdateCalendarItems, which sends any exception to the
 * fatal error handler. BuildCalendarItems clips items to the day and adds time text, and Dispose
 * removes the three subscriptions again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Resources;

namespace XCalendarApp.Native.ViewModels.MenuBar
{
    public class MenuBarListCalendarItemVM : CalendarItemBase
    {
        public string TimeAndLocation { get; set; }
        public bool First { get; set; }
        public bool Last { get; set; }
    }

    public class MenuBarListVM : DialogVMBase
    {
        public AppDate Date { get; private set; }
        public bool IsToday { get { return Date == AppDate.Today; } }

        protected IModel mModel;

        /// <summary>
        /// Writes should go through CalendarItems, because SetProperty there raises the change
        /// notification that assigning this field directly does not.
        /// </summary>
        public List<MenuBarListCalendarItemVM> calendarItems = new List<MenuBarListCalendarItemVM>();
        public List<MenuBarListCalendarItemVM> CalendarItems
        {
            get { return calendarItems; }
            set { SetProperty(ref calendarItems, value); }
        }

        public MenuBarListVM(AppDate date)
        {
            Date = date;
            Title = date.ToString("dddd d MMMM");

            mModel = CalendarApplication.Instance.GetModel();
            // Handlers are attached here and removed in Dispose; until then model and category
            // events keep this view model reachable.
            mModel.ModelUpdated += mModel_ModelUpdated;

            mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
            Category.BirthdayColorChanged += Category_CategoryColorChanged;

            UpdateCalendarItems();
        }

        /// <summary>
        /// The title is drawn in the theme's signal color only when Date is the current day, and in
        /// white otherwise.
        /// </summary>
        public XColor TitleColor { get { return IsToday ? ThemeController.Instance.SignalColor : XColors.White; } }

        public void OnAddCommand()
        {
            // The dialog closes before the new-appointment flow starts, and the new appointment is
            // placed at 12:00 on this dialog's date.
            CloseDialog();
            var builder = new CalendarItemVMBuilder();
            builder.ShowNewAppointment(false, Date.ToAppDateTime().AddHours(12));
        }

        #region UpdateItemsOnModelUpdate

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

        #endregion UpdateItemsOnModelUpdate

        private void UpdateCalendarItems()
        {
            try
            {
                UpdateDays();
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        private void UpdateDays()
        {
            // The range runs from the start of Date to the start of the following day, so only
            // this one day is listed.
            CalendarItems = BuildCalendarItems(Date, Date.AddDays(1));
        }

        private List<MenuBarListCalendarItemVM> BuildCalendarItems(AppDate dtStart, AppDate dtEnd)
        {
            // Items are sorted by start time, and items with the same start are ordered by end
            // time descending, so the longer of two such items comes first.
            var calItems = mModel.GetCalendarItems(dtStart, dtEnd).OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ToList();

            var calendarItemsVM = new List<MenuBarListCalendarItemVM>();

            foreach (var calItem in calItems)
            {
                var startDateTime = calItem.AppStartDateTime;
                var endDateTime = calItem.AppEndDateTime;

                // Items reaching outside the day are clipped for display only. For example, an
                // item from 22:00 the previous day to 02:00 today is shown as running from 00:00
                // to 02:00.
                if (startDateTime < dtStart)
                    startDateTime = dtStart.ToAppDateTime();

                if (endDateTime > dtEnd)
                    endDateTime = dtEnd.ToAppDateTime();

                var itemVM = new MenuBarListCalendarItemVM
                {
                    UniqueModelID = calItem.UniqueModelID,
                    Text = calItem.Subject,
                    TimeAndLocation = calItem.Location,
                    Color = CategoryColors.GetColor(calItem.CategoryID),
                    RsvpStatus = calItem.RsvpStatus,
                };

                // Only an item whose clipped span is exactly one full day of seconds keeps the
                // bare location. This covers a multi-day item that covers the whole day. Every
                // other item gets "start - end location" built from the clipped times.
                if ((endDateTime - startDateTime).TotalSeconds != AppDateTime.SECONDS_PER_DAY)
                {
                    itemVM.TimeAndLocation = string.Format("{0} - {1} {2}",
                            startDateTime.ToTimeFormatH(),
                            endDateTime.ToTimeFormatH(),
                            calItem.Location);
                }
                calendarItemsVM.Add(itemVM);
            }

            // Items are compared by reference with the list's first and last entries. A single
            // item gets both flags, and an empty list sets neither.
            foreach (var itemVM in calendarItemsVM)
            {
                if (itemVM == calendarItemsVM.First())
                    itemVM.First = true;
                if (itemVM == calendarItemsVM.Last())
                    itemVM.Last = true;
            }

            return calendarItemsVM;
        }

        /// <summary>
        /// The handlers must be removed here, because the model, its view settings and the static
        /// Category event would otherwise keep calling into this instance.
        /// </summary>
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
