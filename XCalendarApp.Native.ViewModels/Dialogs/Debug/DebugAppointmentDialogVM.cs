/*
 * Assembles a plain-text diagnostic report for one appointment in the constructor and exposes it
 * as Content for display and copying. The report opens with culture and timezone details, followed
 * by account, calendar and appointment debug data fetched from CalendarApplication by the three
 * ids passed in. Dashed rulers separate the sections. Content is built once, so it does not change
 * while the dialog stays open, and OnCopyTextCommand copies exactly that text.
 */
using System;
using System.Globalization;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Clipboard;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
namespace XCalendarApp.Native.ViewModels.Dialogs.Debug
{
	public class DebugAppointmentDialogVM : DialogVMBase
	{
		private UniqueModelID uniqueModelID;
		public string Content { get; private set; }
		public DebugAppointmentDialogVM(Guid accountId, Guid calendarId, UniqueModelID uniqueModelID)
		{
			Title = Localizer.GetString("DebugAppointmentDialogTitle");
			this.uniqueModelID = uniqueModelID;
			var accountDebugData = CalendarApplication.Instance.GetAccountDebugData(accountId);
			var calendarDebugData = CalendarApplication.Instance.GetCalendarDebugData(calendarId);
			var appointmentDebugData = CalendarApplication.Instance.GetAppointmentDebugData(uniqueModelID);
			// The Name of the current UI culture is a culture tag such as "en-US".
			var culture = CultureInfo.CurrentUICulture.Name;
			// The device's Olson zone is printed next to the application's current and default
			// zones. Each app zone contributes its DallaLinId, Description and DefaultOlsonId.
			var deviceOlsonTimezone = XDependencyService.Get<IXTimeZoneHelper>().GetLocalOlsonId();
			var currentOCTimezone = AppTimeZone.Instance.Current;
			var defaultOCTimezone = AppTimeZone.Instance.DefaultTimeZone;
			// Environment.NewLine uses the platform's line separator, so the copied text has
			// native line endings.
			Content = "" +
				"INFO " + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				"Culture: " + culture + Environment.NewLine +
				"Device Olson timezone: " + deviceOlsonTimezone + Environment.NewLine +
				$"Current OC timezone: {currentOCTimezone.DallaLinId} {currentOCTimezone.Description} ({currentOCTimezone.DefaultOlsonId})" + Environment.NewLine +
				$"Default OC timezone: {defaultOCTimezone.DallaLinId} {defaultOCTimezone.Description} ({defaultOCTimezone.DefaultOlsonId})" + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				"ACCOUNT" + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				accountDebugData + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				"CALENDAR" + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				calendarDebugData + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				"APPOINTMENT" + Environment.NewLine +
				"------------------------------------------------------------" + Environment.NewLine +
				appointmentDebugData + Environment.NewLine;
		}
		/// <summary>
		/// The confirmation alert appears only after AddText returns without throwing. Any
		/// exception from either step goes to the fatal handler.
		/// </summary>
		public async void OnCopyTextCommand()
		{
			try
			{
				XDependencyService.Get<IXClipboardHelper>().AddText(Content);
				await Alert.ShowInfo(Localizer.GetString("msgTextCopied"));
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
