/*
 * Acts as the root view model of the main screen. It builds and shows the month, week, day, year,
 * list, search or invites content view, keeps the shared current date, and stores the last and
 * startup view types in app settings. The constructor registers the object as the static Instance
 * and wires handlers for sync-finished, theme-change and excluded-category events. It also starts
 * a timer whose callback detects a new day or a changed preferred time zone and rebuilds the views
 * on the GUI thread. Sync results become message dialogs through Show, and the icon, filter and
 * background colours follow ThemeController and the window size.
 */
using XCalendarApp.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ViewModels.Views.DayView;
using BraneLin.Apps.Common.Timers;
using XCalendarApp.ViewModels.Views.ListView;
using XCalendarApp.ViewModels.Views.MonthView;
using XCalendarApp.ViewModels.Views.SearchView;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.SyncMessages;
using BraneLin.Apps.Common.Threading;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.WeekView.Settings;
using XCalendarApp.ViewModels.Views.YearView;
using XCalendarApp.ViewModels.Views.InvitesView;
using XCalendarApp.ViewModels.Views;
using XCalendarApp.Model;
using XCalendarApp.Model.Settings;
using XCalendarApp.ApplicationControl.Data;
using SyncFinishedEventArgs = XCalendarApp.ApplicationControl.Data.SyncFinishedEventArgs;
using PrideTia.Apps.Model.Domain.Sync;
using XCalendarApp.Model.Data.SyncResults;
using PrideTia.Apps.Common;
using BraneLin.Apps.Common.Launching;
using System.ComponentModel;
using XCalendarApp.ViewModels.Themes;
using System.Collections.Specialized;
using BraneLin.Apps.Common.Settings;
using XCalendarApp.Queries.Invites;

namespace XCalendarApp.ViewModels.Main;

public class MainVM : VMBase
{
    /// <summary>
    /// Width and height hold the last size passed to OnSizeChanged, so a change of background
    /// picture type can reload the picture for that size; both stay zero until the first size
    /// arrives.
    /// </summary>
    private int width;
    private int height;
    private string backgroundPicture;
    private Color backgroundColor;
    private Color iconColor;
    private int todayIconNumber;
    /// <summary>
    /// Holds the day last seen by the interval check; CheckNewDay compares it with AppDate.Today to
    /// notice the date rolling over, and its Day feeds TodayIconNumber.
    /// </summary>
    private AppDate currentCheckDate = AppDate.Today;
    private readonly IAppSettings _settings;
    private Color filterColor;

    #region visible members

    /// <summary>
    /// Set in the constructor, so it points to the most recently constructed MainVM.
    /// </summary>
    public static MainVM Instance { get; private set; }

    public MenuVM Menu { get; private set; }

    public string BackgroundPicture
    {
        get { return backgroundPicture; }
        set { SetProperty(ref backgroundPicture, value); }
    }

    public Color BackgroundColor
    {
        get { return backgroundColor; }
        set { SetProperty(ref backgroundColor, value); }
    }

    public Color IconColor
    {
        get { return iconColor; }
        set { SetProperty(ref iconColor, value); }
    }

    public int TodayIconNumber
    {
        get { return todayIconNumber; }
        set { SetProperty(ref todayIconNumber, value); }
    }

    public Color FilterIconColor
    {
        get { return filterColor; }
        set { SetProperty(ref filterColor, value); }
    }

    public SyncProgressVM SyncProgressView { get; private set; }

    public bool ShowAddCalendarItemOptions { get; internal set; }

    #endregion

    public MainVM()
        : base()
    {
        // Assigned first because LastContentViewType, read two lines below for the menu, reads
        // through _settings.
        _settings = XDependencyService.Get<IAppSettings>();
        Instance = this;
        Menu = new MenuVM(this, LastContentViewType);
        SyncProgressView = new SyncProgressVM();

        XDependencyService.Get<SyncManager>().SyncFinished += Instance_SyncFinished;

        // Every content view built by BuildView opens at CurrentDate, which starts at today.
        this.CurrentDate = AppDate.Today;

        // The interval check runs on each tick of this timer, and the check methods queue their
        // view updates to the GUI thread themselves.
        checkIntervalTimer = XDependencyService.Get<ITimers>().Start(5, intervalCheck);

        IconColor = ThemeController.Instance.GetHeaderTextXColor();
        BackgroundColor = ThemeController.Instance.BackgroundColor;

        // On the 17th of a month, for example, the today icon shows 17.
        this.TodayIconNumber = currentCheckDate.Day;

        SetFilterIconColor();

        ThemeController.Instance.PropertyChanged += ThemeController_PropertyChanged;

        XDependencyService.Get<ViewSettings>().ExcludedCategories.CollectionChanged += ExcludedCategories_CollectionChanged;
    }

    private void ExcludedCategories_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        SetFilterIconColor();
    }

    private void SetFilterIconColor()
    {
        var viewSettings = XDependencyService.Get<ViewSettings>();
        // A non-empty exclusion list means a filter is active: with two excluded categories, for
        // example, the icon uses SignalColor, and with none it uses the header text colour like
        // the other icons.
        FilterIconColor = viewSettings.ExcludedCategories.Count > 0 ?
            ThemeController.Instance.SignalColor
            :
            XCalendarApp.ViewModels.Themes.ThemeController.Instance.GetHeaderTextXColor();
    }

    private void ThemeController_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only these four theme properties affect this view model, and other property names are
        // ignored; a background picture type change reloads the picture using the stored width and
        // height.
        switch (e.PropertyName)
        {
            case nameof(ThemeController.BackgroundPictureType):
                SetBackgroundPicture(width, height);
                break;
            // The header colour also drives the filter icon when no filter is active, so both
            // colours are refreshed.
            case nameof(ThemeController.HeaderTextColor):
                IconColor = XCalendarApp.ViewModels.Themes.ThemeController.Instance.GetHeaderTextXColor();
                SetFilterIconColor();
                break;
            case nameof(ThemeController.SignalColor):
                SetFilterIconColor();
                break;
            case nameof(ThemeController.BackgroundColor):
                BackgroundColor = XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundColor;
                break;
        }
    }

    /// <summary>
    /// Success shows nothing; general errors, reauthentication and cancellation show a
    /// SyncMessageVM for the code; account errors show the collected errors only if at least one
    /// account reports Errors.
    /// </summary>
    private void Instance_SyncFinished(object sender, SyncFinishedEventArgs e)
    {
        try
        {
            AllSyncResults allSyncResults = e.Value;
            switch (allSyncResults.AllSyncResultCode)
            {
                case SyncResultCode.Succes:
                    break;
                case SyncResultCode.GeneralErrors:
                    {
                        Show(new SyncMessageVM(allSyncResults.AllSyncResultCode));
                        break;
                    }
                case SyncResultCode.AccountErrors:
                    {
                        // The cast expects every sub-result to be an AccountSyncResult; any other
                        // type throws into the catch below.
                        bool containError = allSyncResults.SubSyncResults.Any(
                            (r) => ((AccountSyncResult)r).AccountSyncResultCode == AccountSyncResultCode.Errors
                        );
                        if (containError)
                        {
                            Show(new SyncErrorMessageVM(allSyncResults.AllErrors.ToList()));
                        }
                        break;
                    }
                case SyncResultCode.NeedReauthenticate:
                    Show(new SyncMessageVM(allSyncResults.AllSyncResultCode));
                    break;
                case SyncResultCode.Cancelled:
                    {
                        Show(new SyncMessageVM(allSyncResults.AllSyncResultCode));
                        break;
                    }
            }
            // Runs for every result code, including success, so one sync can raise several
            // dialogs: one per account with an AuthorizationError, in addition to the message
            // chosen above.
            foreach (AccountSyncResult accountSyncResult in allSyncResults.SubSyncResults)
            {
                if (accountSyncResult.AccountSyncResultCode.Equals(AccountSyncResultCode.AuthorizationError))
                {
                    Show(new AccountErrorMessageVM(accountSyncResult.Account));
                }
            }
        }
        catch (Exception x)
        {
            // Any exception while handling results, including a failed cast, goes to the fatal
            // handler.
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(x);
        }
    }

    #region controlling

    #region navigation

    public ContentViewType LastContentViewType
    {
        // When no value has been saved, Month is returned; the setter stores the enum as its int
        // value.
        get { return _settings.GetSetting<ContentViewType>("LastContentViewType", ContentViewType.Month); }
        set { _settings.SetSetting("LastContentViewType", (int)value); }
    }

    public ContentViewType? StartupContentViewType
    {
        // Null means no fixed startup view, so OnShowStartupViewCommand falls back to the last
        // view shown.
        get { return (ContentViewType?)_settings.GetSetting("StartupContentViewType", (int?)null); }
        set { _settings.SetSetting("StartupContentViewType", (int?)value); }
    }

    public void OnShowStartupViewCommand()
    {
        IMainContentView view = BuildView(StartupContentViewType ?? LastContentViewType);
        ShowContentView(view);
    }

    /// <summary>
    /// Navigates to a specific content and optional date.
    /// If no date is sent CurrentDate will be used
    /// </summary>
    /// <param name="contentViewType"></param>
    /// <param name="newDate"></param>
    internal void NavigateToView(ContentViewType contentViewType, AppDate? newDate = null)
    {
        CurrentDate = newDate ?? CurrentDate;
        var vm = BuildView(contentViewType);
        this.ShowContentView(vm);
    }

    internal IMainContentView BuildView(ContentViewType contentViewType)
    {
        // Week is resolved further by DefaultWeekViewType: Columns8 uses the WeekView model, the
        // two sub-row and sub-column layouts use WeekView2, and any other value throws
        // NotImplementedException. Search and Invites ignore CurrentDate, and an unlisted view
        // type throws ArgumentException.
        IMainContentView vm = contentViewType switch
        {
            ContentViewType.Month => new MonthsVM(CurrentDate),
            ContentViewType.Week => WeekViewSettings.Instance.DefaultWeekViewType switch
            {
                WeekViewType.Columns8 => new Views.WeekView.WeeksVM(CurrentDate),
                WeekViewType.RowsWithSubColumns or WeekViewType.ColumnsWithSubRows => new Views.WeekView2.WeeksVM(CurrentDate),
                var type => throw new NotImplementedException($"Unknown weekviewtype {type}"),
            },
            ContentViewType.Day => new DaysVM(CurrentDate),
            ContentViewType.Year => new YearsVM(CurrentDate),
            ContentViewType.List => new ListVM(CurrentDate),
            ContentViewType.Search => new SearchVM(),
            ContentViewType.Invites => new InvitesVM(),
            _ => throw new ArgumentException(),
        };
        return vm;
    }

    internal void ShowContentView(IMainContentView vm)
    {
        // The view is shown first, then becomes the target of date requests, is saved as the last
        // view and is selected in the menu.
        Show(vm);
        CurrentContentView = vm;
        LastContentViewType = vm.CurrentView;
        Menu.SetSelectedViewType(vm.CurrentView);
        // Each shown view pushes its date changes into CurrentDate, so the next view built opens
        // on the date the user last scrolled to.
        vm.CurrentDateChanged += (AppDate newDate) => CurrentDate = newDate;

        if (vm.CurrentView == ContentViewType.Week && DeviceInfo.GetOSType() != BraneLin.Apps.Common.Platform.OSType.Android)
        {
            // The flag is set before the dialog is shown, so the layout question appears only on
            // the first week visit and is not asked again.
            if (!WeekViewSettings.Instance.DefaultWeekViewSelected)
            {
                //not suppported on android yet so don't display dialog here
                WeekViewSettings.Instance.DefaultWeekViewSelected = true;
                Show(new SelectWeekViewTypeDialogVM(null));
            }
        }
    }

    #endregion

    #region commands

    internal void RequestNavigateToDate(AppDate date)
    {
        // Needs a content view to have been shown, because CurrentContentView stays null until the
        // first ShowContentView.
        CurrentContentView.RequestNavigateToDate(date);
    }

    public void OnAddAppointmentCommand()
    {
        // The new appointment starts 12 hours after CurrentDate converted to an AppDateTime.
        AppDateTime newDate = CurrentDate.ToAppDateTime().AddHours(12);
        new CalendarItemVMBuilder().ShowNewAppointment(false, newDate);
    }

    /// <summary>
    /// Being async void, the method catches every error itself and passes it to the non-fatal
    /// handler. If the task app is installed and confirmed, its add-task URI for the current date
    /// is opened; otherwise the user is asked to install it.
    /// </summary>
    public async void OnAddTaskCommand()
    {
        try
        {
            if (await Installations.IsOneTaskInstalled())
            {
                if (await OneTaskUtil.AskForOneTaskConfiguration())
                {
                    string url = XUri.CreateAddNewTaskUri(CurrentDate.DateTime).ToString();
                    await XDependencyService.Get<IAppLauncher>().OpenUrl(url);
                }
            }
            else
            {
                await OneTaskUtil.AskForOneTaskInstallation();
            }
        }
        catch (Exception x)
        {
            GlobalExceptionHandler.HandleUnexpectedError(x);
        }
    }

    public void OnFilterCommand()
    {
        Show(new FilterVM());
    }

    public void OnTodayCommand()
    {
        // Navigation is requested even when CurrentDate is already today, so the view still
        // scrolls back to today.
        if (AppDate.Today != CurrentDate)
        {
            CurrentDate = AppDate.Today;
        }
        CurrentContentView.RequestNavigateToDate(CurrentDate);
    }

    internal void GoToDate(AppDate date, TimeSpan? duration)
    {
        // Without a duration the last view type is kept; with one, the view is chosen from its
        // length.
        var contentViewType = LastContentViewType;
        if (duration != null)
        {
            contentViewType = GetViewFromDuration(duration.Value);
        }

        NavigateToView(contentViewType, date);
    }

    /// <summary>
    /// Returns the appropriate contentViewType according to duration
    /// </summary>
    /// <param name="duration"></param>
    /// <returns></returns>
    private ContentViewType GetViewFromDuration(TimeSpan duration)
    {
        // The comparisons are strict: 8 days gives Month, exactly 7 days or 3 days gives Week, and
        // exactly 1 day or less gives Day.
        if (duration > TimeSpan.FromDays(7))
        {
            return ContentViewType.Month;
        }
        else if (duration > TimeSpan.FromDays(1))
        {
            return ContentViewType.Week;
        }
        else
        {
            return ContentViewType.Day;
        }
    }

    public void ResetViews()
    {
        // Clears ApplicationDates and the menu state, then rebuilds the last view type at
        // CurrentDate, discarding the old view model.
        ApplicationDates.Reset();
        Menu.Reset();
        IMainContentView vm = BuildView(LastContentViewType);
        ShowContentView(vm);
    }

    #endregion

    #region date and timzone check

    private IDisposable checkIntervalTimer { get; set; }

    /// <summary>
    /// called on timer. Check if date changed or timezone changed and reset view if necessary
    /// </summary>
    /// 
    private void intervalCheck()
    {
        CheckNewDay();
        CheckNewTimezone();
    }

    /// <summary>
    /// currentCheckDate is updated before the GUI work is queued, so later ticks don't queue
    /// another reset for the same day; the queued work reads the new day for the icon.
    /// </summary>
    private void CheckNewDay()
    {
        if (currentCheckDate != AppDate.Today)
        {
            currentCheckDate = AppDate.Today;
            ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
            {
                this.ResetViews();
                this.TodayIconNumber = currentCheckDate.Day;
            });
        }
    }

    private void CheckNewTimezone()
    {
        XTimeZone newPreferedTimezone = AppTimeZone.Instance.GetPreferredTimeZone();
        // Time zones are compared by DallaLinId, not by reference.
        if (AppTimeZone.Instance.Current.DallaLinId != newPreferedTimezone.DallaLinId)
        {
            //There is a new prefered timezone. 
            AppTimeZone.Instance.SetAppTimeZone(newPreferedTimezone);

            //Update the scheduler in case some local times were inconsistent because of the timezone change.
            XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();

            // The rebuild comes after the app time zone has been switched, so the new views are
            // laid out in the new zone.
            ThreadHelper.RunAsyncOnGuiThreadNoWait(() => this.ResetViews());
        }
    }

    #endregion

    #region current content view

    /// <summary>
    /// Null until ShowContentView first runs.
    /// </summary>
    private IMainContentView CurrentContentView { get; set; }

    #endregion

    #region current visible date

    /// <summary>
    /// The date shared across views; content views update it through their CurrentDateChanged
    /// events.
    /// </summary>
    private AppDate CurrentDate { get; set; }

    #endregion

    #region window sizing
    private void SetBackgroundPicture(int width, int height)
    {
        BackgroundPicture = XCalendarApp.ViewModels.Themes.ThemeController.Instance.GetBackgroundPictureResource(width, height);
    }

    public void OnSizeChanged(int width, int height)
    {
        // Repeated calls with the same size, such as 800 by 600 twice, don't reload the background
        // picture.
        if (width != this.width || height != this.height)
        {
            this.width = width;
            this.height = height;
            SetBackgroundPicture(width, height);
        }
    }
    #endregion
    #endregion
}
