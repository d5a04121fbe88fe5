/*
 * Lets the user review a calendar account's settings, whether to sync contact birthdays and which
 * calendars to display, and then commits them. The dialog edits copies held in its own properties;
 * Persist compares them with the account and, for a new account, writes straight into the domain
 * objects, while an existing account is changed through mediator commands. Afterwards a new
 * account is added, logged and synced, and an existing one is re-synced only when something
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Extensions;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using XCalendarApp.ApplicationControl.Commands.Accounts;
using XCalendarApp.ApplicationControl.Commands.Settings;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Dialogs.Accounts;


public class SetupAccountDialogVM : DialogVMBase
{
	public string ButtonDoneText { get; private set; }
	public bool ButtonRemoveVisible { get; private set; }
	public IAccountInfo AccountInfo { get; private set; }
	public bool BirthdaysFromContacts { get; private set; }
	public bool SyncContactsBirthdays { get; set; }
	public bool FacebookBirthdays { get; private set; }
	public bool TimezoneMismatch { get; private set; }
	public List<CalendarSetupVM> Calendars { get; private set; }
			
	private readonly XCalendarApp.Model.Data.ICalendarAccount account;
	private readonly bool isNewAccount;

	public SetupAccountDialogVM(XCalendarApp.Model.Data.ICalendarAccount account, bool isNewAccount)
	{
		this.account = account;
		this.isNewAccount = isNewAccount;
		Title = Localizer.GetString("SetupAccountDialogTitle");
		// FillVM copies values only for a non-null account; otherwise Calendars stays null.
		FillVM(account);

		ButtonDoneText = Localizer.GetString("btnDone");
		
		// The remove button is shown only for an existing account, not for one being set up.
		if (isNewAccount)
		{
			ButtonRemoveVisible = false;	
		}
		else
		{
			ButtonRemoveVisible = true;	
		}
	}
	
	private void FillVM(XCalendarApp.Model.Data.ICalendarAccount account)
	{
		if (account != null)
		{
			AccountInfo = account.ToAccountInfo();
			BirthdaysFromContacts = account.SupportedFeatures.BirthdaysFromContacts;
			FacebookBirthdays = account.AccountType == AccountType.Facebook;
			SyncContactsBirthdays = account.SyncContactsBirthdays;
			Calendars = new List<CalendarSetupVM>();
			foreach (var cal in account.Calendars)
			{
				Calendars.Add(new CalendarSetupVM(cal));
			}
		}
	}

	/// <summary>
	/// Closes just this dialog and drops the edits, without the confirmation the back button asks
	/// for.
	/// </summary>
	public void OnCancelCommand()
	{
		try
		{
			CloseDialog();
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}


	public async void OnFinishCommand()
	{
		try
		{
			await FinishAccountEdit();
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	public async void OnRemoveAccountCommand()
	{
		try
		{
			if (await Alert.ShowQuestionYesNo(
					Localizer.GetString("AccountSettingsConfirmationText"),
					Localizer.GetString("btnRemoveAccount")))
			{
				// Removal is sent through the mediator and awaited while the busy flag is set; the
				// flag is cleared and the dialogs closed only when the command completes without
				// throwing.
				IsBusy = true;

				await Mediator.SendAsync(new RemoveAccountCommand() { Account = account });

				IsBusy = false;
				CloseAllDialogs();
			}
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	/// <summary>
	/// Asks before discarding when HasChanges reports edits; since a new account always counts as
	/// changed, that case always asks.
	/// </summary>
	public override async void OnBackCommand()
	{
		if (HasChanges())
		{
			bool confirm = await Alert.ShowQuestionYesNo(Localizer.GetString("CloseSetupAccountDialogMessage"), Localizer.GetString("CloseSetupAccountDialogTitle"));
			if (!confirm)
			{
				// user doesn't want to lose the changes => stay in this dialog
				return;
			}
		}

		// no changes => go back
		if (isNewAccount)
		{
			// For a new account every open dialog is closed; for an existing one only this dialog.
			CloseAllDialogs();
		}
		else
		{
			CloseDialog();
		}
	}

	/// <summary>
	/// Editable copy of dallalin's display flag, matched back to its calendar by
	/// ProviderCalendarID.
	/// </summary>
	public class CalendarSetupVM : BindableBase
	{
		/// <summary>
		/// Keyed by the provider's calendar ID rather than the internal CalendarID, which
		/// HasChanges and Persist use to find the matching calendar.
		/// </summary>
		public CalendarSetupVM(XCalendarApp.Model.Data.ICalendar calendar)
		{
			CalendarID = calendar.ProviderCalendarID;
			Display = calendar.Display;
			Name = calendar.Name;
		}
		public string CalendarID { get; set; }
		public bool Display { get; set; }
		public string Name { get; private set; }
	}

	private async Task FinishAccountEdit()
	{
		// Changes are written before the add or sync step, so AddNewAccountCommand receives an
		// account that already carries the edited settings.
		bool changed = await Persist(); // commit changes to database

		if (isNewAccount)
		{
			ProcessNewAccount();
		}
		else
		{
			// sync only if changes occurred
			ProcessExistingAccount(changed); // force full sync
		}
	}

	private bool HasChanges()
	{
		if (isNewAccount)
		{
			// n. b. we cannot really tell precisely if changes occurred
			// because AccountSetup dialog immediately changes the domain objects
			return true; // always ask
		}

		// SyncContactsBirthdays
		if (account.SyncContactsBirthdays != this.SyncContactsBirthdays)
		{
			return true;
		}

		foreach (var vmCalendar in Calendars)
		{
			// Relies on every row having a calendar with the same provider ID in the account; Find
			// returns null otherwise and reading Display throws.
			var cal = account.Calendars.Find(cs => cs.ProviderCalendarID == vmCalendar.CalendarID);
			if (cal.Display != vmCalendar.Display) return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true when the birthday flag or any calendar's display flag differs from the account;
	/// every difference is applied, not just the first.
	/// </summary>
	private async Task<bool> Persist()
	{
		bool changed = false;

		if (account.SyncContactsBirthdays != SyncContactsBirthdays)
		{
			if (this.isNewAccount)
			{
				account.SyncContactsBirthdays = this.SyncContactsBirthdays;
			}
			else
			{
				await Mediator.SendAsync(new SetSyncBirthdaysCommand()
				{
					AccountID = account.AccountID,
					SyncBirthdays = SyncContactsBirthdays
				});
			}

			changed = true;
		}

		foreach (var vmCalendar in Calendars)
		{
			var cal = account.Calendars.Find(cs => cs.ProviderCalendarID == vmCalendar.CalendarID);
			if (cal.Display != vmCalendar.Display)
			{
				if (isNewAccount)
				{
					cal.Display = vmCalendar.Display;
				}
				else
				{
					await Mediator.SendAsync(new SetCalendarDisplayCommand()
					{
						CalendarID = cal.CalendarID,
						NewDisplay = vmCalendar.Display
					});
				}

				changed = true;
			}
		}
		
		return changed;
	}

	private void ProcessNewAccount()
	{
		try
		{
			// Adds the account synchronously; on failure the error is logged and shown, every
			// dialog is closed, and analytics, sync and the follow-up dialog are skipped.
			Mediator.Send(new AddNewAccountCommand() { Account = this.account });
		}
		catch (Exception ex)
		{
			Logger.LogError(ex);
			Alert.ShowError(ex.Message);
			CloseAllDialogs();
			return;
		}

		var e = AccountTypeFormatter.AccountTypeTitle(account.AccountType);
		try
		{
			if (account.AccountType == AccountType.Google || account.AccountType == AccountType.iCloud)
			{
				// e.g. Google-gmail.com or iCloud-icloud.com (other can be Google-domain.com)
				var domainPartOfEmail = account.ProviderAccountEMail;
				// Takes the text after the last '@'; an address without '@' yields the whole
				// string, and a null address throws into the empty catch, leaving just the type
				// title.
				var domainParts = domainPartOfEmail.Split('@');
				domainPartOfEmail = domainParts[domainParts.Length - 1];
				e = e + '-' + domainPartOfEmail;
			}
		}
		catch (Exception)
		{
			// ignored, we have a useless event value (still much better then no log value at all)
		}

		// log account added event
		DallaLinAnalytics.TrackEvent(
			AnalyticsEventCategory.UserInterface,
			AnalyticsEventAction.UIAddAccount,
			e
			);

		// The sync is started but not awaited, so the account-added dialog appears while it runs.
		XDependencyService.Get<XCalendarApp.ApplicationControl.ApplicationServices.SyncManager>().StartSync(
					new XCalendarApp.Model.SyncParam(SyncReason.UserRefresh)
					{
						AccountToSync = account
					});
		
		Show(new AccountAddedDialogVM(account));
	}

	private void ProcessExistingAccount(bool changed)
	{
		// A false changed skips the sync, but all dialogs are closed either way.
		if (changed)
		{
			// re-sync to make sure appointments or birthdays with wrong sync setting get removed, or additional appointments are retrieved
			XDependencyService.Get<XCalendarApp.ApplicationControl.ApplicationServices.SyncManager>().StartSync(
					new XCalendarApp.Model.SyncParam(SyncReason.UserRefresh)
					{
						AccountToSync = account
					});
		}

		CloseAllDialogs();
	}
}
