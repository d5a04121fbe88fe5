/*
 * Exposes the localized message shown when a premium license has been granted.
 */
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Events;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class PremiumLicenseGrantedMessageVM : VMBase
    {
        public string Message
        {
            get
            {
                return Localizer.GetString("msgPremiumLicenseGranted");
            }
        }
    }
}
