/*
 * Drives the calendar app's start-up and its entry points from outside the app. OnStartup runs
 * dependency, error-handling and application initialisation once, and creates the launch log that
 * later steps append to, so it must run before LoadAccounts. AfterShowMain loads accounts once,
 * starts low-priority background work (sync scheduling, badges, device registration, licensing),
 * and then shows the start-up dialogs in sequence. LoadAccounts releases a semaphore when it
 * finishes, which lets intents that arrive early (OpenStartupIntentAfterStartup) wait until the
 * accounts exist. OpenStartupIntent turns a launch URI into navigation, dialogs or an OAuth
 * callback, and RunSyncInBackground lets a background task start the app and run a single sync.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalDav.iCalendar;
using BraneLin.Licenses;
using BraneLin.Licenses.Config;
using BraneLin.RemoteConfig;
using BraneLin.StartupMessage;
using NeoSmart.Unicode;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.ICal;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.XGui;
using XCalendarApp.Native.XGui.Common;
using XCalendarApp.SQLite;

namespace XCalendarApp.Native.ViewModels
{
    public abstract class AppLifecycleController
    {
        /// <summary>
        /// Created in OnStartup and appended to by LoadAccounts and the background start-up steps,
        /// so those steps depend on OnStartup having run first.
        /// </summary>
        TimeoutLogger mLaunchMessages;
        /// <summary>
        /// One-shot guards: each flag is set before its work begins, so a second call skips the
        /// work even while the first call is still running.
        /// </summary>
        bool onStartupDone;
        bool afterShowMainDone;
        bool loadAccountsDone;
        /// <summary>
        /// Starts at count 0 and is released once by LoadAccounts after accounts load;
        /// WaitForStartupFinished blocks until that release.
        /// </summary>
        SemaphoreSlim startupFinsihed = new SemaphoreSlim(0);
        /// <summary>
        /// Passed to CalendarApplication.Init so the model knows it is running inside the extension
        /// process.
        /// </summary>
        bool isExtensionProcess;
        /// <summary>
        /// Passed to CalendarApplication.LoadAccounts; subclasses can set it before LoadAccounts
        /// runs.
        /// </summary>
        protected bool triggerDbChangedAfterLoadAccounts;

        public abstract void InitializeDependencies();

        public abstract void InitializeErrorHandling();

        public event EventHandler<OAuthUrlEventArgs>? OnOAuthUrl;

        /// <summary>
        /// Resolved from the dependency service on every access rather than cached, so it only
        /// works after InitializeDependencies has run.
        /// </summary>
        protected IXNavigationManager NavigationManager => XDependencyService.Get<IXNavigationManager>();
        protected IXAlertService Alert => XDependencyService.Get<IXAlertService>();

        public AppLifecycleController(bool isExtensionProces = false)
        {
            this.isExtensionProcess = isExtensionProces;
        }

        /// <summary>
        /// Safe to call from several entry points: only the first call initialises, and later calls
        /// just log their source.
        /// </summary>
        public void OnStartup(string startupSource)
        {
            string logText = $"OnStartup from {startupSource}, startup done={onStartupDone}";

            if (!onStartupDone)
            {
                // Set before the initialisers run, so neither a repeat call nor a recursive call
                // can start initialisation twice.
                onStartupDone = true;

                // These four calls run outside the try block, so an exception from them goes to
                // the caller and not to the fatal handler below.
                InitializeDependencies();
                InitializeErrorHandling();
                InitializeApplicationMessages();
                InitializeOSCustom();

                try
                {
                    mLaunchMessages = new TimeoutLogger();
                    mLaunchMessages.AddMessage("Start launch");

                    InitializeApplicationTheme();

                    // Resolving the service here is what creates the GUI dispatcher, as the log
                    // message after it records.
                    XDependencyService.Get<IXApplicationResponsiveness>();
                    mLaunchMessages.AddMessage("InitGuiDispatcher");

                    CalendarApplication.Init(mLaunchMessages, isExtensionProcess);
                    mLaunchMessages.AddMessage("CalendarApplication.Init");

                    Logger.LogInfo(Module.Lifecycle, "Application start: DallaLin");
                }
                catch (Exception e)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                }
            }
            Logger.LogDebug(Module.Lifecycle, logText);
        }

        protected virtual void InitializeApplicationMessages()
        {
        }

        protected virtual void InitializeApplicationTheme()
        {
        }

        protected virtual void InitializeOSCustom()
        {
        }

        /// <summary>
        /// Waits for the release from LoadAccounts and then releases again, putting the count back
        /// to 1, so every later waiter passes straight through. Example: count 0, then LoadAccounts
        /// makes it 1, the first waiter takes it to 0, its own release makes it 1, and the next
        /// waiter finds 1 again.
        /// </summary>
        public async Task WaitForStartupFinished()
        {
            await startupFinsihed.WaitAsync();
            startupFinsihed.Release(1);
        }

        /// <summary>
        /// The first call does the full post-launch sequence; any later call (for example a new
        /// intent while the app is already open) only handles the URI.
        /// </summary>
        public async Task AfterShowMain(XUri xUri)
        {
            Logger.LogDebug(Module.Lifecycle, "AfterShowMain()");

            if (!afterShowMainDone)
            {
                afterShowMainDone = true;

                // Must wait for this, set todayorigin
                await LoadAccounts();

                // No wait:
                ApplicationResponsiveness.RunInBackgroundNoWait(() =>
                {
                    AfterShowMainBackgroundLowPrio();
                }, "AfterShowMain");

                // Incremented before the dialogs run, so CheckFirstStartupDialog sees 1 on the
                // first launch and CheckApplicationMessages sees 2 or more on later ones.
                ApplicationSettings.Instance.ApplicationStartCount++;

                // Not awaited: the dialogs run on their own while AfterShowMain returns.
                ShowStartupDialogs(xUri);
            }
            else
            {
                OpenStartupIntent(xUri);
            }
        }

        /// <summary>
        /// Runs the load on a background thread and can be awaited; repeat calls return at once
        /// without waiting for a load already in progress.
        /// </summary>
        public virtual async Task LoadAccounts()
        {
            if (!loadAccountsDone)
            {
                loadAccountsDone = true;

                await ApplicationResponsiveness.RunInBackground(async () =>
                {
                    await CalendarApplication.Instance.LoadAccounts(triggerDbChangedAfterLoadAccounts);
                    mLaunchMessages.AddMessage("LoadAccounts");

                    // Cleanup for Google contacts keep sync enabled (option removed)
                    if (!ApplicationSettings.Instance.HasDeletedGoogleDeprecatedContacts)
                    {
                        // The flag is set before the loop, so the cleanup is tried only once, even
                        // if deleting contacts fails for one account.
                        ApplicationSettings.Instance.HasDeletedGoogleDeprecatedContacts = true;
                        var calAccounts = CalendarApplication.Instance.GetAccounts();
                        foreach (var cal in calAccounts)
                        {
                            if (cal.AccountType == AccountType.Google)
                            {
                                cal.DeleteContactsForAccount(); // Prevents calendars dissapear in contacts after update 
                            }
                        }
                    }

                    // The last step of the load, so waiters are freed only after accounts are
                    // loaded and the cleanup is done.
                    startupFinsihed.Release(1);
                }, "LoadAccounts");
            }

        }

        /// <summary>
        /// Fire-and-forget steps run in order; an exception stops the remaining steps and is
        /// reported rather than thrown, because this async void method has no caller to receive it.
        /// </summary>
        private async void AfterShowMainBackgroundLowPrio()
        {
            try
            {
                await ApplicationResponsiveness.RunInBackground(() =>
                {
                    CalendarApplication.Instance.BackgroundSyncTaskScheduler.ScheduleSyncTask();
                    mLaunchMessages.AddMessage("ScheduleSyncTask");
                }, "AfterShowMainBackgroundLowPrio");

                await CalendarApplication.Instance.UpdateBadges();
                mLaunchMessages.AddMessage("UpdateBadges");

                mLaunchMessages.AddMessage("RegisterDevice");
                RegisterDevice();

                // Starts an app-start sync without awaiting it; the preload that follows does not
                // wait for the sync.
                CalendarApplication.Instance.SyncManager.StartSync(new SyncParam(SyncReason.AppStart));
                mLaunchMessages.AddMessage("PreloadAccounts");
                await CalendarApplication.Instance.PreloadAccounts();

                // Must be before DailyAnalytics, to prevent 
                var premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
                // Subscribed before the remote config check and the license service start-up, so a
                // grant raised during premiumLicenseService.OnStartup already reaches the handler
                // and shows the dialog.
                premiumLicenseService.PremiumLicenseGranted += AppLifecycleController_PremiumLicenseGranted;

                var remoteConfig = XDependencyService.Get<IRemoteConfig<LicenseConfig>>();
                await remoteConfig.CheckConfig();
                await premiumLicenseService.OnStartup();

                var osType = DeviceInfo.GetOSType();
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.DailyAnalytics, AnalyticsEventAction.Daily_Usage_Type, osType.ToString());
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e);
            }
        }

        /// <summary>
        /// Event handler for a license grant; being async void, it catches its own errors so they
        /// reach the global handler instead of being lost.
        /// </summary>
        private async void AppLifecycleController_PremiumLicenseGranted(object sender, EventArgs e)
        {
            try
            {
                await Task.Delay(500); // Wait for 0.5 seconds, 
                var vm = new PremiumLicenseGrantedMessageVM();
                NavigationManager.Show(vm);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        /// <summary>
        /// Fire-and-forget wrapper: callers don't await it, and a registration failure is reported
        /// instead of thrown.
        /// </summary>
        public async void RegisterDevice()
        {
            try
            {
                await CalendarApplication.Instance.RegisterDevice();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exc);
            }
        }

        /// <summary>
        /// Non-awaitable wrapper around RunSyncInBackground that discards the result and reports
        /// errors.
        /// </summary>
        public async void RunSyncInBackgroundNoWait(string accountProviderID, string calendarProviderID)
        {
            try
            {
                await RunSyncInBackground(accountProviderID, calendarProviderID);
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exc);
            }
        }

        /// <summary>
        /// Entry point usable without the UI: it runs OnStartup itself, returns null with no sync
        /// when the database check fails, and otherwise loads accounts and runs one sync, returning
        /// its result (which may also be null).
        /// </summary>
        public async Task<AllSyncResults?> RunSyncInBackground(string accountProviderID, string calendarProviderID)
        {
            OnStartup("RunSyncInBackground");

            if (!Database.ExistsAndCorrect())
            {
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.BackgroundTask, AnalyticsEventAction.No_Database);
                return null;
            }
            await LoadAccounts();

            Logger.LogDebug(Module.Lifecycle, "SyncTask Synchronise");

            var syncParam = CreateBackgroundSyncParam(accountProviderID, calendarProviderID);

            AllSyncResults? allSyncResult = await CalendarApplication.Instance.SyncManager.Sync(syncParam);

            if (allSyncResult != null)
            {
                Logger.LogDebug(Module.Lifecycle, "SyncTask AllSyncResult: " + allSyncResult.AllSyncResultCode.ToString());
            }

            return allSyncResult;
        }

        /// <summary>
        /// A null account ID means a plain background sync. Otherwise an OpenCalendar sync is
        /// targeted at the account whose provider ID matches; no break is used, so the last
        /// matching calendar wins, and if nothing matches the targets are not set here.
        /// </summary>
        private SyncParam CreateBackgroundSyncParam(string accountProviderID, string calendarProviderID)
        {
            SyncParam syncParam;
            if (accountProviderID == null)
            {
                syncParam = new SyncParam(SyncReason.BackgroundTask);
            }
            else
            {
                syncParam = new SyncParam(SyncReason.OpenCalendar);
                foreach (ICalendarAccount calendarAccount in CalendarApplication.Instance.GetCalendarAccounts())
                {
                    if (calendarAccount.ProviderAccountID == accountProviderID)
                    {
                        syncParam.AccountToSync = calendarAccount;
                        foreach (var calendar in calendarAccount.GetCalendars())
                        {
                            if (calendar.ProviderCalendarID == calendarProviderID)
                            {
                                syncParam.CalendarToSync = calendar;
                            }
                        }
                    }
                }
            }

            return syncParam;
        }

        /// <summary>
        /// A handled intent replaces the start-up dialogs entirely. Otherwise each check is awaited
        /// in turn, so at most one start-up dialog is open at a time, in the order shown.
        /// </summary>
        private async void ShowStartupDialogs(XUri uri)
        {
            if (OpenStartupIntent(uri))
            {
                return;
            }

            await CheckWidgetErrorDialog();

            await CheckNewFeaturesDialog();

            await CheckFirstStartupDialog();

            await CheckNoAccountsDialog();

            await CheckStartupMessage();

            await CheckApplicationMessages();
        }

        private async Task CheckWidgetErrorDialog()
        {
            var settings = ApplicationSettings.Instance;
            string? widgetError = settings.WidgetError;
            if (!string.IsNullOrEmpty(widgetError))
            {
                var vm = new WidgetErrorDialogVM(widgetError);
                await NavigationManager.ShowAndWait(vm);
                // Cleared only after the dialog closes, so if the app ends before the user
                // dismisses it, the error is shown again on the next start.
                settings.WidgetError = "";
            }
        }

        private async Task CheckNewFeaturesDialog()
        {
            var settings = ApplicationSettings.Instance;
            // Compares the version saved last time with the running version, so the dialog appears
            // once for each change of version.
            if (settings.ApplicationSettingsVersion != ApplicationSettings.CurrentAppVersion)
            {
                if (ApplicationSettings.CurrentAppVersion == "2021.0813")
                {
                    // For that one version, the sync intervals are reset: 8 * 60 = 480 minutes for
                    // CalDAV and iCloud, and 24 * 60 = 1440 minutes for webcal.
                    settings.CaldavBackgroundSyncIntervalInMinutes = 8 * 60;
                    settings.ICloudBackgroundSyncIntervalInMinutes = 8 * 60;
                    settings.WebcalBackgroundSyncIntervalInMinutes = 24 * 60;
                }
                var vm = new NewFeaturesDialogVM();
                await NavigationManager.ShowAndWait(vm);
            }
            // Saved whether or not the dialog was shown, so the check does not fire again until
            // the version changes.
            settings.ApplicationSettingsVersion = ApplicationSettings.CurrentAppVersion;
        }

        private async Task CheckFirstStartupDialog()
        {
            if (ApplicationSettings.Instance.ApplicationStartCount == 1)
            {
                var vm = new FirstStartupDialogVM();
                await NavigationManager.ShowAndWait(vm);
            }
        }

        private async Task CheckNoAccountsDialog()
        {
            if (CalendarApplication.Instance.GetAccounts().Count == 0)
            {
                var vm = new ChooseAccountDialogVM();
                await NavigationManager.ShowAndWait(vm);
            }
        }

        private async Task CheckStartupMessage()
        {
            var startupMessageService = XDependencyService.Get<IStartupMessageService>();
            await startupMessageService.ShowIfNecessary();
        }

        private async Task CheckApplicationMessages()
        {
            // Skipped on the first launch, which gets the first-startup dialog instead; the dialog
            // is also skipped when there are no messages.
            if (ApplicationSettings.Instance.ApplicationStartCount > 1) // Second and further runs
            {
                await ApplicationMessagesDialogVM.Show(showDialogWhenEmpty: false, checkLastCheckDate: true);
            }
        }

        /// <summary>
        /// Returns true when the scheme is one this method handles, even if its payload can't be
        /// used (for example an unparsable date), and false for a null URI, a missing scheme or an
        /// unknown scheme. The scheme is lower-cased first, so matching ignores case.
        /// </summary>
        public bool OpenStartupIntent(XUri uri)
        {
            if (uri != null && uri?.Scheme != null)
            {
                Logger.LogDebug(Module.Lifecycle, "OpenStartupIntent: " + uri.ToString());
                switch (uri.Scheme.ToLower())
                {
                    case "biz.branelin.dallalin":
                        // The URI's data is passed on as it is to whoever subscribed to
                        // OnOAuthUrl; nothing is opened here.
                        OnOAuthUrl?.Invoke(this, new OAuthUrlEventArgs(uri.Data));
                        return true;

                    case "biz.branelin.appointment":
                        string? lastSegment = uri.GetLastSegment();
                        if (!string.IsNullOrEmpty(lastSegment))
                        {
                            // A non-empty last path segment is taken as the ID of an existing item
                            // to open.
                            UniqueModelID uniqueModelId = new UniqueModelID(lastSegment);
                            OnOpenAppointment(uniqueModelId);
                        }
                        else
                        {
                            var appointmentStart = AppDateTime.Now;
                            // With no ID, a new appointment is proposed at the next full hour: at
                            // 14:37 the minutes and seconds are dropped to give 14:00, and
                            // AddHours(1) gives 15:00.
                            appointmentStart = new AppDateTime(appointmentStart.Year, appointmentStart.Month, appointmentStart.Day, appointmentStart.Hour, 0, 0).AddHours(1);
                            var builder = new CalendarItemVMBuilder();
                            builder.ShowNewAppointment(false, appointmentStart);
                        }
                        return true; // Return true since app was already open

                    case "biz.branelin.day":
                        if (AppDate.TryParse(uri.GetLastSegment(), out AppDate day))
                        {
                            MainVM.Instance.NavigateToView(ContentViewType.Day, day);
                        }
                        return true;

                    case "biz.branelin.month":
                        if (AppDate.TryParse(uri.GetLastSegment(), out AppDate month))
                        {
                            MainVM.Instance.NavigateToView(ContentViewType.Month, month);
                        }
                        return true;

                    case "biz.branelin.widgetsettings":
                        // Widget settings need the premium license; without it, the purchase
                        // dialog is shown instead.
                        if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
                        {
                            var dialogVM = new PurchasePremiumDialogVM();
                            NavigationManager.Show(dialogVM);
                        }
                        else
                        {
                            var dialogVM = new WidgetSettingsDialogVM();
                            NavigationManager.Show(dialogVM);
                        }
                        return true;
                    case "webcal":
                    case "webcals":
                        // Rebuilds the subscription URL from the scheme and data, so a webcals
                        // link keeps its secure scheme.
                        var AccountDialog = new ConnectWebCalAccountDialogVM(null, uri.Scheme + ":" + uri.Data); ;
                        NavigationManager.Show(AccountDialog);
                        return true;

                    case "ics":
                        OnOpenIcs(uri.Data);
                        return true;

                    case "biz.branelin.open":
                        var contentViewType = MainVM.Instance.StartupContentViewType;
                        if (contentViewType != null)
                        {
                            // Navigates only when the preferred start view differs from the
                            // current one, so an already correct screen is not reloaded.
                            if (MainVM.Instance.LastContentViewType != contentViewType.Value)
                            {
                                MainVM.Instance.NavigateToView(contentViewType.Value);
                            }
                        }
                        return true;

                }
            }
            return false;
        }

        // First show MainVM then do opening intent
        public void OpenStartupIntentAfterStartup(XUri xUri)
        {
            // Hops to a background thread so the wait for account loading never blocks the caller,
            // then returns to the GUI thread to run the intent.
            ApplicationResponsiveness.RunInBackgroundNoWait(() =>
            {
                async void AsyncOpenStartupIntentAfterStartup()
                {
                    await WaitForStartupFinished();
                    ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                    {
                        OpenStartupIntent(xUri);
                    });
                }
                AsyncOpenStartupIntentAfterStartup();
            }, "OpenStartupIntentAfterStartup");
        }

        private void OnOpenAppointment(UniqueModelID uniqueModelId)
        {
            // An ID that resolves to no item does nothing. Only appointments and birthdays get a
            // matching detail view model.
            ICalendarItem? ci = CalendarApplication.Instance.GetCalendarItem(uniqueModelId);
            if (ci != null)
            {
                IDialogVM? dialogVM = null;
                switch (ci.CalendarItemType)
                {
                    case CalendarItemType.Appointment:
                        dialogVM = new Views.AppointmentView.AppointmentVM((IAppointment)ci);
                        break;

                    case CalendarItemType.Birthday:
                        dialogVM = new Views.BirthdayView.BirthdayVM((Birthday)ci);
                        break;

                }
                NavigationManager.Show(dialogVM);
            }
        }

        private async void OnOpenIcs(string data)
        {
            try
            {
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Standard, AnalyticsEventAction.Ics_Open);
                // Parse errors are caught below and reported through the global handler; nothing
                // is opened in that case.
                var calandarCollection = new iCalendarParser().Parse(data);
                // With more than dallalin or event, an error is shown and then only the first
                // event is opened.
                if(calandarCollection.Count > 1 || calandarCollection.Any(c=>c.Events.Count > 1))
                {
                    await Alert.ShowError(Localizer.GetString("MultipleEventsInIcsFileNotSupported"));
                }
                // The null-conditional chain means an empty collection, or a first calendar with
                // no events, opens nothing.
                Event? calendarEvent = calandarCollection?.FirstOrDefault()?.Events.FirstOrDefault();
                if (calendarEvent != null)
                {
                    if (calendarEvent.Recurrences.Count > 0)
                    {
                        await Alert.ShowWarning(Localizer.GetString("RecurrenceInIcsFileNotSupported"));
                    }
                    // The appointment editor is still opened after the recurrence warning.
                    new Views.AppointmentView.CalendarItemVMBuilder().ShowNewAppointment(calendarEvent);
                }
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e);
            }
        }

        public void OnSleep()
        {
        }

        public void OnResume()
        {
        }
    }
}
