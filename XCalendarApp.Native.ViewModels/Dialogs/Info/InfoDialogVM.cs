/*
 * Backs the Info hub dialog: two commands open the About and Contact Us dialogs, and one opens the
 * debug settings dialog. The download command opens the store page through the app launcher
 * service, not the web browser helper.
 */
using System.Text;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Web;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Info
{
    public class InfoDialogVM : DialogVMBase
    {
        public InfoDialogVM()
        {
            this.Title = Localizer.GetString("titleInfo");
        }

        public void OnAboutCommand()
        {
            Show(new AboutDialogVM());
        }

        public void OnContactUsCommand()
        {
            Show(new ContactUsDialogVM());
        }

        public void OnDownloadCommand()
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl("https://www.calendar-app.example/download/store");
        }

        public void OnDebugCommand()
        {
           Show(new DebugSettingsDialogVM());
        }
    }
}
