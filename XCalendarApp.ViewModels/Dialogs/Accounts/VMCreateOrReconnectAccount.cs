using System;
using System.Threading.Tasks;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Dialogs.Accounts;

/// <summary>
/// Entry point after credentials are obtained: new accounts continue into setup, reconnected
/// accounts get new credentials and a sync.
/// </summary>
public class VMCreateOrReconnectAccount : IVMCreateOrReconnectAccount
{
	// constructor
	//***********************************************************************
	public VMCreateOrReconnectAccount(
			XCalendarApp.ApplicationControl.ApplicationServices.AccountFactory accountFactory,
			SyncManager syncManager,
			PrideTia.Apps.ViewModels.Interfaces.INavigationManager navigationManager)
	{
		_accountFactory = accountFactory;
		_syncManager = syncManager;
		_navigationManager = navigationManager;
	}


	// IVMCreateOrReconnectAccount
	//***********************************************************************
	/// <summary>
	/// Starts creating an account or reconnecting an existing account using the provided account security info.
	/// Reconnect depends on whether the optional IBaseAccount is provided.
	/// </summary>
	/// <param name="accountType"></param>
	/// <param name="reconnectAccount"></param>
	/// <param name="accountSecurityInfo"></param>
	/// <param name="accountOptions"></param>
	public async Task CreateOrReconnectAccount(AccountType accountType, IBaseAccount reconnectAccount, AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
	{
		// A null reconnectAccount means creation; otherwise it must be an IAccount or the cast
		// throws.
		if (reconnectAccount == null)
		{
			var account = await _accountFactory.CreateAccount(accountType, accountSecurityInfo, accountOptions);

			// The created account is not added yet; SetupAccountDialogVM adds it when the user
			// finishes.
			ContinueAfterAccountCreation(account);
		}
		else
		{
			// the order here is important, we must update the security info before starting a sync because
			// we are most probably just repairing invalid credentials
			await ((IAccount)reconnectAccount).UpdateSecurityInfo(accountSecurityInfo);

			// force a complete sync
			_syncManager.StartSync(new SyncParam(SyncReason.UserRefresh)
			{
				AccountToSync = (IAccount)reconnectAccount
			});

			// Reconnect skips setup and returns straight out of the dialog stack.
			_navigationManager.CloseAllDialogs();
		}
	}


	// helper methods
	//***********************************************************************

	// called when the credentials verification is done, add the account and show the setup dialog
	void ContinueAfterAccountCreation(ICalendarAccount account)
	{
		// isNewAccount true makes the setup dialog edit in memory and add the account on Done.
		var vm = new SetupAccountDialogVM(account, isNewAccount: true);
		_navigationManager.Show(vm);
	}


	// data members
	//***********************************************************************
	readonly XCalendarApp.ApplicationControl.ApplicationServices.AccountFactory _accountFactory;
	readonly SyncManager _syncManager;
	readonly PrideTia.Apps.ViewModels.Interfaces.INavigationManager _navigationManager;
}
