/*
 * Exposes two security switches, HTTPS-only and certificate validation, read from
 * ApplicationSettings and written back only when the value changes; back closes just this dialog.
 */
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class SecurityOptionsSettingsDialogVM : DialogVMBase
	{
		public SecurityOptionsSettingsDialogVM()
		{
			Title = Localizer.GetString("SecurityOptions");
		}

		public override void OnBackCommand()
		{
			CloseDialog();
		}

		public bool HttpsOnly
		{
			get
			{
				return ApplicationSettings.Instance.HttpsOnly;
			}
			set
			{
				// Comparing first avoids a redundant settings write when the view sets the current
				// value back.
				if (value != ApplicationSettings.Instance.HttpsOnly)
				{
					ApplicationSettings.Instance.HttpsOnly = value;
				}
			}
		}

		public bool ValidateCertificates
		{
			get
			{
				return ApplicationSettings.Instance.ValidateCertificates;
			}
			set
			{
				if (value != ApplicationSettings.Instance.ValidateCertificates)
				{
					ApplicationSettings.Instance.ValidateCertificates = value;
				}
			}
		}
	}
}
