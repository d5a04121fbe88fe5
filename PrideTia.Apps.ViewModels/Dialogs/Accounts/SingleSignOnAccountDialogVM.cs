/*
 * Connects or reconnects an account through single sign-on with no user input, starting the
 * attempt from the constructor. After a one-second pause it asks the base class to create or
 * reconnect the account, showing busy meanwhile. On failure the error text goes to StatusText,
 * with sign-on instructions appended for authorization errors, and a flag is raised when the error
 * code says iOS 17 needs an extra permission; a help command opens a support page about that.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts;

public class SingleSignOnAccountDialogVM : ConnectAccountDialogBaseVM
{
    private string statusText;
    private bool _showExtraPermissionRequirediOS17;

    public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

    public string StatusText
    {
        get => statusText;
        protected set => SetProperty(ref statusText, value);
    }

    public bool ShowExtraPermissionRequirediOS17
    {
        get => _showExtraPermissionRequirediOS17;
        protected set => SetProperty(ref _showExtraPermissionRequirediOS17, value);
    }

    public SingleSignOnAccountDialogVM(AccountType accountType, IBaseAccount reconnectAccount) : base(accountType, reconnectAccount)
    {
        Title = Localizer.GetString("SingleSignOn");
        if(IsReconnect == false)
        {
            AccountSecurityInfo = new AccountSecurityInfo();
        }
        else
        {
            AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
        }

        // Fire-and-forget from the constructor, so the object is returned while connecting is
        // still under way.
        Connect();
    }

    private async void Connect()
    {
        try
        {
            try
            {
                // Clears the error state before the attempt.
                ShowExtraPermissionRequirediOS17 = false;
                StatusText = "";
                IsBusy = true;

                await Task.Delay(1000);

                await CreateOrReconnectAccount(AccountSecurityInfo);
            }
            finally
            {
                IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("Error (re)connecting WebCal account", ex);
            StatusText = GetConnectErrorString(ex);

            // Gives null for other exception types, so only authorization failures get the extra
            // instructions and the iOS 17 check.
            AccountAuthorizationException unauthorizedEx = ex as AccountAuthorizationException;
            if (unauthorizedEx != null)
            {
                StatusText = StatusText + Environment.NewLine + Localizer.GetString("SingleSignOnAuthorizationInstructions");
                
                if (unauthorizedEx.ErrorCode == AccountAuthorizationErrorCode.iOS17ExtraPermissionRequired)
                {
                    ShowExtraPermissionRequirediOS17 = true;
                }
            }
        }
    }

    /// <summary>
    /// Opens a fixed support page through the platform app launcher.
    /// </summary>
    public void OnShowHelpExtraPermissionRequirediOS17()
    {
        XDependencyService.Get<BraneLin.Apps.Common.Launching.IAppLauncher>().OpenUrl("https://www.calendar-help.example/support/faq/issue-ios-calendars-missing-after-ios17-upgrade");
    }
}
