/*
 * Runs an OAuth sign-in in a browser view. Init must be awaited first, because it fetches the
 * sign-in object for the account type, and both GetSignInUrl and AddAccount use it. The view
 * reports navigation start, which sets the busy flag, and navigation finish, which passes the URL
 * on for a token. A non-null token is wrapped in new security info and passed to
 * CreateOrReconnectAccount. Connect failures are logged, tracked, shown, and then all dialogs are
 * closed.
 */
using System;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class ConnectOAuthAccountDialogVM : ConnectAccountDialogBaseVM
    {
        public bool OAuthSecure { get; private set; }

        public bool HowToAddFacebookBirthdaysVisible { get; private set; }

        private IOAuth2Signin mOAuth;

        public ConnectOAuthAccountDialogVM(AccountType accountType, IAccount reconnectAccount, bool oAuthSecure)
            : base(accountType, reconnectAccount)
        {
            this.OAuthSecure = oAuthSecure;

            // The Facebook birthdays hint is shown only for Facebook accounts.
            if (accountType == AccountType.Facebook)
            {
                this.HowToAddFacebookBirthdaysVisible = true;
            }
        }


        /// <summary>
        /// mOAuth stays null until this completes.
        /// </summary>
        public async System.Threading.Tasks.Task Init()
        {
            mOAuth = await CalendarApplication.Instance.AccountFactory.GetOAuth2Signin(AccountType);
        }

        public string GetSignInUrl()
        {
            // Passes the reconnect account's e-mail, or null when this is a first connect.
            return mOAuth.GetSignInUrl(reconnectAccount?.ProviderAccountEMail);
        }

        public void OnNavigationStartedCommand()
        {
            IsBusy = true;
        }

        public async System.Threading.Tasks.Task OnNavigationFinishedCommand(string url)
        {
            try
            {
                await AddAccount(url);
            }
            catch (Exception ex)
            {
                // AddAccount handles its own errors, so this catch only sees what escapes that
                // handling, and it uses the non-fatal handler.
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        /// <summary>
        /// async void: the error is shown first, then all dialogs close; a failure in either step
        /// goes to the fatal handler.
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

        private async System.Threading.Tasks.Task AddAccount(string url)
        {

            try
            {
                var accessToken = await mOAuth.GetOAuthToken(url);

                // A null token only clears the busy flag, and no account is created.
                if (accessToken != null)
                {
                    IsBusy = true;

                    var accessInfo = new AccountSecurityInfo()
                    {
                        AccountSecurityStatus = Model.Settings.AccountSecurityStatus.AccepedNoConfiguration,
                        OAuth2AccessToken = accessToken
                    };


                    await CreateOrReconnectAccount(accessInfo, null);
                }
                else
                {
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error (re)connecting account", ex);


                // For example: "Facebook: InvalidOperationException - message", built from account
                // type, exception type name and message.
                string info = string.Format("{0}: {1} - {2}",
                    AccountType, ex.GetType().Name, ex.Message);
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.User,
                    AnalyticsEventAction.AddAccountError, info);

                var err = GetConnectErrorString(ex);

                await Alert.ShowError(err);

                CloseAllDialogs();
            }

        }


        public void OnHowToAddFacebookBirthdaysCommand()
        {
            try
            {
                WebBrowser.OpenUrl(@"https://www.appvendor.example/support/faq/facebook_birthdays");
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
