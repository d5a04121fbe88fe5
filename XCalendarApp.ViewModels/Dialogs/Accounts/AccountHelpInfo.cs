/*
 * Opens the configuration FAQ page for an account type, whose address ends in the lower-cased type
 * name, e.g. configuring_google.
 */
using System;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;

namespace XCalendarApp.ViewModels.Dialogs.Accounts;

public class AccountHelpInfo : IAccountHelpInfo
{
	public void ShowHelpConfiguring(AccountType accountType)
	{
		VMBase.OpenUrl("https://www.appsupport.example/support/faq/configuring_"	+ accountType.ToString().ToLowerInvariant());
	}
}
