/*
 * Builds a plain-text diagnostic report for a birthday entry, with the UI culture, the account
 * data and the contact data, and lets the user copy it to the clipboard.
 */
using System;
using System.Globalization;
using System.Text;
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Debug;

namespace XCalendarApp.ViewModels.Dialogs.Debug;

public class DebugBirthdayDialogVM : DialogVMBase
{
	public string Content { get; private set; }

	UniqueModelID uniqueModelID;

	public DebugBirthdayDialogVM(Guid accountId, UniqueModelID uniqueModelID)
	{
		Title = Localizer.GetString("DebugBirthdayDialogTitle");
		this.uniqueModelID = uniqueModelID;
		// Both queries are sent synchronously in the constructor, so Content is fixed when the
		// dialog opens and is not refreshed later.
		var m = XDependencyService.Get<IMediator>();
		var accountInfo = m.Send<DebugAccountDataQuery, string>(new DebugAccountDataQuery(accountId));
		var contactInfo = m.Send<DebugBirthdayDataQuery, string>(new DebugBirthdayDataQuery(uniqueModelID));
		var cultureInfo = CultureInfo.CurrentUICulture.Name;

		// Unlike the appointment report, no time zone lines are included; each section is a header
		// between dashed rules followed by the query's string.
		Content = "INFO " + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "Culture: " + cultureInfo + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "ACCOUNT" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ accountInfo + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "CONTACT" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ contactInfo + Environment.NewLine;
	}

	/// <summary>
	/// Puts Content on the clipboard, then awaits the confirmation alert; any failure is routed to
	/// the global handler.
	/// </summary>
	public async void OnCopyTextCommand()
	{
		try
		{
			XDependencyService.Get<IClipboardHelper>().AddText(Content);
			await Alert.ShowInfo(Localizer.GetString("msgTextCopied"));
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}
}
