/*
 * Builds the list of account types offered when adding an account, in an order chosen per
 * operating system. Each type is wrapped in an AccountTypeVM that the view binds to. Selecting an
 * entry runs two guard checks and then asks ConnectAccountDialogBaseVM for the connect dialog that
 * matches the type. The parent dialog also raises a notice flag when the application has no
 * accounts yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Net;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Settings;
namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
	public class ChooseAccountDialogVM : DialogVMBase
	{
		public List<AccountTypeVM> Accounts { get; private set; }
		public string NoAccountsText { get; private set; }
		public bool NoAccountsTextVisible { get; private set; }
		public ChooseAccountDialogVM()
		{
			List<AccountType> accountTypes;
			// depending on the OS, show the account types in different order
			switch (DeviceInfo.GetOSType())
			{
				case OSType.UWP:
					accountTypes = new List<AccountType>() {
						AccountType.OutlookCom,
						AccountType.Exchange,
						AccountType.GoogleCalendarOAuthWebview,
						AccountType.GoogleCalendarOAuthDesktop,
						AccountType.WebCal,
						AccountType.ApplePersonal,
						AccountType.OracleCalSrv,
						AccountType.CaldavGeneric,
						AccountType.CaldavMail,
						AccountType.CaldavICloud,
						AccountType.CaldavYahoo,
						AccountType.CaldavSabre,
					};
					break;
				case OSType.iOS:
				case OSType.Android:
					accountTypes = new List<AccountType>() {
						AccountType.GoogleCalendarOAuthWebview,
						AccountType.OutlookCom,
						AccountType.GoogleCalendarOAuthDesktop,
						AccountType.Exchange,
						AccountType.WebCal,
						AccountType.ApplePersonal,
						AccountType.OracleCalSrv,
						AccountType.CaldavGeneric,
						AccountType.CaldavMail,
						AccountType.CaldavICloud,
						AccountType.CaldavYahoo,
						AccountType.CaldavSabre,
					};
					break;
				case OSType.MacOS:
					accountTypes = new List<AccountType>() {
						AccountType.Local,
						AccountType.GoogleCalendarOAuthDesktop,
						AccountType.OutlookCom,
						AccountType.GoogleCalendarOAuthWebview,
						AccountType.Exchange,
						AccountType.WebCal,
						AccountType.ApplePersonal,
						AccountType.OracleCalSrv,
						AccountType.CaldavGeneric,
						AccountType.CaldavMail,
						AccountType.CaldavICloud,
						AccountType.CaldavYahoo,
						AccountType.CaldavSabre,
					};
					break;

				case OSType.Linux:
					accountTypes = new List<AccountType>() {
						AccountType.Local,
						AccountType.GoogleCalendarOAuthDesktop,
						AccountType.OutlookCom,
						AccountType.GoogleCalendarOAuthWebview,
						AccountType.Exchange,
						AccountType.WebCal,
						AccountType.ApplePersonal,
						AccountType.OracleCalSrv,
						AccountType.CaldavGeneric,
						AccountType.CaldavMail,
						AccountType.CaldavICloud,
						AccountType.CaldavYahoo,
						AccountType.CaldavSabre,
					};
					break;
				default:
					throw new ArgumentException("Unknown os type");
			}

			if (ApplicationSettings.Instance.DebugIsOn)
			{
				// Index 4 falls at a different place depending on the list. In the UWP and
				// iOS/Android lists, entries 0 to 3 come first, so the new type lands just before
				// WebCal. In the MacOS/Linux lists, Local shifts everything by one, so it lands
				// just before Exchange. Every list has at least four entries, so Insert never goes
				// out of range.
				accountTypes.Insert(4, AccountType.Facebook);
				accountTypes.Add(AccountType.Plugin);
			}

			// One AccountTypeVM is created per type, in list order, so the order of this list is
			// the display order.
			Accounts = accountTypes.Select((a) => new AccountTypeVM(a)).ToList();

			// The account count is read once, at construction. When accounts exist,
			// NoAccountsTextVisible keeps its default of false.
			if (CalendarApplication.Instance.GetAccounts().Count == 0)
			{
				NoAccountsText = Localizer.GetString("");
				NoAccountsTextVisible = true;
			}
			Title = Localizer.GetString("ChooseAccountTypeDialogTitle");
		}
		public override void OnBackCommand()
		{
			CloseAllDialogs();
		}

		/// <summary>
		/// Title and Description are not stored. They are recomputed through AccountTypeFormatter
		/// on every read.
		/// </summary>
		public class AccountTypeVM : VMBase
		{
			public AccountType AccountType { get; protected set; }
			public AccountTypeVM(AccountType accountType)
			{
				AccountType = accountType;
			}
			public string Title
			{
				get
				{
					return AccountTypeFormatter.AccountTypeTitle(AccountType);
				}
			}
			public string Description
			{
				get
				{
					return AccountTypeFormatter.AccountTypeDescription(AccountType);
				}
			}
			/// <summary>
			/// Because the method is async void, exceptions raised after an await cannot reach the
			/// caller. The surrounding try/catch is therefore the only handler, and it also covers
			/// failures from creating the connect dialog.
			/// </summary>
			public async void OnSelectCommand()
			{
				try
				{
					// Within this dialog, the type only appears when DebugIsOn was true at
					// construction. This check therefore catches the setting having been turned
					// off since then.
					if (AccountType == AccountType.Facebook && ApplicationSettings.Instance.DebugIsOn == false)
					{
						await Alert.ShowInfo(Localizer.GetString("FacebookDisabled"));
						return;
					}
					if (NetworkConnection.IsInternetAvailable() == false)
					{
						await Alert.ShowError(Localizer.GetString("AddAccountImpossibleNoInternet"));
						return;
					}
					// Passing null as the reconnect account puts the created dialog in create mode
					// rather than reconnect mode.
					Show(await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(AccountType, null));
				}
				catch (Exception ex)
				{
					GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
				}
			}
		}
	}
}
