/*
 * Backs the Contact Us dialog: the FAQ and feedback commands open pages in the browser, and the
 * mail command opens the mail client with a support message already filled in. The mail goes to a
 * support address chosen by the device's OS type, and its body carries diagnostic details for the
 * support team.
 */
using System;
using System.Globalization;
using System.Text;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Mailing;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Web;

namespace XCalendarApp.Native.ViewModels.Dialogs.Info
{
    public class ContactUsDialogVM : DialogVMBase
    {
        public ContactUsDialogVM()
        {
            this.Title = Localizer.GetString("ContactUs");
        }

        public void OnFAQCommand()
        {
            WebBrowser.OpenUrl(DallaLinUrl.FaqUrl);
        }

        public void OnFeedbackCommand()
        {
            WebBrowser.OpenUrl(DallaLinUrl.FeedbackUrl);
        }

        public void OnMailCommand()
        {
            string recipient;
            string subject;

            // Windows Phone shares the Android address and subject. Any OS type without a case
            // throws before any diagnostics are read or any mail client is started.
            switch (DeviceInfo.GetOSType())
            {
                case OSType.WinPhone:
                case OSType.Android:
                    recipient = "support.android@calendar-app.example";
                    subject = "Android support question";
                    break;

                case OSType.iOS:
                    recipient = "support.ios@calendar-app.example";
                    subject = "iOS support question";
                    break;

                case OSType.MacOS:
                    recipient = "support.macos@calendar-app.example";
                    subject = "MacOS support question";
                    break;

                case OSType.Windows:
                    recipient = "support@calendar-app.example";
                    subject = "Windows support question";
                    break;

                default:
                    throw new NotImplementedException();
            }

            IXDiagnostics app = XDependencyService.Get<IXDiagnostics>();

            string os = app.GetOsVersion();
            string appversion = app.GetApplicationVersion();
            string defbrowser = app.GetDefaultBrowser();

            // The three leading newlines leave blank room above the separator for the user's own
            // text. The OS, application version, UI culture and three forms of the current time
            // zone (id, Windows id, standard name) follow below the separator.
            string body =
                System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine +
                "------" + System.Environment.NewLine +
                "Please leave text below for support" + System.Environment.NewLine +
                "------" + System.Environment.NewLine +
                "Os = " + os + System.Environment.NewLine +
                "AppVersion = " + appversion + System.Environment.NewLine +
                "Culture = " + CultureInfo.CurrentUICulture.Name + System.Environment.NewLine +
                string.Format("Timezone = {0}, {1}, {2}",
                    AppTimeZone.Instance.CurrentId,
                    AppTimeZone.Instance.Current.WindowsTimeZoneId,
                    AppTimeZone.Instance.Current.SystemTimeZoneInfo.StandardName) + System.Environment.NewLine;

            // The browser line is added only when the diagnostics service reports a default
            // browser, so a null value never puts an empty entry in the body.
            if (defbrowser != null)
            {
                body += "Default browser = " + defbrowser + System.Environment.NewLine;
            }

            EMail.StartEMailClient(recipient, subject, body);
        }
    }
}
