/*
 * Backs a time-zone options dialog whose properties write straight through to the shared
 * AppTimeZone singleton. The default zone is wrapped in a TimeZoneVM taken when the dialog is
 * created. A zone chosen in the selection dialog goes through the DefaultTimeZone setter, which
 * updates AppTimeZone before SetProperty stores the new wrapper.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class TimeZoneOptionsSettingsDialogVM : DialogVMBase
    {
        private TimeZoneVM defaultTimeZone = new TimeZoneVM(AppTimeZone.Instance.DefaultTimeZone, null);

        public TimeZoneOptionsSettingsDialogVM()
        {
            Title = Localizer.GetString("TimeZoneOptions");
        }

        public override void OnBackCommand()
        {

            CloseDialog();
        }

        public bool UseDeviceTimeZone
        {
            // The setter writes the value through and raises no change notification of its own.
            get => AppTimeZone.Instance.UseDeviceTimeZone;
            set
            {
                AppTimeZone.Instance.UseDeviceTimeZone = value;
            }
        }

        public TimeZoneVM DefaultTimeZone
        {
            get => defaultTimeZone;
            set
            {
                AppTimeZone.Instance.DefaultTimeZone = value.TimeZone;
                SetProperty(ref defaultTimeZone, value);
            }
        }

        public void OnSelectDefaultTimeZoneCommand()
        {
            Show(new SelectTimeZoneDialogVM(DefaultTimeZone, tz => { DefaultTimeZone = tz; }));
        }
    }
}
