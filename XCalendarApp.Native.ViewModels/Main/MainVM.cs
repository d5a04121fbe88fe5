/*
 * Main screen view model that owns the menu and sync progress view models, builds and shows the
 * calendar content view for a chosen view type, and keeps the shared CurrentDate that views report
 * back. The constructor stores itself in the static Instance, subscribes to sync results, theme
 * changes and the excluded-category list, and starts a repeating timer. Timer ticks check for a
 * new day or a new preferred time zone and, when one occurs, rebuild the views on the GUI thread.
 * Sync results become message dialogs, and the last shown view type is persisted in application
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timers;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using BraneLin.Licenses;
using XCalendarApp.ViewModel.ViewModels.SyncProgressView;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.ViewModels.Dialogs.Permission;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.DayView;
using XCalendarApp.Native.ViewModels.ListView;
using XCalendarApp.Native.ViewModels.Messages;
using XCalendarApp.Native.ViewModels.MonthView;
using XCalendarApp.Native.ViewModels.SearchView;
using XCalendarApp.Native.ViewModels.Views.WeekView.Settings;
using WVM = XCalendarApp.Native.ViewModels.WeekView;
using WV2 = XCalendarApp.Native.ViewModels.Views.WeekView2;
using XCalendarApp.Native.ViewModels.InvitesView;
using XCalendarApp.Native.ViewModels.Views.YearView;
using XCalendarApp.Native.ViewModels.AppMessages;

namespace XCalendarApp.Native.ViewModels.Main
{
    public class MainVM : VMBase
    {
        /// <summary>
        /// Last size passed to OnSizeChanged; zero until the first call, and reused when the
        /// background picture type changes.
        /// </summary>
        private int width;
        private int height;
        private string backgroundPicture;
        private XColor backgroundColor;
        private XColor iconColor;
        private int todayIconNumber;
        private XColor filterColor;

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created MainVM.
        /// </summary>
        public static MainVM Instance { get; private set; }

        public MenuVM Menu { get; private set; }
        public SyncProgressVM SyncProgressView { get; private set; }

        /// <summary>
        /// Date the content views are built around; updated by navigation, the Today command and
        /// each shown view's CurrentDateChanged event.
        /// </summary>
        private AppDate CurrentDate { get; set; }

        private IMainContentView CurrentContentView { get; set; }

        private IDisposable checkIntervalTimer { get; set; }
        /// <summary>
        /// Day last seen by the timer check, kept apart from CurrentDate, which follows navigation;
        /// its Day feeds TodayIconNumber.
        /// </summary>
        private AppDate currentCheckDate = AppDate.Today;

        public string BackgroundPicture
        {
            get
            {
                return backgroundPicture;
            }
            set
            {
                SetProperty(ref backgroundPicture, value);
            }
        }

        public XColor BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
            set
            {
                SetProperty(ref backgroundColor, value);
            }
        }

        public XColor IconColor
        {
            get
            {
                return iconColor;
            }
            set
            {
                SetProperty(ref iconColor, value);
            }
        }

        public int TodayIconNumber
        {
            get
            {
                return todayIconNumber;
            }
            set
            {
                SetProperty(ref todayIconNumber, value);
            }
        }

        public XColor FilterIconColor
        {
            get
            {
                return filterColor;
            }
            set
            {
                SetProperty(ref filterColor, value);
            }
        }

        /// <summary>
        /// The menu is built from the persisted LastContentViewType so the right item is marked.
        /// The timer starts with an interval argument of 5 and calls intervalCheck; TodayIconNumber
        /// takes the day of the month, e.g. 17 on the 17th.
        /// </summary>
        public MainVM() : base()
        {
            Instance = this;
            Menu = new MenuVM(this, LastContentViewType);
            SyncProgressView = new SyncProgressVM();
            CalendarApplication.Instance.SyncManager.SyncFinished += Instance_SyncFinished;
            CurrentDate = AppDate.Today;
            checkIntervalTimer = XDependencyService.Get<IXTimers>().Start(5, intervalCheck);
            IconColor = ThemeController.Instance.GetHeaderTextXColor();
            BackgroundColor = ThemeController.Instance.BackgroundColor;
            TodayIconNumber = currentCheckDate.Day;
            SetFilterIconColor();

            ThemeController.Instance.PropertyChanged += ThemeController_PropertyChanged;
            CalendarApplication.Instance.GetViewSettings().ExcludedCategories.CollectionChanged += ExcludedCategories_CollectionChanged;
        }

        private void ExcludedCategories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetFilterIconColor();
        }

        /// <summary>
        /// Signal colour while at least one category is excluded, header text colour otherwise;
        /// e.g. one excluded category gives SignalColor.
        /// </summary>
        private void SetFilterIconColor()
        {

            ViewSettings viewSettings = CalendarApplication.Instance.GetViewSettings();
            FilterIconColor = viewSettings.ExcludedCategories.Count > 0 ?
            ThemeController.Instance.SignalColor : ThemeController.Instance.GetHeaderTextXColor();
        }

        /// <summary>
        /// Only these four theme properties are handled. A header colour change also recolours the
        /// filter icon, because its unfiltered colour is the header text colour.
        /// </summary>
        private void ThemeController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ThemeController.BackgroundPictureType):
                    // Uses the last stored size, which is zero if OnSizeChanged has not run yet.
                    SetBackgroundPicture(width, height);
                    break;
                case nameof(ThemeController.HeaderTextColor):
                    IconColor = ThemeController.Instance.GetHeaderTextXColor();
                    SetFilterIconColor();
                    break;
                case nameof(ThemeController.SignalColor):
                    SetFilterIconColor();
                    break;
                case nameof(ThemeController.BackgroundColor):
                    BackgroundColor = ThemeController.Instance.BackgroundColor;
                    break;
            }
        }

        /// <summary>
        /// Pre-sync, unexpected and cancelled results show one SyncMessageVM. AccountFailed shows
        /// SyncErrorMessageVM only if some account result is Failed. Success shows nothing from the
        /// switch.
        /// </summary>
        private void Instance_SyncFinished(object sender, Model.SyncFinishedEventArgs e)
        {
            try
            {
                AllSyncResults allSyncResults = e.Value;
                switch (allSyncResults.AllSyncResultCode)
                {
                    case AllSyncResultCode.PreSyncError:
                    case AllSyncResultCode.UnexpectedError:
                    case AllSyncResultCode.Cancelled:
                        Show(new SyncMessageVM(allSyncResults.AllSyncResultCode));
                        break;
                    case AllSyncResultCode.AccountFailed:
                        // Each sub-result is cast to AccountSyncResult; one of another type throws
                        // InvalidCastException, which lands in the fatal handler below.
                        if (allSyncResults.SubSyncResults.Any(r => ((AccountSyncResult)r).AccountSyncResultCode == AccountSyncResultCode.Failed))
                        {
                            Show(new SyncErrorMessageVM(allSyncResults));
                        }
                        break;
                    case AllSyncResultCode.Success:
                        break;
                    default:
                        break;
                }

                // Runs for every result code, so skipped accounts are reported even after a
                // successful sync, one dialog per account.
                foreach (SyncResult syncResult in allSyncResults.SubSyncResults)
                {
                    AccountSyncResult accountSyncResult = (AccountSyncResult)syncResult;
                    if (accountSyncResult.AccountSyncResultCode == AccountSyncResultCode.Skipped)
                    {
                        Show(new AccountErrorMessageVM(accountSyncResult.Account));
                    }
                }
            }
            catch(Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Defaults to Month when nothing is stored; the setter stores the enum as an int.
        /// </summary>
        public ContentViewType LastContentViewType
        {
            get
            {
                ContentViewType result = ApplicationSettings.Instance.GetSetting<ContentViewType>("LastContentViewType", ContentViewType.Month);
                return result;
            }
            set
            {
                ApplicationSettings.Instance.SetSetting("LastContentViewType", (int)value);
            }
        }

        /// <summary>
        /// Null means no fixed startup view, in which case OnShowStartupViewCommand falls back to
        /// LastContentViewType.
        /// </summary>
        public ContentViewType? StartupContentViewType
        {
            get
            {
                int? result = ApplicationSettings.Instance.GetSetting<int?>("StartupContentViewType", null);
                return (ContentViewType?)(int?)result;
            }
            set
            {
                ApplicationSettings.Instance.SetSetting<int?>("StartupContentViewType", (int?)value);
            }
        }

        public void OnShowStartupViewCommand()
        {
            IMainContentView newVM = BuildView(StartupContentViewType ?? LastContentViewType);
            ShowContentView(newVM);
        }

        internal void NavigateToView(ContentViewType contentViewType, AppDate? newDate = null)
        {
            // A null newDate keeps CurrentDate, so switching views without a date stays on the
            // current date.
            CurrentDate = newDate ?? CurrentDate;
            IMainContentView newVM = BuildView(contentViewType);
            ShowContentView(newVM);
        }

        /// <summary>
        /// Builds a new view model for the type around CurrentDate; Search and Invites take no
        /// date. For Week, the stored DefaultWeekViewType picks TimeGrid to WVM.WeeksVM, and
        /// Schedule or ThreeDay to WV2.WeeksVM. An unknown week type throws NotImplementedException
        /// and an unknown content type throws ArgumentException.
        /// </summary>
        internal IMainContentView BuildView(ContentViewType contentViewType)
        {
            IMainContentView newVM;
            switch (contentViewType)
            {
                case ContentViewType.Month:
                    newVM = new MonthsVM(CurrentDate);
                    break;
                case ContentViewType.Week:
                    WeekViewType weekViewType = WeekViewSettings.Instance.DefaultWeekViewType;
                    switch (weekViewType)
                    {
                        case WeekViewType.TimeGrid:
                            newVM = new WVM.WeeksVM(CurrentDate);
                            break;
                        case WeekViewType.Schedule:
                        case WeekViewType.ThreeDay:
                            newVM = new WV2.WeeksVM(CurrentDate);
                            break;
                        default:
                            throw new NotImplementedException(string.Format("Unknown weekviewtype {0}", weekViewType));
                    }
                    break;
                case ContentViewType.Day:
                    newVM = new DaysVM(CurrentDate);
                    break;
                case ContentViewType.Year:
                    newVM = new YearsVM(CurrentDate);
                    break;
                case ContentViewType.List:
                    newVM = new ListVM(CurrentDate);
                    break;
                case ContentViewType.Search:
                    newVM = new SearchVM();
                    break;
                case ContentViewType.Invites:
                    newVM = new InvitesVM();
                    break;
                default:
                    throw new ArgumentException();
            }
            return newVM;
        }

        /// <summary>
        /// The view's CurrentDateChanged handler writes back to CurrentDate, so the next built view
        /// opens on the date the user last reached.
        /// </summary>
        internal void ShowContentView(IMainContentView vm)
        {
            Show(vm);
            CurrentContentView = vm;
            LastContentViewType = vm.CurrentView;
            Menu.SetSelectedViewType(vm.CurrentView);
            vm.CurrentDateChanged += (AppDate newDate) =>
            {
                CurrentDate = newDate;
            };

            // The first time a week view is shown on a non-UWP OS, the flag is set before the
            // dialog opens, so the week view type prompt appears only once.
            if (vm.CurrentView == ContentViewType.Week
                && DeviceInfo.GetOSType() != OSType.UWP
                && !WeekViewSettings.Instance.DefaultWeekViewSelected)
            {
                WeekViewSettings.Instance.DefaultWeekViewSelected = true;
                Show(new SelectWeekViewTypeDialogVM(null));
            }
        }

        public void OnAddAppointmentCommand()
        {
            // Start is 12 hours after CurrentDate converted to a date-time, so a new appointment
            // lands on the displayed date.
            AppDateTime now = CurrentDate.ToAppDateTime().AddHours(12);
            CalendarItemVMBuilder builder = new CalendarItemVMBuilder();
            builder.ShowNewAppointment(startDate: now);
        }

        public void OnFilterCommand()
        {
            Show(new FilterVM());
        }

        /// <summary>
        /// Moves CurrentDate to today if needed, then asks the current view to navigate to it on
        /// every press. Needs a view shown by ShowContentView first.
        /// </summary>
        public void OnTodayCommand()
        {
            if (AppDate.Today != CurrentDate)
            {
                CurrentDate = AppDate.Today;
            }
            CurrentContentView.RequestNavigateToDate(CurrentDate);
        }

        internal void RequestNavigateToDate(AppDate date)
        {
            CurrentContentView.RequestNavigateToDate(date);
        }

        /// <summary>
        /// A given duration picks the view type through GetViewFromDuration; without one the last
        /// view type is kept. The date replaces CurrentDate before the view is built.
        /// </summary>
        internal void GoToDate(AppDate date, TimeSpan? duration)
        {
            ContentViewType contentViewType = LastContentViewType;
            if (duration != null)
            {
                contentViewType = GetViewFromDuration(duration.Value);
            }
            NavigateToView(contentViewType, date);
        }

        /// <summary>
        /// Strict comparisons: 8 days gives Month, exactly 7 or 3 days give Week, exactly 1 day or
        /// less gives Day.
        /// </summary>
        private ContentViewType GetViewFromDuration(TimeSpan duration)
        {
            if (duration > TimeSpan.FromDays(7))
            {
                return ContentViewType.Month;
            }
            if (duration > TimeSpan.FromDays(1))
            {
                return ContentViewType.Week;
            }
            return ContentViewType.Day;
        }

        /// <summary>
        /// ApplicationDates and the menu are reset first, then the last view type is rebuilt around
        /// CurrentDate and shown.
        /// </summary>
        public void ResetViews()
        {
            ApplicationDates.Reset();
            Menu.Reset();
            IMainContentView newVM = BuildView(LastContentViewType);
            ShowContentView(newVM);
        }

        /// <summary>
        /// Runs on each timer tick; the checks run off the GUI thread and post only their view
        /// rebuilds to it.
        /// </summary>
        private void intervalCheck()
        {
            CheckNewDay();
            CheckNewTimezone();
        }

        private void CheckNewDay()
        {
            // currentCheckDate is updated before the rebuild is posted, so later ticks on the same
            // day post nothing; e.g. going from the 31st to the 1st changes the icon from 31 to 1.
            if (currentCheckDate != AppDate.Today)
            {
                currentCheckDate = AppDate.Today;
                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                {
                    ResetViews();
                    TodayIconNumber = currentCheckDate.Day;
                });
            }
        }

        private void CheckNewTimezone()
        {
            XTimeZone timeZone = AppTimeZone.Instance.GetPreferredTimeZone();
            // Compared by DallaLinId. The app zone and scheduling are switched on the timer
            // thread before the views are rebuilt on the GUI thread.
            if (AppTimeZone.Instance.Current.DallaLinId != timeZone.DallaLinId)
            {
                AppTimeZone.Instance.SetAppTimeZone(timeZone);
                CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                {
                    ResetViews();
                });
            }
        }

        void SetBackgroundPicture(int width, int height)
        {
            BackgroundPicture = ThemeController.Instance.GetBackgroundPictureResource(width, height);
        }

        /// <summary>
        /// Ignores calls with an unchanged size, so the picture is looked up only when width or
        /// height changes.
        /// </summary>
        public void OnSizeChanged(int width, int height)
        {
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
                SetBackgroundPicture(width, height);
            }
        }
    }
}
