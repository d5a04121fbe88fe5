/*
 * Root settings dialog, whose two commands each open a new sub-dialog through Show: account
 * settings or the options list.
 */
using System.Text;
using BraneLin.Licenses;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class MainSettingsDialogVM : DialogVMBase
	{
		public MainSettingsDialogVM()
		{
			Title = Localizer.GetString("Settings");
		}

		public void OnAccountsCommand()
		{
			Show(new AccountSettingsDialogVM());
		}

		public void OnOptionsCommand()
		{
			Show(new OptionsSettingsDialogVM());
		}
	}
}
