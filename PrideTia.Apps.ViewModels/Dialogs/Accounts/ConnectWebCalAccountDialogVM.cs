/*
 * Connects or reconnects a WebCal account from a server URL the user enters. A new connection
 * starts with fresh security info holding the optional server URL, while a reconnect uses the
 * existing account's security info. OnConnectCommand stores the URL and starts a connect that
 * rejects empty input, shows busy while the base class creates or reconnects the account, and puts
 * any connect error into StatusText rather than closing.
 */
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts;

public class ConnectWebCalAccountDialogVM : ConnectAccountDialogBaseVM
{
    private string statusText;

    public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

    public string StatusText
    {
        get => statusText;
        protected set => SetProperty(ref statusText, value);
    }

    public ConnectWebCalAccountDialogVM(IBaseAccount reconnectAccount, String serverUrl = null) : base(AccountType.WebCal, reconnectAccount)
    {
        Title = Localizer.GetString("EnterAccountDetails");
        if (IsReconnect == false)
        {
            AccountSecurityInfo = new AccountSecurityInfo();
            AccountSecurityInfo.ServerUrl = serverUrl;
        }
        else
        {
            AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
        }
    }

    /// <summary>
    /// Returns before the connection finishes, since the work runs in an async void method.
    /// </summary>
    public void OnConnectCommand(string server)
    {
        AccountSecurityInfo.ServerUrl = server;
        ConnectWebCalAccount();
    }

    /// <summary>
    /// async void: errors that escape Connect go to the fatal handler.
    /// </summary>
    private async void ConnectWebCalAccount()
    {
        try
        {
            if (VerifyUserInput() == false)
            {
                StatusText = Localizer.GetString("Dialog_InvalidUserInput");
                return;
            }

            await Connect();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private bool VerifyUserInput()
    {
        // Only checks that a URL was given; its format is not checked here.
        return String.IsNullOrEmpty(AccountSecurityInfo.ServerUrl) == false;
    }

    private async Task Connect()
    {
        try
        {
            try
            {
                StatusText = "";
                IsBusy = true;

                await CreateOrReconnectAccount(AccountSecurityInfo);
            }
            finally
            {
                // Clears busy on success and failure alike, before any error text is set.
                IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("Error (re)connecting WebCal account", ex);
            StatusText = GetConnectErrorString(ex);
        }
    }

    /// <summary>
    /// Nested type whose text is always one day, using the localized unit word.
    /// </summary>
    public class SyncVM
    {
        public string FormattedValue
        {
            get
            {
                return "1 " + Localizer.GetString("Day");
            }
        }
    }
}
