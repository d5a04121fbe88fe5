/*
 * Exposes the localized premium-granted message as a bindable property.
 */
using System.Text;

namespace PrideTia.Apps.ViewModels.Dialogs.License
{
	public class PremiumLicenseGrantedMessageVM : VMBase
	{
		public string Message => Localizer.GetString("msgPremiumLicenseGranted");
		public PremiumLicenseGrantedMessageVM()
		{

		}
	}
}
