/*
 * Builds a plain-text diagnostic report for one appointment, covering culture, time zone settings
 * and the account, calendar and appointment data, and lets the user copy it. The whole report is
 * assembled once in the constructor, so it reflects the state when the dialog was created.
 */
using System;
using System.Globalization;
using System.Text;
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using static XCalendarApp.ICal.Extensions;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Debug;

namespace XCalendarApp.ViewModels.Dialogs.Debug;

public class DebugAppointmentDialogVM : DialogVMBase
{
	public string Content { get; private set; }

	UniqueModelID uniqueModelID;

	public DebugAppointmentDialogVM(Guid accountId, Guid calendarId, UniqueModelID uniqueModelID)
	{
		Title = Localizer.GetString("DebugAppointmentDialogTitle");
		this.uniqueModelID = uniqueModelID;

		// The three debug queries run synchronously through the mediator inside the constructor,
		// each returning a preformatted string placed in its own section.
		var m = XDependencyService.Get<IMediator>();

		var accountInfo = m.Send<DebugAccountDataQuery, string>(new DebugAccountDataQuery(accountId));
		var calendarInfo = m.Send<DebugCalendarDataQuery, string>(new DebugCalendarDataQuery(calendarId));
		var appointmentInfo = m.Send<DebugAppointmentDataQuery, string>(new DebugAppointmentDataQuery(uniqueModelID));
		var cultureInfo = CultureInfo.CurrentUICulture.Name;
		// The device's Olson ID is listed next to the app's current and default time zones so that
		// the two sources can be compared in the report.
		var deviceOlson = XDependencyService.Get<IXTimeZoneHelper>().GetLocalOlsonId();
		var oc = AppTimeZone.Instance.Current;
		var def = AppTimeZone.Instance.DefaultTimeZone;

		Content = "INFO " + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "Culture: " + cultureInfo + Environment.NewLine
			+ "Device Olson timezone: " + deviceOlson + Environment.NewLine
			+ $"Current OC timezone: {oc.DallaLinId} {oc.Description} ({oc.DefaultOlsonId})" + Environment.NewLine
			+ $"Default OC timezone: {def.DallaLinId} {def.Description} ({def.DefaultOlsonId})" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "ACCOUNT" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ accountInfo + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "CALENDAR" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ calendarInfo + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ "APPOINTMENT" + Environment.NewLine
			+ "------------------------------------------------------------" + Environment.NewLine
			+ appointmentInfo + Environment.NewLine;
	}

	/// <summary>
	/// Copies the same Content text shown on screen and confirms with an info alert; exceptions go
	/// to the global handler because the async void method has no caller to observe them.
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
