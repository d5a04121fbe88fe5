/*
 * Backs a dialog that collects a user name, a password and, optionally, a server URL for
 * connecting a new calendar account or reconnecting an existing one. The constructor picks
 * placeholder texts per account type and seeds the credential holder, either fresh or taken from
 * the account being reconnected. OnConnectCommand copies the entered values into that holder and
 * starts ConnectAccount, which validates them before Connect trims them, completes the server URL
 * for the self-hosted types and passes them to CreateOrReconnectAccount. Validation and connection
 * errors show up through StatusText, and a failed connection also offers a help prompt that can
 * open the support page.
 */
namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    #region Using Directives

    using System;
    using System.Threading.Tasks;
    using XCalendarApp.Common.Analytics;
    using XCalendarApp.Common.ExceptionHandling;
    using XCalendarApp.Common.Localization;
    using XCalendarApp.Common.Logging;
    using XCalendarApp.Common.Utilities;
    using XCalendarApp.Common.Web;
    using XCalendarApp.Model.Settings;
    using XCalendarApp.Model.Data;

    #endregion Using Directives

    public class ConnectUsernamePasswordServerAccountDialogVM : ConnectAccountDialogBaseVM
    {
        #region Fields

        /// <summary>
        /// Backing field for StatusText, so that setting it goes through SetProperty.
        /// </summary>
        private string statusText;

        #endregion Fields

        #region Constructors

        public ConnectUsernamePasswordServerAccountDialogVM(AccountType accountType, IAccount reconnectAccount, bool askServerUrl)
            : base(accountType, reconnectAccount)
        {
            AskServerUrl = askServerUrl;
            Title = Localizer.GetString("EnterAccountDetails");
            UserNamePlaceholderText = Localizer.GetString("txtUserName");
            PasswordPlaceholderText = Localizer.GetString("txtPassword");
            ServerPlaceholderText = Localizer.GetString("txtServer");
            // Generic placeholders are set just above, so each case overrides only what differs.
            // The default case changes only the server placeholder, and only iCloud shows a status
            // hint and a visible password up front.
            switch (accountType)
            {
                case AccountType.iCloud:
                    UserNamePlaceholderText = Localizer.GetString("iCloud_AppleID");
                    PasswordPlaceholderText = Localizer.GetString("iCloudPasswordPlaceholder");
                    StatusText = Localizer.GetString("iCloud_PasswordPolicy");
                    ShowPassword = true;
                    break;
            case AccountType.WebCalDav:
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;
            case AccountType.OwnCloud:
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;
            case AccountType.Nextcloud:
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;
                case AccountType.Yahoo:
                    UserNamePlaceholderText = "username@yahoo.com";
                    break;
                case AccountType.Gmx:
                    UserNamePlaceholderText = "username@gmx.com";
                    break;
                case AccountType.Mailbox:
                    UserNamePlaceholderText = "username@mailbox.org";
                    break;

                default:
                    ServerPlaceholderText = "https://servername.org/path/";
                    break;
            }
            // When reconnecting, the existing account's security info is the object the entered
            // values are written into. A server URL it already holds is kept if AskServerUrl is
            // false.
            if (!IsReconnect)
                AccountSecurityInfo = new AccountSecurityInfo();
            else
                AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
        }

        #endregion Constructors

        #region Properties

        public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

        /// <summary>
        /// When false, the server argument of OnConnectCommand is ignored and no server URL is
        /// required or auto-completed.
        /// </summary>
        public bool AskServerUrl { get; protected set; }

        public string StatusText
        {
            get { return statusText; }
            protected set { SetProperty(ref statusText, value); }
        }

        public string UserNamePlaceholderText { get; private set; }

        public string PasswordPlaceholderText { get; private set; }

        public string ServerPlaceholderText { get; private set; }

        public bool ShowPassword { get; private set; }

        #endregion Properties

        #region IDialogVM Methods

        public void OnHelpCommand()
        {
            // The page name ends in the lowercased AccountType name, so it changes with each
            // account type.
            WebBrowser.OpenUrl("http://www.appsupport.example/support/faq/configuring_" + AccountType.ToString().ToLower());
        }

        public void OnConnectCommand(String userName, String password, String server)
        {
            AccountSecurityInfo.UserName = userName;
            AccountSecurityInfo.Password = password;
            // Without this guard, a server field the dialog never asked for could overwrite a
            // stored URL.
            if (AskServerUrl)
                AccountSecurityInfo.ServerUrl = server;
            ConnectAccount();
        }

        #endregion IDialogVM Methods

        #region Private Methods

        /// <summary>
        /// The order matters: VerifyUserInput guarantees a non-empty password before
        /// VerifyIcloudPassword indexes into it. Connect handles its own connection errors, so this
        /// handler mainly catches failures from validation.
        /// </summary>
        private async void ConnectAccount()
        {
            try
            {
                if (!VerifyUserInput())
                {
                    StatusText = Localizer.GetString("Dialog_InvalidUserInput");
                    return;
                }
                if (!VerifyIcloudPassword())
                {
                    StatusText = Localizer.GetString("iCloudApplicationPasswordInvalidFormat");
                    return;
                }
                await Connect();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private bool VerifyUserInput()
        {
            // All fields must be non-null and non-empty. The server URL counts only when
            // AskServerUrl is true.
            return
                !String.IsNullOrEmpty(AccountSecurityInfo.UserName) &&
                !String.IsNullOrEmpty(AccountSecurityInfo.Password) &&
                (!AskServerUrl || !String.IsNullOrEmpty(AccountSecurityInfo.ServerUrl));
        }

        private bool VerifyIcloudPassword()
        {
            if (AccountType != AccountType.iCloud)
                return true;
            var password = AccountSecurityInfo.Password;
            // Runs before Connect trims, so a trailing space makes the length 20 and fails. A
            // passing value has four lowercase groups of four characters with hyphens at indexes
            // 4, 9 and 14, nineteen characters in all, like abcd-efgh-ijkl-mnop.
            if ((password.Length != 19) ||
                (password.ToLower() != password) ||
                (password[4] != '-') ||
                (password[9] != '-') ||
                (password[14] != '-'))
                return false;
            return true;
        }

        private String AutoCompleteUri(String server, String defaultScheme, Int32 defaultPortNumber, String defaultPath)
        {
            if (!server.ToLower().StartsWith("http"))
                server = String.Format("{0}://{1}:{2}", defaultScheme, server, defaultPortNumber);
            // The default path is appended only when the URI has an empty path and query, which
            // Uri reports as a single slash. A URL that already names a path is left alone. A
            // malformed string makes the Uri constructor throw, and that exception reaches the
            // outer catch in Connect.
            if ((new Uri(server)).PathAndQuery == "/")
                server += defaultPath;
            return server;
        }

        private async Task Connect()
        {
            try
            {
                try
                {
                    // Only trailing whitespace is removed. This happens before the URL step so the
                    // user name embedded in default paths is already trimmed.
                    AccountSecurityInfo.UserName = AccountSecurityInfo.UserName == null ? null : AccountSecurityInfo.UserName.TrimEnd();
                    AccountSecurityInfo.Password = AccountSecurityInfo.Password == null ? null : AccountSecurityInfo.Password.TrimEnd();
                    if (AskServerUrl)
                    {
                        var serverUrl = AccountSecurityInfo.ServerUrl;
                        switch (AccountType)
                        {
                            case AccountType.WebCalDav:
                                // For a bare host, the scheme is https, the port is 5001 and the
                                // path ends in the user name.
                                serverUrl = AutoCompleteUri(serverUrl, "https", 5001, "/caldav.php/" + AccountSecurityInfo.UserName);
                                break;
                            case AccountType.OwnCloud:
                                serverUrl = AutoCompleteUri(serverUrl, "https", 443, "/remote.php/dav/calendars/" + AccountSecurityInfo.UserName);
                                break;
                            case AccountType.Nextcloud:
                                // Unlike the OwnCloud path, this default path ends with a slash.
                                serverUrl = AutoCompleteUri(serverUrl, "https", 443, "/remote.php/dav/principals/users/" + AccountSecurityInfo.UserName + "/");
                                break;

                            default:
                                // Other types only gain an https scheme when none is given. No
                                // port or path is added.
                                if (!serverUrl.ToLower().StartsWith("http"))
                                    serverUrl = "https://" + serverUrl;
                            break;

                        }
                        AccountSecurityInfo.ServerUrl = serverUrl;
                    }
                    // Clears any earlier validation or error message before the attempt.
                    StatusText = "";
                    IsBusy = true;
                    await CreateOrReconnectAccount(AccountSecurityInfo);
                    return;
                }
                finally
                {
                    // Resets the busy flag whether CreateOrReconnectAccount succeeds or throws,
                    // before the outer catch runs.
                    IsBusy = false;
                }
            }
            catch (Exception exc)
            {
                try
                {
                    Logger.LogError("Error (re)connecting iCloud account", exc);
                    // The failure text replaces the status, then the help prompt is awaited.
                    StatusText = GetConnectErrorString(exc);
                    await ShowAppleAppSpecificPasswordHelp();
                }
                catch (Exception exc2)
                {
                    // Errors raised while reporting the failure, such as from the alert, are
                    // treated as fatal.
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc2);
                }
            }
        }

        private async Task ShowAppleAppSpecificPasswordHelp()
        {
            // iCloud also sends analytics events when the prompt appears and when the user accepts
            // it. Other types without a listed case get the generic prompt. WebCalDav, Nextcloud
            // and OwnCloud show no prompt at all.
            switch (AccountType)
            {
                case AccountType.iCloud:
                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Settings, AnalyticsEventAction.iOpenHelpIcloud);
                    if (await Alert.ShowQuestion(Localizer.GetString("msgAppleAppSpecificPasswordHelp"), Localizer.GetString("Help"), Localizer.GetString("Info"), Localizer.GetString("btnCancel")))
                    {
                        DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Settings, AnalyticsEventAction.iOpenHelpIcloudThrougInfoLink);
                        OnHelpCommand();
                    }
                    break;
                case AccountType.Yahoo:
                case AccountType.Gmx:
                default:
                    if (await Alert.ShowQuestion(Localizer.GetString("msgCalDav2FA"), Localizer.GetString("Info"), Localizer.GetString("Help"), Localizer.GetString("btnCancel")))
                        OnHelpCommand();
                    break;
            case AccountType.WebCalDav:
                    break;
                case AccountType.Nextcloud:
                    break;
                case AccountType.OwnCloud:
                    break;
                    // No action
            }
        }

        #endregion Private Methods
    }
}
