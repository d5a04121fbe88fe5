/*
 * Backs the main navigation menu. It keeps one checked flag per content view type in step with the
 * view the owning MainVM shows, and each view command goes through that MainVM's BuildView and
 * ShowContentView. Badge texts for application messages and unanswered invites are refreshed
 * whenever ApplicationMessages or the model reports a change. The Tasks command hands off to the
 * external task app after install and configuration checks. The filter toggle is kept in settings
 * under "FilterChecked", read once in the constructor and written back on every change.
 */
using XCalendarApp.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ApplicationControl.ApplicationServices;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Model;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels.AppMessages;
using PrideTia.Apps.ViewModels.Dialogs.Info;
using PrideTia.Apps.ViewModels.Dialogs.Messages;
using XCalendarApp.ViewModels.Dialogs.Settings;
using System.ComponentModel;
using XCalendarApp.ViewModels.Themes;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.ViewModels.Dialogs.License;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.Queries.Invites;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.Common;
using BraneLin.Licenses;

namespace XCalendarApp.ViewModels.Main;

public class MenuVM : VMBase
{
    #region Properties

    /// <summary>
    /// ShowContentView on this MainVM calls SetSelectedViewType back, so a view shown from any path
    /// also updates the flags here.
    /// </summary>
    private MainVM mainVM;

    private IModel mModel;

    private bool navMonthChecked;
    public bool NavMonthChecked
    {
        get { return navMonthChecked; }
        set { SetProperty(ref navMonthChecked, value); }
    }

    private bool navWeekChecked;
    public bool NavWeekChecked
    {
        get { return navWeekChecked; }
        set { SetProperty(ref navWeekChecked, value); }
    }

    private bool navDayChecked;
    public bool NavDayChecked
    {
        get { return navDayChecked; }
        set { SetProperty(ref navDayChecked, value); }
    }

    private bool navYearChecked;
    public bool NavYearChecked
    {
        get { return navYearChecked; }
        set { SetProperty(ref navYearChecked, value); }
    }

    private bool navListChecked;
    public bool NavListChecked
    {
        get { return navListChecked; }
        set { SetProperty(ref navListChecked, value); }
    }

    private bool navSearchChecked;
    public bool NavSearchChecked
    {
        get { return navSearchChecked; }
        set { SetProperty(ref navSearchChecked, value); }
    }

    private bool navInvitesChecked;
    public bool NavInvitesChecked
    {
        get { return navInvitesChecked; }
        set { SetProperty(ref navInvitesChecked, value); }
    }

    /// <summary>
    /// Badge counts are held as text so that a zero count can be shown as an empty string rather
    /// than "0".
    /// </summary>
    private string navInvitesBadgeCount;
    public string NavInvitesBadgeCount
    {
        get { return navInvitesBadgeCount; }
        set { SetProperty(ref navInvitesBadgeCount, value); }
    }

    private string navMessagesBadgeCount;
    public string NavMessagesBadgeCount
    {
        get { return navMessagesBadgeCount; }
        set { SetProperty(ref navMessagesBadgeCount, value); }
    }

    /// <summary>
    /// Stays false until the background feature-flag lookup in the constructor finishes.
    /// </summary>
    private bool showTasksMenuItem;
    public bool ShowTasksMenuItem
    {
        get { return showTasksMenuItem; }
        set { SetProperty(ref showTasksMenuItem, value); }
    }

    /// <summary>
    /// Read in the constructor for the stored filter state and written by the FilterChecked setter.
    /// </summary>
    private readonly IAppSettings _settings;

    #endregion

    /// <summary>
    /// Raised at the end of Reset, after any already-created filter has refreshed its items.
    /// </summary>
    public event EventHandler Resetted;

    /// <summary>
    /// Selects the stored view at once so the menu highlights the right item before any view is
    /// shown.
    /// </summary>
    public MenuVM(MainVM mainVM, ContentViewType lastContentViewType)
        : base()
    {
        // _settings must be assigned before the filterChecked read at the end of the constructor.
        _settings = XDependencyService.Get<IAppSettings>();
        this.mainVM = mainVM;
        SetSelectedViewType(lastContentViewType);

        mModel = XDependencyService.Get<IModel>();
        mModel.ModelUpdated += mModel_ModelUpdated;

        ApplicationMessages.Instance.PropertyChanged += ApplicationMessages_PropertyChanged;
        // The initial count is set here because the PropertyChanged handler only reacts to later
        // changes.
        UpdateMessagesBadgeCount();

        // The invites count and task feature flag are loaded in the background; their property
        // changes are raised off the GUI thread.
        ThreadHelper.RunInBackgroundNoWait(async () =>
        {
            try
            {
                // If this query throws, the feature-flag lookup below is skipped, so
                // ShowTasksMenuItem and ShowAddCalendarItemOptions keep their previous values.
                UpdateInvitesBadgeCount();

                var taskfeatureflag = await OneTaskUtil.TaskFeatureFlagEnabled();
                ShowTasksMenuItem = taskfeatureflag;
                // The same flag controls both the Tasks menu item and the add-item options on the
                // main screen.
                mainVM.ShowAddCalendarItemOptions = taskfeatureflag;
            }
            catch (Exception x)
            {
                GlobalExceptionHandler.HandleUnexpectedError(x);
            }
        });

        // The field is assigned directly rather than through the property, so no settings write
        // and no change notification happen at startup. The default is false when nothing is
        // stored.
        filterChecked = _settings.GetSetting("FilterChecked", false);
    }

    private void ApplicationMessages_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        try
        {
            // Changes to any other ApplicationMessages property are ignored.
            if (e.PropertyName == nameof(ApplicationMessages.MessagesCount))
            {
                UpdateMessagesBadgeCount();
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }
    }

    private void UpdateMessagesBadgeCount()
    {
        int messagesCount = ApplicationMessages.Instance.MessagesCount;
        // A count of zero shows no badge text.
        NavMessagesBadgeCount = messagesCount == 0 ? "" : messagesCount.ToString();
    }

    private void mModel_ModelUpdated(object sender, XCalendarApp.Model.Updates.ModelUpdateEventArgs e)
    {
        // The update arguments are not inspected, so every model update triggers a new invites
        // query.
        UpdateInvitesBadgeCount();
    }

    private void UpdateInvitesBadgeCount()
    {
        // The query runs synchronously through the mediator and returns the count as an int.
        int invitesCount = Mediator.Send<InvitesUnansweredCountQuery, int>(new InvitesUnansweredCountQuery());
        // Counts unanswered invites again on every model update.
        NavInvitesBadgeCount = invitesCount == 0 ? "" : invitesCount.ToString();
    }

    /// <summary>
    /// Exactly one nav flag becomes true for a known view type; any other type clears them all.
    /// </summary>
    public void SetSelectedViewType(ContentViewType contentViewType)
    {
        NavMonthChecked = contentViewType == ContentViewType.Month;
        NavWeekChecked = contentViewType == ContentViewType.Week;
        NavDayChecked = contentViewType == ContentViewType.Day;
        NavYearChecked = contentViewType == ContentViewType.Year;
        NavListChecked = contentViewType == ContentViewType.List;
        NavInvitesChecked = contentViewType == ContentViewType.Invites;
        NavSearchChecked = contentViewType == ContentViewType.Search;
    }

    #region commands

    /// <summary>
    /// Through ShowContentView, each view command also stores the chosen type as
    /// LastContentViewType and updates the menu flags.
    /// </summary>
    public void OnShowMonthViewCommand()
    {
        var vm = mainVM.BuildView(ContentViewType.Month);
        mainVM.ShowContentView(vm);
    }

    public void OnShowWeekViewCommand()
    {
        // BuildView throws NotImplementedException when the default week view type is not one it
        // knows.
        var vm = mainVM.BuildView(ContentViewType.Week);
        mainVM.ShowContentView(vm);
    }

    public void OnShowDayViewCommand()
    {
        var vm = mainVM.BuildView(ContentViewType.Day);
        mainVM.ShowContentView(vm);
    }

    public void OnShowYearViewCommand()
    {
        var vm = mainVM.BuildView(ContentViewType.Year);
        mainVM.ShowContentView(vm);
    }

    public void OnShowListViewCommand()
    {
        var vm = mainVM.BuildView(ContentViewType.List);
        mainVM.ShowContentView(vm);
    }

    public void OnShowSearchViewCommand()
    {
        // Search opens only when no premium purchase is needed; otherwise the purchase dialog is
        // shown.
        var licenseService = XDependencyService.Get<IPremiumLicenseService>();
        // The license check runs on every tap, so a purchase made later lets the next tap open
        // Search.
        var purchaseNeeded = licenseService.IsPremiumLicensePurchaseNeeded();
        if (purchaseNeeded)
        {
            Show(new PurchasePremiumDialogVM());
        }
        else
        {
            var vm = mainVM.BuildView(ContentViewType.Search);
            mainVM.ShowContentView(vm);
        }
    }

    public void OnShowInvitesViewCommand()
    {
        var vm = mainVM.BuildView(ContentViewType.Invites);
        mainVM.ShowContentView(vm);
    }

    /// <summary>
    /// Being async void, this command handles its own exceptions, since a caller cannot await it.
    /// If the task app is missing, only the install prompt is shown. If the configuration prompt
    /// returns false, nothing is opened.
    /// </summary>
    public async void OnShowTasksCommand()
    {
        try
        {
            if (await Installations.IsOneTaskInstalled())
            {
                if (await OneTaskUtil.AskForOneTaskConfiguration())
                {
                    // Opens the task app without a date, unlike MainVM.OnAddTaskCommand, which
                    // passes the current date.
                    string url = XUri.CreateOpenTaskAppUri().ToString();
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

    public async void OnShowMessagesCommand()
    {
        try
        {
            // Any failure here goes to the fatal handler, unlike the other commands in this menu.
            await ApplicationMessagesDialogVM.Show(true, false);
        }
        catch (Exception x)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(x);
        }
    }

    public void OnSyncCommand()
    {
        // Only starts the sync; the outcome comes back through SyncManager.SyncFinished, which
        // MainVM handles.
        XDependencyService.Get<SyncManager>().StartSync(new SyncParam(SyncReason.UserRefresh));
    }

    public void OnAccountsCommand()
    {
        Show(AccountSettingsDialogHelper.Create());
    }

    public void OnSettingsCommand()
    {
        Show(new OptionsSettingsDialogVM());
    }

    public void OnInfoCommand()
    {
        Show(new InfoDialogVM());
    }

    /// <summary>
    /// Stays null until Filter is first read, which Reset relies on to skip the refresh.
    /// </summary>
    private FilterVM filter;

    /// <summary>
    /// Created on first use, so Reset only refreshes a filter that has already been opened.
    /// </summary>
    public FilterVM Filter
    {
        get
        {
            if (filter == null)
            {
                filter = new FilterVM();
            }
            return filter;
        }
    }

    private bool filterChecked = false;
    public bool FilterChecked
    {
        get { return filterChecked; }
        set
        {
            SetProperty(ref filterChecked, value);
            // Every assignment is written to settings, even when the value has not changed.
            _settings.SetSetting("FilterChecked", FilterChecked);
        }
    }

    public void OnToggleFilterCommand()
    {
        // Goes through the property setter, so each toggle is both notified and saved to settings.
        FilterChecked = !FilterChecked;
    }

    #endregion

    public void Reset()
    {
        // Runs during MainVM.ResetViews, before the new content view is built.
        filter?.UpdateItems();
        // A new EventArgs instance is passed rather than EventArgs.Empty.
        Resetted?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Read from ThemeController on each access, so the badge colour follows theme changes, but no
    /// change notification is raised for it.
    /// </summary>
    public static Color BadgeColor => ThemeController.Instance.GetSignalColor();
}
