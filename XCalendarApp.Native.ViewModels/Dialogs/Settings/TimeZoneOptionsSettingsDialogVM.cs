/*
 * Exposes the shared AppTimeZone settings for binding in the time zone options dialog.
 * UseDeviceTimeZone reads and writes the singleton directly. DefaultTimeZone keeps a wrapped copy
 * and writes it back whenever it is replaced.
 */
using System;
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class TimeZoneOptionsSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// Wrapped once when the dialog is created; the getter returns this field rather than
        /// re-reading the singleton.
        /// </summary>
        TimeZoneVM defaultTimeZone = new TimeZoneVM(AppTimeZone.Instance.DefaultTimeZone);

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
            get
            {
                return AppTimeZone.Instance.UseDeviceTimeZone;
            }
            set
            {
                AppTimeZone.Instance.UseDeviceTimeZone = value;
            }
        }

        public TimeZoneVM DefaultTimeZone
        {
            get { return defaultTimeZone; }
            set
            {
                // The singleton is written before SetProperty, so it already holds the new zone by
                // the time the change is stored here; value must be non-null because its TimeZone
                // is read first.
                AppTimeZone.Instance.DefaultTimeZone = value.TimeZone;
                SetProperty(ref defaultTimeZone, value);
            }
        }

        public void OnSelectDefaultTimeZoneCommand()
        {
            // The picker starts from the current default, and its callback goes through the
            // DefaultTimeZone setter, so the pick is saved to AppTimeZone as well.
            Show(new SelectTimeZoneDialogVM(DefaultTimeZone, (tz) =>
            {
                DefaultTimeZone = tz;
            }));
        }
    }
}
