/*
 * Starts and configures the calendar app. It registers services, initialises the GUI and colours,
 * and loads accounts once. It runs the startup work that follows showing the main view, and runs
 * background syncs for intervals and push notifications. It also handles launch URIs: its own
 * scheme for appointments, days, months, widgets and .ics data, plus webcal links. Account loading
 * is shared state: LoadAccounts runs its body only once per instance, and RunSyncInBackground
 * calls it before every sync so a background launch has accounts ready. Exceptions in
 * fire-and-forget paths go to GlobalExceptionHandler rather than escaping an async void.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Locking;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Threading;
using BraneLin.Licenses;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Common;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Dialogs.License;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common;
using XCalendarApp.Common.CalendarPushNotifications;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.Web;
using XCalendarApp.ICal;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.Model;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Dialogs.Startup;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views;
using XCalendarApp.ViewModels.Views.AppointmentView;
using XCalendarApp.ViewModels.Views.BirthdayView;

namespace XCalendarApp.ViewModels;


public abstract class CalendarAppLifecycleController : PrideTiaAppLifecycleController
{
    /// <summary>
    /// Passed through to CalendarApplicationStarter.LoadAccounts; it must be set before the first
    /// LoadAccounts call, because later calls do nothing.
    /// </summary>
    protected bool triggerDbChangedAfterLoadAccounts = false;

    /// <summary>
    /// Expression-bodied, so every read builds a new options object. Android and ChromeOS share one
    /// feedback target and one support address; any OS not listed falls to the default value.
    /// </summary>
    protected override ApplicationInfoOptions ApplicationInfoOptions => new ApplicationInfoOptions()
    {
        ApplicationName = "DallaLin",

        AppUriScheme = "biz.branelin.dallalin",

        PrimaryAppColor = Color.FromArgb(39, 117, 236),
        PrimaryAppColorDarkMode = Color.FromArgb(111, 163, 255),

        WebsiteUrl = "https://www.calendarapp.example",
        PrivacyPolicyUrl = "https://www.calendarapp.example/calendar/privacy-policy",

        DownloadUrl = "https://www.calendarapp.example/download/store",

        FaqUrl = "https://www.calendarapp.example/support/faq",

        FeedbackUrl = (osType) =>
        {
            switch (osType)
            {
                case OSType.Android:
                case OSType.ChromeOS:
                    return "https://feedback.calendarapp.example/android/ideas";
                case OSType.iOS:
                    return "https://feedback.calendarapp.example/ios/ideas";
                case OSType.MacOS:
                    return "https://feedback.calendarapp.example/macos/ideas";
                default:
                    return "https://feedback.calendarapp.example";
            }
        },

        SupportEMailAddress = (osType) =>
        {
            switch (osType)
            {
                case OSType.Android:
                case OSType.ChromeOS:
                    return "support.android@calendarapp.example";
                case OSType.iOS:
                    return "support.ios@calendarapp.example";
                case OSType.MacOS:
                    return "support.macos@calendarapp.example";
                default:
                    return "support@calendarapp.example";
            }
        },
    };

    protected override string LogFileName => "XCalendarApp.log";

    /// <summary>
    /// Resolved from the dependency service on every access rather than cached in a field.
    /// </summary>
    private CalendarApplicationStarter _calendarApplicationStarter => XDependencyService.Get<CalendarApplicationStarter>();

    protected ApplicationSettings _applicationSettings { get { return XDependencyService.Get<ApplicationSettings>(); } }

    // ensure mutual exclusion between LoadAccounts calls to avoid duplicates
    private AsyncLock _loadAccountsLock = new AsyncLock();
    /// <summary>
    /// Guarded by _loadAccountsLock; once true, LoadAccounts returns without work for the life of
    /// this instance.
    /// </summary>
    private bool loadAccountsDone = false;

    /// <summary>
    /// The widget flag is only forwarded to the base controller.
    /// </summary>
    public CalendarAppLifecycleController(bool isReadWidget) : base(isReadWidget)
    { }

    protected override void ConfigureCoreApplicationServices(IServiceCollection services)
    {
        services.AddQueryHandlers();
        services.AddSQLiteRepository();
        services.AddModels();
    }

    protected override void ConfigureApplicationServices(IServiceCollection services)
    {
        services.AddApplicationControl();
        services.AddCalendarViewModels();
    }

    protected override void InitGuiApplication(TimeoutLogger launchMessages)
    {
        _calendarApplicationStarter.Init(launchMessages);
    }

    protected override void InitColors()
    {
        XDependencyService.Get<Categories>().Init();
    }

    public override async Task LoadAccounts(TimeoutLogger launchMessages)
    {
        // Concurrent callers, such as startup and a background sync arriving together, wait here.
        // Only the first runs the load, and the others return after it finishes.
        using (await _loadAccountsLock.LockAsync())
        {
            if (!loadAccountsDone)
            {
                // Set before the background work starts, so later calls skip the load even if that
                // work throws.
                loadAccountsDone = true;

                await ThreadHelper.RunInBackground(async () =>
                {
                    await _calendarApplicationStarter.LoadAccounts(triggerDbChangedAfterLoadAccounts);
                    launchMessages.AddMessage("LoadAccounts");

                    // One-time cleanup: the setting is flipped before deleting, so the deletion
                    // runs on at most one launch. It only removes contacts from accounts of type
                    // Google.
                    if (!_applicationSettings.HasDeletedGoogleDeprecatedContacts)
                    {
                        _applicationSettings.HasDeletedGoogleDeprecatedContacts = true;
                        foreach (ICalendarAccount account in _mediator.Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()))
                            if (account.AccountType == AccountType.Google)
                                account.DeleteContactsForAccount();
                    }
                }, "LoadAccounts");
            }
        }
    }

    /// <summary>
    /// The order is fixed: schedule the periodic sync task in the background, update badges,
    /// register the device, start the startup sync, then preload accounts. An exception stops the
    /// remaining steps, but the base implementation still runs afterwards.
    /// </summary>
    protected override async void AfterShowMainBackgroundLowPrio(TimeoutLogger launchMessages)
    {
        try
        {
            await ThreadHelper.RunInBackground(() =>
            {
                XDependencyService.Get<XCalendarApp.ApplicationControl.BackgroundTasks.BackgroundSyncTaskScheduler>().ScheduleSyncTask();
                launchMessages.AddMessage("ScheduleSyncTask");
            }, "AfterShowMainBackgroundLowPrio");

            await XDependencyService.Get<BadgeManager>().UpdateBadges();
            launchMessages.AddMessage("UpdateBadges");

            launchMessages.AddMessage("RegisterDevice");
            // RegisterDevice is async void, so this does not wait for registration; its errors are
            // handled inside it.
            RegisterDevice();

            XDependencyService.Get<SyncManager>().StartSync(new SyncParam(SyncReason.Startup));
            launchMessages.AddMessage("PreloadAccounts");
            await _calendarApplicationStarter.PreloadAccounts();
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedError(e);
        }

        base.AfterShowMainBackgroundLowPrio(launchMessages);
    }

    /// <summary>
    /// Fire-and-forget: any failure from the notification server client is routed to the global
    /// handler instead of reaching the caller.
    /// </summary>
    public override async void RegisterDevice()
    {
        try
        {
            await new NotificationServerClient().RegisterDevice();
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedError(e);
        }
    }

    /// <summary>
    /// Wrapper for callers that cannot await. The sync results are discarded and exceptions go to
    /// the global handler.
    /// </summary>
    public async void RunSyncInBackgroundNoWait(string accountProviderID, string calendarProviderID)
    {
        try
        {
            await RunSyncInBackground(accountProviderID, calendarProviderID);
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedError(e);
        }
    }

    /// <summary>
    /// Entry point for background sync. Returns null without syncing when the database is missing
    /// or not correct. Otherwise it ensures accounts are loaded, builds the sync parameters and
    /// returns SyncManager's results, which are logged when non-null.
    /// </summary>
    public async Task<AllSyncResults> RunSyncInBackground(string accountProviderID, string calendarProviderID)
    {
        OnStartup(nameof(RunSyncInBackground));

        if (!XDependencyService.Get<CalendarDatabase>().ExistsAndCorrect())
            return null; // when migration failed there is no database

        // A fresh TimeoutLogger is used because a background launch may not have gone through the
        // GUI startup path.
        await LoadAccounts(new TimeoutLogger());
        Logger.LogDebug(Module.Synchronisation,"SyncTask Synchronise");
        SyncParam syncParam = CreateBackgroundSyncParam(accountProviderID, calendarProviderID);
        AllSyncResults syncResults = await XDependencyService.Get<SyncManager>().Sync(syncParam);
        if (syncResults != null)
            Logger.LogDebug(Module.Synchronisation, "SyncTask AllSyncResult: " + syncResults.AllSyncResultCode);

        return syncResults;
    }

    /// <summary>
    /// A null account ID means an interval sync of everything. Otherwise it is a notification sync,
    /// targeted at the account whose ProviderAccountID matches and, within it, the calendar whose
    /// ProviderCalendarID matches. With no matching account or calendar, that target stays unset.
    /// If several match, the last one in the list wins.
    /// </summary>
    private SyncParam CreateBackgroundSyncParam(string accountProviderID, string calendarProviderID)
    {
        SyncParam syncParam;
        if (accountProviderID == null)
            syncParam = new SyncParam(SyncReason.BackgroundInterval);
        else
        {
            syncParam = new SyncParam(SyncReason.BackgroundNotification);

            foreach (ICalendarAccount account in _mediator.Send<GetCalendarAccountsQuery, List<ICalendarAccount>>(new GetCalendarAccountsQuery()))
                if (account.ProviderAccountID == accountProviderID)
                {
                    syncParam.AccountToSync = account;
                    foreach (ICalendar calendar in account.GetCalendars())
                        if (calendar.ProviderCalendarID == calendarProviderID)
                            syncParam.CalendarToSync = calendar;
                }
        }
        return syncParam;
    }

    protected override async Task CheckFirstStartupDialog()
    {
        // True only on the very first recorded start, so the welcome dialog appears once.
        if (_applicationInfo.ApplicationStartCount == 1)
        {
            FirstStartupDialogVM dialog = new FirstStartupDialogVM();
            await _navigationManager.ShowAndWait(dialog);
        }
    }

    protected override async Task CheckNoAccountsDialog()
    {
        // With no accounts at all the user must pick one first. Only when accounts exist is the
        // IsOneTaskInstalled check made.
        if (_mediator.Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()).Count == 0)
        {
            ChooseAccountDialogVM dialog = await ChooseAccountDialogVM.Create();
            await _navigationManager.ShowAndWait(dialog);
        }
        else if (await PrideTia.Apps.Common.Installations.IsOneTaskInstalled())
            await OneTaskUtil.AskForOneTaskConfiguration();
    }

    protected override async Task CheckDeprecatedMSAccounts()
    {
        // Runs only when at least one account has AccountType.Microsoft.
        if (_mediator.Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()).Any(a => a.AccountType == AccountType.Microsoft))
        {
            ApplicationSettings settings = ApplicationSettings.Instance;
            // The counter is incremented on every check and the dialog shown when it reaches a
            // multiple of 6. From 0, checks 1 to 5 stay silent, check 6 shows it, and check 12
            // shows it again.
            if (++settings.ShowMSDeprecatedAPI % 6 == 0)
            {
                MessageBoxDialogVM dialog = new MessageBoxDialogVM(Localizer.GetString("MicrosoftAccountDeprecatedDescription"), Localizer.GetString("MicrosoftAccountDeprecatedTitle"), Localizer.GetString("btnLearnMore"), Localizer.GetString("btnClose"), () => { VMBase.OpenUrl(DallaLinUrl.FaqUrl); });
                await _navigationManager.ShowAndWait(dialog);
            }
        }
    }

    public override bool OpenStartupIntent(Uri uri)
    {
        // The base controller gets the first chance. This method only handles URIs the base did
        // not claim, and returns false for anything it does not recognise either.
        if (base.OpenStartupIntent(uri))
            return true;

        if (uri != null && uri.Scheme is not null)
        {
            Logger.LogDebug(Module.Startup, "OpenStartupIntent: " + uri.ToString());
            String id;
            // The scheme is compared in lower case, but LocalPath below must match exactly.
            switch (uri.Scheme.ToLower())
            {
                case "biz.branelin.dallalin":
                    switch (uri.LocalPath)
                    {
                        case "/open-appointment":
                            // An empty or missing id breaks out of the switch, so the method
                            // returns false for this path.
                            id = XUri.GetId(uri);
                            if (!String.IsNullOrEmpty(id))
                            {
                                UniqueModelID uniqueModelId = new UniqueModelID(id);
                                OnOpenAppointment(uniqueModelId);
                                return true;
                            }

                            break;
                        case "/add-appointment":
                            AppDateTime now = AppDateTime.Now;
                            // Rounds the current time down to the hour and adds one, so at 14:37
                            // the new appointment starts at 15:00.
                            AppDateTime startTime = new AppDateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0).AddHours(1);
                            CalendarItemVMBuilder ci = new CalendarItemVMBuilder();
                            ci.ShowNewAppointment(false, startTime);
                            return true;
                        case "/open-day":
                            // Returns true even when the day cannot be parsed; the URI is then
                            // consumed without navigating.
                            if (AppDate.TryParse(XUri.GetDay(uri), out AppDate day))
                                MainVM.Instance.NavigateToView(ContentViewType.Day, day);
                            return true;
                        case "/open-month":
                            if (AppDate.TryParse(XUri.GetMonth(uri), out AppDate month))
                                MainVM.Instance.NavigateToView(ContentViewType.Month, month);
                            return true;
                        case "/open-widget-settings":
                            // The widget settings dialog is only reachable when no premium
                            // purchase is needed; otherwise the purchase dialog is shown instead.
                            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
                            {
                                PurchasePremiumDialogVM dialog = new PurchasePremiumDialogVM();
                                _navigationManager.Show(dialog);
                            }
                            else
                            {
                                WidgetSettingsDialogVM dialog = new WidgetSettingsDialogVM();
                                _navigationManager.Show(dialog);
                            }
                            return true;

                        case "/open-app":
                            ContentViewType? startupContentViewType = XCalendarApp.ViewModels.Main.MainVM.Instance.StartupContentViewType;
                            // Navigates only when a startup view is configured and differs from
                            // the view last shown, so reopening from the launcher does not reload
                            // the same view.
                            if (startupContentViewType != null && XCalendarApp.ViewModels.Main.MainVM.Instance.LastContentViewType != (ContentViewType)startupContentViewType)
                                XCalendarApp.ViewModels.Main.MainVM.Instance.NavigateToView((ContentViewType)startupContentViewType);
                            return true;
                        case "/open-ics":
                            string data = XUri.GetData(uri);
                            OnOpenIcs(data);
                            return true;
                    }
                    break;


                case "webcal":
                case "webcals":
                    // The full webcal or webcals URI string is handed to the connect dialog as the
                    // calendar address.
                    ConnectWebCalAccountDialogVM webCalDialog = new ConnectWebCalAccountDialogVM(null, uri.ToString());
                    _navigationManager.Show(webCalDialog);
                    return true;
            }
        }

        return false;
    }

    private void OnOpenAppointment(UniqueModelID uniqueModelId)
    {
        // Appointments and birthdays open as dialogs. A task opens the Url stored in its
        // appointment fields through the app launcher instead of showing a dialog. Any other item
        // type, or an unknown ID, does nothing.
        var iCalendarItem = _mediator.Send<GetCalendarItemQuery, ICalendarItem>(new GetCalendarItemQuery() { UniqueModelID = uniqueModelId });
        if (iCalendarItem != null)
        {
            IDialogVM? dialog = null;
            switch (iCalendarItem.CalendarItemType)
            {
                case CalendarItemType.Appointment:
                    dialog = new AppointmentVM((IAppointment)iCalendarItem);
                    break;
                case CalendarItemType.Birthday:
                    dialog = new BirthdayVM((Birthday)iCalendarItem);
                    break;
                case CalendarItemType.Task:
                    string url = ((IAppointmentFields)(IAppointment)iCalendarItem).Url;
                    XDependencyService.Get<IAppLauncher>().OpenUrl(url);
                    break;
            }
            if (dialog != null)
                _navigationManager.Show(dialog);
        }
    }

    /// <summary>
    /// async void because it is launched from OpenStartupIntent, which returns synchronously. Parse
    /// errors and other failures are sent to the global handler.
    /// </summary>
    private async void OnOpenIcs(string data)
    {
        try
        {
            var icDoc = new iCalendarParser().Parse(data);
            // Only one calendar with at most one event is accepted. Two calendars, or one calendar
            // with two events, produce an error and nothing is opened.
            if (icDoc.Count > 1 || icDoc.Any(c => c.Events.Count > 1))
            {
                await _alert.ShowError(Localizer.GetString("MultipleEventsInIcsFileNotSupported"));
            }
            else
            {
                Event e = icDoc?.FirstOrDefault()?.Events.FirstOrDefault();
                if (e != null)
                {
                    // Recurrence rules are not imported; the user is warned, and the single event
                    // still opens as a new appointment.
                    if (e.Recurrences.Count > 0)
                        await _alert.ShowWarning(Localizer.GetString("RecurrenceInIcsFileNotSupported"));

                    CalendarItemVMBuilder cid = new CalendarItemVMBuilder();
                    cid.ShowNewAppointment(e);
                }
            }
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedError(e);
        }
    }

    public override Task ActivateApp()
    {
        // Only the first TaskApp account is synced when the app resumes.
        IAccount? onedriveAccount = _mediator.Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()).FirstOrDefault(a => a.AccountType == AccountType.TaskApp);
        if (onedriveAccount != null)
            XDependencyService.Get<SyncManager>().StartSync(new SyncParam(SyncReason.UserTaskAddUpdateDelete) { AccountToSync = onedriveAccount });

        return base.ActivateApp();
    }
}
