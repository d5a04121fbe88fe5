/*
 * Builds the About dialog's state: the title comes from the localizer, and the OS, application and
 * Xamarin version strings are read once from the diagnostics service when the dialog is created.
 * Two commands open fixed web pages, the website and the privacy policy, in the browser.
 */
using System.Text;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Web;

namespace XCalendarApp.Native.ViewModels.Dialogs.Info
{
    public class AboutDialogVM : DialogVMBase
    {
        public string OsVersion { get; }
        public string ApplicationVersion { get; }
        public string XamarinVersion { get; }

        public AboutDialogVM()
        {
            this.Title = Localizer.GetString("titleAbout");

            IXDiagnostics diag = XDependencyService.Get<IXDiagnostics>();

            this.OsVersion = diag.GetOsVersion();
            this.ApplicationVersion = diag.GetApplicationVersion();
            this.XamarinVersion = diag.GetXamarinVersion();
        }

        public void OnWebsiteCommand()
        {
            WebBrowser.OpenUrl("https://www.calendar-app.example");
        }

        public void OnPrivacyPolicyCommand()
        {
            WebBrowser.OpenUrl("https://www.calendar-app.example/app/privacy-policy");
        }
    }
}
