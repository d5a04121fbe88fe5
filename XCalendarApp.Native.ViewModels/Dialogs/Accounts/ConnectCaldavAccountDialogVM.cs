using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{

	/// <summary>
	/// Provides the CalDAV equivalent to the connection options available in the account settings dialog.
	/// </summary>
	public class ConnectCaldavAccountDialogVM : ConnectAccountDialogBaseVM
	{
		private List<ServerUrlTypeVM> serverUrlTypes;
		/// <summary>
		/// Built once on first read and cached, so every later read returns the same item
		/// instances; the constructor's Single lookup depends on exactly one AutoDetect entry.
		/// </summary>
		public List<ServerUrlTypeVM> ServerUrlTypes
		{
			get
			{
				if (serverUrlTypes == null)
				{
					var list = new List<ServerUrlTypeVM>();
					list.Add(new ServerUrlTypeVM() { Name = Localizer.GetString("UrlAutoDetect"), Value = ServerUrlType.AutoDetect });
					list.Add(new ServerUrlTypeVM() { Name = Localizer.GetString("UrlFullyQualified"), Value = ServerUrlType.FullyQualified });

					serverUrlTypes = list;
				}

				return serverUrlTypes;
			}
		}

		public ServerUrlTypeVM SelectedServerUrlType { get; set; }

		/// <summary>
		/// Determines if the Credentials server requires a third property (Server to Connect to).
		/// </summary>
		public bool AskServerUrl { get; protected set; }

		private string statusText;
		/// <summary>
		/// The status text. Contains status messages about the ongoing connect operation.
		/// </summary>
		public string StatusText
		{
			get
			{
				return statusText;
			}

			protected set
			{
				SetProperty(ref statusText, value);
			}
		}

		private bool advancedOptionsAllowed { get; set; }

		private bool showAdvancedButton;
		/// <summary>
		/// Determines if the user has permission to view the advanced options
		/// </summary>
		public bool ShowAdvancedButton
		{
			get
			{
				return showAdvancedButton;
			}

			protected set
			{
				SetProperty(ref showAdvancedButton, value);
			}
		}

		private bool showAdvancedFields;
		/// <summary>
		/// Determines if the user has visibility of the advanced options
		/// </summary>
		public bool ShowAdvancedFields
		{
			get
			{
				return showAdvancedFields;
			}

			protected set
			{
				SetProperty(ref showAdvancedFields, value);
			}
		}


		/// <summary>
		/// Contains the text to be used as placeholder text with the User Name.
		/// This is mostly e.g. with Yahoo the 'full' user name example of a Yahoo mail address; which is encouraged.
		/// Localized.
		/// </summary>
		public string UserNamePlaceholderText { get; private set; }
		/// <summary>
		/// Contains the text to be used as placeholder text with the Password.
		/// Used with iCloud, which requires an App Specific Password.
		/// Localized.
		/// </summary>
		public string PasswordPlaceholderText { get; private set; }
		/// <summary>
		/// Contains the text to be used as placeholder text with the Server URL.
		/// Mostly used with Providers that require a server like Own Cloud 
		/// Localized.
		/// </summary>
		public string ServerPlaceholderText { get; private set; }

		/// <summary>
		///  Determines if Password is shown
		/// </summary>
		public bool ShowPassword { get; private set; }

		/// <summary>
		/// Indicates if the Write Time Zone with every event information is desired.
		/// </summary>
		public bool WriteTimeZones { get; set; }

		/// <summary>
		/// Contains the credentials of the Calendar Provider.
		/// Bound to the Credential UI.
		/// </summary>
		public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

		/// <summary>
		/// Determines the Account to Connect. 
		/// </summary>
		/// <param name="accountType">The CalDAV or CalDAV HTTP Sync account type to connect..</param>
		/// <param name="reconnectAccount">Determines if the account given is a reconnect account. Set to null for first connect.</param>
		/// <param name="askServerUrl">Determines if the Server Url is required.  Set to true if the CalDAV or CalDAV HTTP Sync account is used..</param>
		public ConnectCaldavAccountDialogVM(AccountType accountType, IAccount reconnectAccount, bool askServerUrl, bool advancedOptionsAllowed)
		: base(accountType, reconnectAccount)
		{

			this.AskServerUrl = askServerUrl;

			this.advancedOptionsAllowed = advancedOptionsAllowed;

			// The advanced button is offered only on a first connect, never when reconnecting an
			// existing account.
			ShowAdvancedButton = advancedOptionsAllowed && reconnectAccount == null;


			// Defaults to auto-detect; Single throws if the list ever holds zero or several
			// AutoDetect entries.
			SelectedServerUrlType = ServerUrlTypes.Single(s => s.Value == ServerUrlType.AutoDetect);

			Title = Localizer.GetString("EnterAccountDetails");
			UserNamePlaceholderText = Localizer.GetString("txtUserName");
			PasswordPlaceholderText = Localizer.GetString("txtPassword");
			ServerPlaceholderText = Localizer.GetString("txtServer");

			// Placeholders default to generic localized texts; each case overrides only what that
			// provider needs, and the default case changes only the server hint.
			switch (accountType)
			{
				case AccountType.Apple_iCloud_Calendar:
					UserNamePlaceholderText = Localizer.GetString("iCloud_AppleID");
					PasswordPlaceholderText = Localizer.GetString("iCloudPasswordPlaceholder");
					// iCloud shows its password policy as the initial status text, so the user
					// sees it before the first attempt.
					StatusText = Localizer.GetString("iCloud_PasswordPolicy");
					ShowPassword = true;
					break;
				case AccountType.FreeCalendaCalDav:
					UserNamePlaceholderText = "username";
					ServerPlaceholderText = "http(s)://servername:portnumber";
					break;
				case AccountType.NextCloud:
					UserNamePlaceholderText = "username";
					ServerPlaceholderText = "http(s)://servername:portnumber";
					break;
				case AccountType.OwnCloud:
					UserNamePlaceholderText = "username";
					ServerPlaceholderText = "http(s)://servername:portnumber";
					break;
				case AccountType.Yahoo_Calendar:
					UserNamePlaceholderText = "username@yahoo.com";
					break;
				case AccountType.GMX_Calendar:
					UserNamePlaceholderText = "username@gmx.com";
					break;
				case AccountType.mailbox_org_Calendar:
					UserNamePlaceholderText = "username@mailbox.org";
					break;
				default:
					ServerPlaceholderText = "https://servername.org/path/";
					break;
			}

			// On reconnect the account's existing security info is edited in place rather than
			// copied, so entered values land on that object even if connecting fails.
			if (!IsReconnect)
			{
				this.AccountSecurityInfo = new AccountSecurityInfo();
			}
			else
			{
				this.AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
			}

		}

		public void OnHelpCommand()
		{

			// The help page name is derived from the enum name, e.g. NextCloud gives
			// "configuring_nextcloud".
			WebBrowser.OpenUrl(@"https://www.appvendor.example/support/faq/configuring_" + this.AccountType.ToString().ToLowerInvariant());

		}

		public void OnShowAdvancedCommand()
		{

			// Switches once from the button to the fields; later calls do nothing because the
			// button is hidden.
			if (this.ShowAdvancedButton)
			{
				this.ShowAdvancedFields = true;
				this.ShowAdvancedButton = false;
			}
		}

		public void OnConnectCommand(string userName, string password, string server)
		{
			AccountSecurityInfo.UserName = userName;
			AccountSecurityInfo.Password = password;

			// The server argument is ignored unless this dialog asks for a server URL.
			if (AskServerUrl)
			{
				AccountSecurityInfo.ServerUrl = server;
			}
			this.ConnectAccount();
		}


		/// <summary>
		/// async void so the UI command can fire it without awaiting; any exception escaping here
		/// is routed to the fatal handler.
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

				// Runs after the empty check, so the password is known to be non-null here.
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
			return (!string.IsNullOrEmpty(AccountSecurityInfo.UserName)
				&& !string.IsNullOrEmpty(AccountSecurityInfo.Password)
				&& (!AskServerUrl || !string.IsNullOrEmpty(AccountSecurityInfo.ServerUrl)));
		}

		/// <summary>
		/// Applies password validation for the iCloud account - only if appropriate.
		/// Apple requires an application password of 16 characters, grouped by four with '-'
		/// Apple requires lower case with - at the designated position
		/// </summary>
		/// <returns>True is validation passes</returns>
		private bool VerifyIcloudPassword()
		{

			if (this.AccountType != AccountType.Apple_iCloud_Calendar)
			{
				return true;
			}

			var appPassword = AccountSecurityInfo.Password.TrimEnd();

			// A 16-character password is taken as entered without dashes and is grouped in place,
			// e.g. "abcdefghijklmnop" becomes "abcd-efgh-ijkl-mnop", and stored back.
			if (appPassword.Length == 16)
			{
				appPassword = appPassword.Substring(0, 4) + "-" + appPassword.Substring(4, 4) + "-" + appPassword.Substring(8, 4) + "-" + appPassword.Substring(12, 4);
				AccountSecurityInfo.Password = appPassword;
			}

			// Accepts only 19 characters with dashes at indexes 4, 9 and 14 and no uppercase
			// letters.
			if (appPassword.Length != 19
				|| appPassword.ToLowerInvariant() != appPassword
				|| appPassword[4] != '-'
				|| appPassword[9] != '-'
				|| appPassword[14] != '-')
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Only adds what is missing: a bare host gets scheme and port, and a URL with an empty
		/// path gets the default path.
		/// </summary>
		private string AutoCompleteUri(string server, string defaultScheme, int defaultPortNumber, string defaultPath)
		{

			// Any input starting with "http" (either case) is left as entered, including its
			// scheme and port.
			if (!server.ToLower().StartsWith("http"))
			{
				server = String.Format("{0}://{1}:{2}", defaultScheme, server, defaultPortNumber);
			}

			// Throws UriFormatException for input that is still not a valid absolute URI;
			// Connect's catch turns that into a status message.
			var uri = new Uri(server);
			if (uri.PathAndQuery == "/")
			{
				server += defaultPath;
			}

			return server;
		}

		/// <summary>
		/// Tries to connect to  (options for) the  account.
		/// </summary>
		private async Task Connect()
		{
			try
			{
				try
				{
					// Trimmed before the URL is built so the user name appended to server paths
					// carries no trailing spaces.
					AccountSecurityInfo.UserName = AccountSecurityInfo.UserName?.TrimEnd();
					AccountSecurityInfo.Password = AccountSecurityInfo.Password?.TrimEnd();

					// If the User requires a Server URL
					if (AskServerUrl)
					{
						var serverUrl = AccountSecurityInfo.ServerUrl;

						switch (AccountType)
						{
							case AccountType.FreeCalendaCalDav:
								//server ex: servername is converted to https://servername:5001/caldav.php/:username
								serverUrl = AutoCompleteUri(serverUrl, "https", 5001, "/caldav.php/" + AccountSecurityInfo.UserName);
								break;
							case AccountType.NextCloud:
								//server ex: servername is converted to https://servername:443/remote.php/dav/calendars/:username
								serverUrl = AutoCompleteUri(serverUrl, "https", 443, "/remote.php/dav/calendars/" + AccountSecurityInfo.UserName);
								break;
							case AccountType.OwnCloud:
								//server ex: servername is converted to https://servername:443/remote.php/dav/principals/users/:username/
								serverUrl = AutoCompleteUri(serverUrl, "https", 443, "/remote.php/dav/principals/users/" + AccountSecurityInfo.UserName + "/");
								break;
							default:
								// Other providers get only a scheme; no port or path is added.
								if (!serverUrl.ToLower().StartsWith("http"))
								{
									serverUrl = "https://" + serverUrl;
								}
								break;
						}
						AccountSecurityInfo.ServerUrl = serverUrl;
					}


					StatusText = "";
					IsBusy = true;

					// Options are passed only when advanced options are allowed; otherwise null is
					// passed.
					await CreateOrReconnectAccount(AccountSecurityInfo
						, advancedOptionsAllowed ?
							new CaldavAccountOptions()
							{
								ServerUrlType = this.SelectedServerUrlType.Value,
								WriteTimeZones = this.WriteTimeZones,
							} : null
						);

				}
				finally
				{
					// Cleared in finally so a failed attempt never leaves the dialog stuck busy.
					IsBusy = false;
				}
			}
			catch (Exception ex)
			{
				try
				{
					Logger.LogError("Error (re)connecting iCloud account", ex);

					StatusText = GetConnectErrorString(ex);

					// Runs after the status text is set, so the error stays visible behind the
					// help question.
					await ShowAppleAppSpecificPasswordHelp(ex);
				}
				catch (Exception e)
				{
					// A failure while reporting the connect error is treated as fatal.
					GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
				}
			}
		}

		/// <summary>
		/// Specific help required with 2Fa and Apple Specific
		/// </summary>
		private async Task ShowAppleAppSpecificPasswordHelp(Exception ex)
		{

			// iCloud always offers help after any failure; self-hosted servers never do; all
			// others only when the error reports too frequent authentication attempts.
			switch (AccountType)
			{
				case AccountType.Apple_iCloud_Calendar:

					DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.User, AnalyticsEventAction.AppleAppSpecificPasswordHelp);

					// Returns true when the "Help" button is chosen, which then opens the
					// provider's help page.
					if (await Alert.ShowQuestion(Localizer.GetString("msgAppleAppSpecificPasswordHelp"), Localizer.GetString("Help"), Localizer.GetString("Info"), Localizer.GetString("btnCancel")))
					{
						DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.User, AnalyticsEventAction.AppleAppSpecificPasswordHelpBrowserOpen);

						this.OnHelpCommand();
					}
					break;

				case AccountType.FreeCalendaCalDav:
				case AccountType.NextCloud:
				case AccountType.OwnCloud:
					break;

				case AccountType.Yahoo_Calendar:
				case AccountType.GMX_Calendar:
				case AccountType.mailbox_org_Calendar:
				default:
					if (ex is AccountAuthorizationException aae && aae.ErrorCode == AccountAuthorizationErrorCode.AuthenticationFrequentAttempts)
					{
						if (await Alert.ShowQuestion(Localizer.GetString("msgCalDav2FA"), Localizer.GetString("Info"), Localizer.GetString("Help"), Localizer.GetString("btnCancel")))
						{
							this.OnHelpCommand();
						}
					}
					break;

			}

		}

		/// <summary>
		/// Represents the documented available server types in the caldav protocol.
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
