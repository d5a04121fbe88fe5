/*
 * Shared base for dialogs that either connect a new account or reconnect an existing one. A
 * non-null reconnectAccount selects reconnect mode, and the constructor and both helpers branch on
 * IsReconnect. The static factory asks AccountFactory for the type's authorization mode and builds
 * the matching concrete dialog, awaiting Init on the OAuth ones before returning. Subclasses call
 * CreateOrReconnectAccount once they hold security info. Creation then moves on to
 * SetupAccountDialogVM, while reconnect updates the credentials, starts a sync and closes every
 * dialog.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
	public abstract class ConnectAccountDialogBaseVM : DialogVMBase
	{
		public AccountType AccountType { get; private set; }
		/// <summary>
		/// Null means a new account is being created. Otherwise this is the account whose
		/// authorization is being renewed.
		/// </summary>
		protected IAccount reconnectAccount;
		public string AccountTitle { get; private set; }
		public string AccountDescription { get; private set; }
		protected bool IsReconnect
		{
			get
			{
				return reconnectAccount != null;
			}
		}

		public ConnectAccountDialogBaseVM(AccountType accountType, IAccount reconnectAccount)
		{
			AccountType = accountType;
			this.reconnectAccount = reconnectAccount;
			if (IsReconnect == false)
			{
				Title = Localizer.GetString("ConnectAccountDialogTitle", accountType);
				AccountTitle = AccountTypeFormatter.AccountTypeTitle(accountType);
				AccountDescription = AccountTypeFormatter.AccountTypeDescription(accountType);
			}
			else
			{
				Title = Localizer.GetString("ReconnectAccountDialogTitle");
				AccountTitle = reconnectAccount.AccountDescription;
				AccountDescription = reconnectAccount.ProviderAccountEMail;
			}
		}
		protected async Task CreateOrReconnectAccount(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
		{
			if (IsReconnect == false)
			{
				// The newly created account is handed straight to the setup dialog, with true as
				// its second argument.
				ContinueAfterAccountCreation(await CalendarApplication.Instance.AccountFactory.CreateAccount(AccountType,
					accountSecurityInfo, accountOptions));
			}
			else
			{
				// StartSync is reached only after UpdateSecurityInfo has completed. If the update
				// throws, no sync starts and the dialogs stay open.
				await reconnectAccount.UpdateSecurityInfo(accountSecurityInfo);
				CalendarApplication.Instance.SyncManager.StartSync(new SyncParam(SyncReason.UserAction)
				{
					AccountToSync = reconnectAccount,
				});
				CloseAllDialogs();
			}
		}
		private void ContinueAfterAccountCreation(ICalendarAccount account)
		{
			Show(new SetupAccountDialogVM(account, true));
		}
		/// <summary>
		/// Both messages include ex.Message. Create mode also includes the account type, while
		/// reconnect mode does not.
		/// </summary>
		protected string GetConnectErrorString(Exception ex)
		{
			string text;
			if (IsReconnect)
			{
				text = Localizer.GetString("ErrorUpdatingAccountAuthorization", ex.Message);
			}
			else
			{
				text = Localizer.GetString("ErrorAddingAccount", AccountType, ex.Message);
			}
			return text;
		}

		public static async Task<DialogVMBase> CreateConnectAccountDialogVM(AccountType accountType, IAccount reconnectAccount)
		{
			var authorizationMode = await CalendarApplication.Instance.AccountFactory.GetAuthorizationMode(accountType);
			DialogVMBase dialog = null;

			// OAuth and OAuthWebView differ only in the third constructor argument (false vs
			// true). The three CalDav modes differ only in the two boolean arguments: (false,
			// false), (true, false) and (true, true). Any unlisted mode throws a not-implemented
			// exception.
			switch (authorizationMode)
			{
				case AccountAuthorizationMode.OAuth:
					{
						var vm = new ConnectOAuthAccountDialogVM(accountType, reconnectAccount, false);
						// Init is awaited before the dialog is returned, so callers receive an
						// initialized dialog, and any exception from Init propagates to the
						// caller.
						await vm.Init();
						dialog = vm;
						break;
					}
				case AccountAuthorizationMode.OAuthWebView:
					{
						var vm = new ConnectOAuthAccountDialogVM(accountType, reconnectAccount, true);
						await vm.Init();
						dialog = vm;
						break;
					}
				case AccountAuthorizationMode.UserPassword:
					// Unlike the other branches, the user/password and URL dialogs are not given
					// the account type.
					dialog = new ConnectExchangeAccountDialogVM(reconnectAccount);
					break;
				case AccountAuthorizationMode.Url:
					dialog = new ConnectWebCalAccountDialogVM(reconnectAccount, null);
					break;
				case AccountAuthorizationMode.CalDavUserPassword:
					dialog = new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, false, false);
					break;
				case AccountAuthorizationMode.CalDavUrlUserPassword:
					dialog = new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, true, false);
					break;
				case AccountAuthorizationMode.CalDavUrlAppPassword:
					dialog = new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, true, true);
					break;
				case AccountAuthorizationMode.Plugin:
					dialog = new SingleSignOnAccountDialogVM(accountType, reconnectAccount);
					break;
				default:
					throw ExceptionCreator.CreateNotImplementedException("CreateConnectAccountDialogVM");
			}
			return dialog;
		}
	}
}
