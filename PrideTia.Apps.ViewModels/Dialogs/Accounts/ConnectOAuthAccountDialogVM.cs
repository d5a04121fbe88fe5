/*
 * Drives an OAuth account connection dialog: Init fetches a sign-in helper for the account type
 * through the mediator, and GetSignInUrl builds the sign-in address from it. Navigation callbacks
 * from the sign-in page feed each finished URL back in; when the helper turns it into a token, the
 * token is wrapped in security info and handed to the base class to create or reconnect the
 * account. Init must complete before GetSignInUrl or any navigation callback, since both use the
 * helper it sets. Failures are logged, tracked and shown in an alert before dialogs close.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.Queries.Accounts;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts;

public class ConnectOAuthAccountDialogVM : ConnectAccountDialogBaseVM
{
    private string statusText;
    private IOAuth2Signin mOAuth;

    public string StatusText
    {
        get => statusText;
        protected set => SetProperty(ref statusText, value);
    }

    public ConnectOAuthAccountDialogVM(AccountType accountType,
        IBaseAccount reconnectAccount, bool oAuthSecure) : base(accountType, reconnectAccount)
    {
        OAuthSecure = oAuthSecure;
    }

    public async Task Init()
    {
        mOAuth = await Mediator.SendAsync<AccountOAuth2SigninQuery, IOAuth2Signin>(new AccountOAuth2SigninQuery(AccountType));
    }

    public string GetSignInUrl()
    {
        // Passes the e-mail of the account being reconnected, or null for a new account.
        return mOAuth.GetSignInUrl(reconnectAccount?.ProviderAccountEMail);
    }
        
    public bool OAuthSecure { get; private set; }

    public void OnNavigationStartedCommand()
    {
        // Shows busy while a page loads; AddAccount clears it again when the finished URL yields
        // no token.
        IsBusy = true;
    }

    public async Task OnNavigationFinishedCommand(string url)
    {
        try
        {
            await AddAccount(url);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }
    }
        
    /// <summary>
    /// Clears busy and tells the user that sign-in continues in an external browser.
    /// </summary>
    public void OnAuthenticationStartedInExternalBrowserCommand()
    {
        IsBusy = false;
        StatusText = XDependencyService.Get<ILocalizer>().GetString("AuthenticationStartedInExternalBrowser");
    }

    /// <summary>
    /// async void, so exceptions cannot reach the caller; they are routed to the fatal handler
    /// instead.
    /// </summary>
    public async void OnNavigationError(string message)
    {
        try
        {
            await Alert.ShowError(message);
            CloseAllDialogs();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
        
    private async Task AddAccount(string url)
    {
        try
        {
            // A null token means this URL gave no token yet; the dialog stays open and stops
            // showing busy.
            OAuth2AccessToken oAuth2AccessToken = await mOAuth.GetOAuthToken(url);

            if (oAuth2AccessToken != null)
            {
                IsBusy = true;

                AccountSecurityInfo m = new AccountSecurityInfo
                {
                    OAuth2AccessToken = oAuth2AccessToken,
                };
                    
                await CreateOrReconnectAccount(m);
            }
            else
            {
                IsBusy = false;
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("Error (re)connecting account", ex);

            String description = $"{AccountType}: {ex.GetType().Name} - {ex.Message}";
            TrackEvent("ConnectOAuthError", description);
                
            String message = GetConnectErrorString(ex);
            await Alert.ShowError(message);

            // A failed new connection closes just this dialog; a failed reconnect closes all
            // dialogs.
            if (IsReconnect == false)
            {
                CloseDialog();
            }
            else
            {
                CloseAllDialogs();
            }
        }
    }
}
