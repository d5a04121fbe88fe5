/*
 * Backs a dialog that lists one day's calendar entries. The constructor titles the dialog with the
 * date, resolves the model and subscribes to model updates and to changes in excluded categories.
 * Construction and each of these events rebuild the whole list through UpdateCalendarItems, which
 * queries the mediator for the day, sorts and clips the entries, and formats their rows. Dispose
 * removes both subscriptions. The add command closes the dialog before opening a new appointment
 * on the same day.
 */
using System.Collections.Specialized;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.MenuBar.List
{
    public class MenuBarListVM : DialogVMBase
    {
        protected IModel mModel;

        public List<MenuBarListCalendarItemVM> calendarItems = new List<MenuBarListCalendarItemVM>();
      
        public AppDate Date { get; private set; }

        /// <summary>
        /// Compared with AppDate.Today on each read, so TitleColor follows the current day.
        /// </summary>
        public bool IsToday
        {
            get
            {
                return Date == AppDate.Today;
            }
        }

        public List<MenuBarListCalendarItemVM> CalendarItems
        {
            get
            {
                return calendarItems;
            }
            set
            {
                // Each rebuild replaces the whole list through SetProperty rather than editing it
                // in place.
                SetProperty(ref calendarItems, value);
            }
        }

        public MenuBarListVM(AppDate date)
        {
            Date = date;
            // Uses the .NET custom format: full weekday name, day number without padding, then
            // full month name.
            Title = date.ToString("dddd d MMMM");

            mModel = XDependencyService.Get<XCalendarApp.Model.IModel>();
            // Both subscriptions keep this dialog reachable from the model until Dispose removes
            // them.
            mModel.ModelUpdated += mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;

            UpdateCalendarItems();
        }

        public Color TitleColor
        {
            get
            {
                if (!IsToday)
                    return Color.White;
                return ThemeController.Instance.SignalColor;
            }
        }

        public void OnAddCommand()
        {
            // Closes this dialog first, then opens the new-appointment view at noon on Date.
            CloseDialog();

            var calendarItemVMBuilder = new CalendarItemVMBuilder();
            calendarItemVMBuilder.ShowNewAppointment(false,Date.ToAppDateTime().AddHours(12));
        }
        private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
        {
            UpdateCalendarItems();
        }

        void ViewedCalendarTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCalendarItems();
        }

        private void UpdateCalendarItems()
        {
            try
            {
                UpdateDays();
            }
            catch (Exception ex)
            {
                // Any failure while querying or building rows goes to the fatal handler.
                // CalendarItems keeps its previous list, because it is only assigned once building
                // finishes.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void UpdateDays()
        {
            CalendarItems = BuildCalendarItems(Date, Date.AddDays(1));
        }

        private List<MenuBarListCalendarItemVM> BuildCalendarItems(AppDate dtStart, AppDate dtEnd)
        {
            var items = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(dtStart, dtEnd)).ToList();

            // Earlier starts come first. For equal starts the later end comes first, so longer
            // entries lead.
            items = items.OrderBy(a=>a.AppStartDateTime).ThenByDescending(a=>a.AppEndDateTime).ToList();

            List<MenuBarListCalendarItemVM> calendarItems = new List<MenuBarListCalendarItemVM>();

            foreach (var item in items)
            {
                var appStartDateTime = item.AppStartDateTime;
                var appEndDateTime = item.AppEndDateTime;

                //Override start/end datetime for this day of event is starting or ending today
                if (appStartDateTime < dtStart) appStartDateTime = dtStart.ToAppDateTime();
                // Example: an entry from 22:00 the previous day to 02:00 today is clipped to start
                // at midnight, so its row covers only today's part, midnight to 02:00.
                if (appEndDateTime > dtEnd) appEndDateTime = dtEnd.ToAppDateTime();

                var calendarItem = new MenuBarListCalendarItemVM()
                {
                    UniqueModelID = item.UniqueModelID,
                    Text = item.Subject,
                    TimeAndLocation = item.Location,
                    Color = XCalendarApp.ViewModels.Colors.CategoryColors.GetColor(item.CategoryID),
                    RsvpStatus = item.RsvpStatus
                };

                // Only a clipped span of exactly 24 hours keeps the bare location. Every other
                // span, including a multi-day entry that starts or ends within this day, gets its
                // start and end times in front of the location.
                if ((appEndDateTime - appStartDateTime).TotalSeconds != 86400) // allow all-day appointments to inlcude location
                {
                    calendarItem.TimeAndLocation = String.Format("{0} - {1} {2}", appStartDateTime.ToTimeFormatH(), appEndDateTime.ToTimeFormatH(), item.Location);
                }

                calendarItems.Add(calendarItem);
            }
            // The flags are set by comparing each row by reference with the first and last
            // elements. An empty list sets nothing.
            foreach(var calendarItem in calendarItems)
            {
                if (calendarItem == calendarItems.First())
                    calendarItem.First = true;
                if (calendarItem == calendarItems.Last())
                    calendarItem.Last = true;
            }
               
            return calendarItems;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Runs only when disposing, and removes the same handlers the constructor added.
                mModel.ModelUpdated -= mModel_ModelUpdated;
                mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
            }
            base.Dispose(disposing);
        }
    }
}
