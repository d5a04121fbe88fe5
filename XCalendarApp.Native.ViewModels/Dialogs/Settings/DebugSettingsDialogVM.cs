/*
 * Backs the debug settings dialog: it shows the UI culture name and the local Olson time zone id,
 * both read once at construction. It toggles logging and debug mode on global singletons and opens
 * the log viewer and the color test dialog.
 */
using System;
using System.Globalization;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class DebugSettingsDialogVM : DialogVMBase
    {
        public string Culture { get; }
        public string TimeZone { get; }

        public DebugSettingsDialogVM()
        {
            this.Title = Localizer.GetString("titleDebug");

            this.Culture = CultureInfo.CurrentUICulture.Name;
            IXTimeZoneHelper timezoneHelper = XDependencyService.Get<IXTimeZoneHelper>();
            this.TimeZone = timezoneHelper.GetLocalOlsonId();
        }

        /// <summary>
        /// The property passes straight through to the logger singleton, so a change applies across
        /// the whole app at once. This property raises no change notification of its own.
        /// </summary>
        public bool LoggingOn
        {
            get { return Logger.Instance.IsOn; }
            set { Logger.Instance.IsOn = value; }
        }

        /// <summary>
        /// Reads and writes the application-wide debug flag directly, with nothing kept in this
        /// view model.
        /// </summary>
        public bool DebugOn
        {
            get { return ApplicationSettings.Instance.DebugIsOn; }
            set { ApplicationSettings.Instance.DebugIsOn = value; }
        }

        public void OnViewLogfileCommand()
        {
            VMBase.Show(new Debug.ViewLogfileVM());
        }

        public void OnTestColorsCommand()
        {
            VMBase.Show(new TestColorsDialogVM());
        }
    }
}
