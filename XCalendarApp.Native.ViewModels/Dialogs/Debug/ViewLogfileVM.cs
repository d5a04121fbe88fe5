/*
 * Shows the application log in a dialog. Content fetches the full log text from IXLogger on every
 * read, so the display and copies reflect the log at that moment.
 */
using System;
using XCalendarApp.Common.Clipboard;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
namespace XCalendarApp.Native.ViewModels.Dialogs.Debug
{
	public class ViewLogfileVM : DialogVMBase
	{
		public ViewLogfileVM()
		{
			Title = Localizer.GetString("ViewLogFileTitle");
		}
		public string Content
		{
			get
			{
				return XDependencyService.Get<IXLogger>().GetAllContent();
			}
		}
		/// <summary>
		/// This runs without a try/catch. It clears the log and then closes only this dialog, not
		/// the whole dialog chain.
		/// </summary>
		public void OnClearCommand()
		{
			XDependencyService.Get<IXLogger>().Clear();
			CloseDialog();
		}
		public async void OnCopyTextCommand()
		{
			try
			{
				// Reading Content here fetches the log again, so the copy can include entries
				// written after the dialog opened.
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
