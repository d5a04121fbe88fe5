/*
 * Collects user name, password and, for some providers, a server URL for CalDAV-style accounts,
 * then hands them to the shared create-or-reconnect step. The constructor sets provider-specific
 * placeholder and status texts and either starts a fresh AccountSecurityInfo or uses the one of
 * the account being reconnected. OnConnectCommand copies the entered values into that object and
 * runs ConnectAccount, which checks for empty fields and then the iCloud app-password format.
 * Connect then trims the values, completes the server URL per provider, builds CalDAV options only
 * when advanced options are allowed, and calls CreateOrReconnectAccount. Failures become a status
 * text and, depending on the provider, a prompt that can open the help page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public class ConnectCaldavAccountDialogVM : ConnectAccountDialogBaseVM
    {
        private List<ServerUrlTypeVM> serverUrlTypes;
        private string statusText;
        private bool showAdvancedButton;
        private bool showAdvancedFields;

        /// <summary>
        /// Built once on first access and then cached, with one localized entry for auto-detect and
        /// one for a fully qualified URL.
        /// </summary>
        public List<ServerUrlTypeVM> ServerUrlTypes => serverUrlTypes ??= new List<ServerUrlTypeVM> {
            new() {Name = Localizer.GetString("UrlAutoDetect"), Value = ServerUrlType.AutoDetect},
            new()  {Name = Localizer.GetString("UrlFullyQualified"), Value = ServerUrlType.FullyQualified}
        };

        /// <summary>
        /// Bound by the view; its Value goes into CaldavAccountOptions when connecting with
        /// advanced options.
        /// </summary>
        public ServerUrlTypeVM SelectedServerUrlType { get; set; }
        public bool WriteTimeZones { get; set; }

        public AccountSecurityInfo AccountSecurityInfo { get; protected set; }
        public bool AskServerUrl { get; protected set; }

        public string StatusText
        {
            get => statusText;
            protected set => SetProperty(ref statusText, value);
        }

        /// <summary>
        /// Fixed at construction; decides whether Connect builds a CaldavAccountOptions or passes
        /// null.
        /// </summary>
        bool advancedOptionsAllowed { get; set; }

        public bool ShowAdvancedButton
        {
            get => showAdvancedButton;
            protected set => SetProperty(ref showAdvancedButton, value);
        }

        public bool ShowAdvancedFields
        {
            get => showAdvancedFields;
            protected set => SetProperty(ref showAdvancedFields, value);
        }

        public string UserNamePlaceholderText { get; private set; }
        public string PasswordPlaceholderText { get; private set; }
        public string ServerPlaceholderText { get; private set; }
        public bool ShowPassword { get; private set; }

        public ConnectCaldavAccountDialogVM(AccountType accountType, IBaseAccount reconnectAccount, bool askServerUrl, bool advancedOptionsAllowed) : base(accountType, reconnectAccount)
        {
            AskServerUrl = askServerUrl;
            this.advancedOptionsAllowed = advancedOptionsAllowed;
            // The advanced button is offered only for new accounts in an options-enabled mode,
            // never on reconnect.
            ShowAdvancedButton = advancedOptionsAllowed && reconnectAccount == null;
            // Defaults to auto-detect; Single relies on ServerUrlTypes holding exactly one
            // AutoDetect entry and would throw otherwise.
            SelectedServerUrlType = ServerUrlTypes.Single(s => s.Value == ServerUrlType.AutoDetect);

            Title = Localizer.GetString("EnterAccountDetails");

            UserNamePlaceholderText = Localizer.GetString("txtUserName");
            PasswordPlaceholderText = Localizer.GetString("txtPassword");
            ServerPlaceholderText = Localizer.GetString("txtServer");

            // Spezielle Texte für bestimmte Provider setzen
            switch (accountType)
            {
                // The password rule is put into StatusText up front, before any connect attempt.
                case AccountType.iCloud:
                    UserNamePlaceholderText = Localizer.GetString("iCloud_AppleID");
                    PasswordPlaceholderText = Localizer.GetString("iCloudPasswordPlaceholder");
                    StatusText = Localizer.GetString("iCloud_PasswordPolicy");
                    ShowPassword = true; // When logging into iCloud, do not hide the password field
                    break;

                case AccountType.OwnCloud:
                    // The self-hosted types hint that scheme and port may be given; Connect fills
                    // in defaults when they are left out.
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;

                case AccountType.Nextcloud:
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;

                case AccountType.Synology:
                    UserNamePlaceholderText = "username";
                    ServerPlaceholderText = "http(s)://servername:portnumber";
                    break;

                // These hosted providers only change the user-name hint and keep the localized
                // server placeholder.
                case AccountType.Yahoo:
                    UserNamePlaceholderText = "username@yahoo.com";
                    break;

                case AccountType.GMX:
                    UserNamePlaceholderText = "username@gmx.com";
                    break;

                case AccountType.MailboxOrg:
                    UserNamePlaceholderText = "username@mailbox.org";
                    break;

                // Types without a case here get a full URL with a path as the server hint.
                default:
                    ServerPlaceholderText = "https://servername.org/path/";
                    break;
            }

            // A new account starts with empty credentials; on reconnect the existing account's
            // AccountSecurityInfo is used, and the entered values are written into it.
            if (!IsReconnect)
                AccountSecurityInfo = new AccountSecurityInfo();
            else
            {
                AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
            }
        }

        public void OnHelpCommand()
        {
            // Resolves the help service on every call and opens the configuration help for this
            // account type; the failure prompts also use it.
            XDependencyService.Get<IAccountHelpInfo>().ShowHelpConfiguring(AccountType);
        }

        public void OnShowAdvancedCommand()
        {
            // The guard makes this a one-way switch: once the fields are shown, the button is
            // hidden and further calls do nothing.
            if (ShowAdvancedButton)
            {
                ShowAdvancedFields = true;
                ShowAdvancedButton = false;
            }
        }

        public void OnConnectCommand(string userName, string password, string server)
        {
            AccountSecurityInfo.UserName = userName;
            AccountSecurityInfo.Password = password;
            // When no server URL is asked for, the server argument is ignored and any stored
            // ServerUrl, such as that of a reconnected account, is kept.
            if (AskServerUrl)
                AccountSecurityInfo.ServerUrl = server;

            ConnectAccount();
        }

        /// <summary>
        /// Async void, so nothing awaits it; validation results go to StatusText and unexpected
        /// errors go to the fatal handler.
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
                // Runs after the emptiness check, which guarantees a non-null password for the
                // iCloud format check.
                if (!VerifyIcloudPassword())
                {
                    StatusText = Localizer.GetString("iCloudApplicationPasswordInvalidFormat");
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
            // The server URL is required only when the dialog asks for it; whitespace-only values
            // pass, since only null or empty is rejected.
            var success = !string.IsNullOrEmpty(AccountSecurityInfo.UserName)
                && !string.IsNullOrEmpty(AccountSecurityInfo.Password) &&
                (!AskServerUrl || !string.IsNullOrEmpty(AccountSecurityInfo.ServerUrl));
            return success;
        }

        private bool VerifyIcloudPassword()
        {
            if (AccountType != AccountType.iCloud)
            {
                return true;
            }
            // Trailing whitespace is ignored for the check; the stored password is replaced only
            // when the 16-character form is reformatted.
            var password = AccountSecurityInfo.Password.TrimEnd();

            // Automatically reformat raw does to match template
            if (password.Length == 16)
            {
                password = password.Substring(0, 4) + "-" + password.Substring(4, 4) + "-" +
                           password.Substring(8, 4) + "-" + password.Substring(12, 4);
                AccountSecurityInfo.Password = password;
            }

            // Check against template
            if (password.Length != 19 ||
               password.ToLowerInvariant() != password ||
               password[4] != '-' || password[9] != '-' || password[14] != '-')
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lets assume the user does not know how to autocomplete the server url
        /// and automatically try to provide the default path.
        /// </summary>
        /// <param name="server">server entered by the user, may not be a format URI but just a DNS name</param>
        /// <param name="defaultScheme">default URI scheme</param>
        /// <param name="defaultPortNumber">default URI port number</param>
        /// <param name="defaultPath">default URI path</param>
        /// <returns></returns>
        private string AutoCompleteUri(string server, string defaultScheme, int defaultPortNumber, string defaultPath)
        {
            // The http test ignores case and also matches https, so an entry with either scheme
            // skips the default scheme and port.
            if (!server.ToLower().StartsWith("http"))
            {
                server = $"{defaultScheme}://{server}:{defaultPortNumber}";
            }

            var uri = new Uri(server);
            if (uri.PathAndQuery == "/")
            {
                server += defaultPath;
            }

            return server;
        }

        /// <summary>
        /// Called only after validation has passed. The inner finally resets IsBusy whether or not
        /// the account call succeeds, and the outer catch turns any failure into a logged error, a
        /// status message and provider-specific help.
        /// </summary>
        private async Task Connect()
        {
            try
            {
                try
                {
                    // Auto-complete required input in case the end user did not know how to correctly configure it
                    AccountSecurityInfo.UserName = AccountSecurityInfo.UserName?.TrimEnd();
                    // The ?. operator keeps a null value null, though validation has already
                    // required non-empty values.
                    AccountSecurityInfo.Password = AccountSecurityInfo.Password?.TrimEnd();
                    if (AskServerUrl)
                    {
                        string server = AccountSecurityInfo.ServerUrl;
                        switch (AccountType)
                        {
                            case AccountType.Synology:
                                server = AutoCompleteUri(server, "https", 5001, "/caldav.php/" + AccountSecurityInfo.UserName);
                                break;

                            case AccountType.Nextcloud:
                                server = AutoCompleteUri(server, "https", 443, "/remote.php/dav/calendars/" + AccountSecurityInfo.UserName);
                                break;

                            case AccountType.OwnCloud:
                                server = AutoCompleteUri(server, "https", 443, "/remote.php/dav/principals/users/" + AccountSecurityInfo.UserName + "/");
                                break;

                            default:
                                if (!server.ToLower().StartsWith("http"))
                                    server = "https://" + server;
                                break;
                        }
                        // The completed URL is written back before the account call, which reads
                        // it from AccountSecurityInfo.
                        AccountSecurityInfo.ServerUrl = server;
                    }
                    // Clears any earlier validation or error text before the attempt.
                    StatusText = "";

                    IsBusy = true;
                    // Without advanced options null is sent, so neither the URL type nor
                    // WriteTimeZones reaches the account call.
                    var accountOptions = !this.advancedOptionsAllowed ? null : new CaldavAccountOptions
                    {
                        ServerUrlType = SelectedServerUrlType.Value,
                        WriteTimeZones = WriteTimeZones,
                    };
                    await CreateOrReconnectAccount(AccountSecurityInfo, accountOptions);
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                try
                {
                    Logger.LogError("Error (re)connecting iCloud account", ex);
                    // GetConnectErrorString gives different wording for adding and for
                    // reconnecting.
                    StatusText = GetConnectErrorString(ex);
                    await ShowAppleAppSpecificPasswordHelp(ex);
                }
                catch (Exception FatalEx)
                {
                    // Only errors raised while reporting the connect failure, such as from the
                    // alert or the help service, arrive here.
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(FatalEx);
                }
            }
        }

        /// <summary>
        /// Chooses the follow-up by provider. iCloud always offers help after a failure and the
        /// self-hosted types get no prompt. Every other type gets a prompt only for an
        /// AccountAuthorizationException with CalDavCalendarDiscoveryDidNotFindServer.
        /// </summary>
        private async Task ShowAppleAppSpecificPasswordHelp(Exception ex)
        {
            switch (AccountType)
            {
                case AccountType.iCloud:
                    // Tracks that the prompt was shown and, separately, whether help was chosen.
                    TrackEvent("AppleAppSpecificPasswordMessge");
                    if (await Alert.ShowQuestion(Localizer.GetString("msgAppleAppSpecificPasswordHelp"), Localizer.GetString("Help"), Localizer.GetString("Info"), Localizer.GetString("btnCancel")))
                    {
                        TrackEvent("AppleAppSpecificPasswordHelpClick");
                        OnHelpCommand();
                    }
                    break;

                case AccountType.OwnCloud:
                case AccountType.Nextcloud:
                case AccountType.Synology:
                    break;

                // GMX has no special handling and shares the check used for every unlisted type.
                case AccountType.GMX:
                default:
                    if (ex is AccountAuthorizationException authEx)
                    {
                        if (authEx.ErrorCode == AccountAuthorizationErrorCode.CalDavCalendarDiscoveryDidNotFindServer)
                        {
                            if (await Alert.ShowQuestion(Localizer.GetString("msgCalDav2FA"), Localizer.GetString("Info"), Localizer.GetString("Help"), Localizer.GetString("btnCancel")))
                            {
                                OnHelpCommand();
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Pairs a localized label with a ServerUrlType value; ToString returns Name, so formatting
        /// the item yields the label.
        /// </summary>
        public class ServerUrlTypeVM
        {
            public string Name { get; set; }
            public ServerUrlType Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
