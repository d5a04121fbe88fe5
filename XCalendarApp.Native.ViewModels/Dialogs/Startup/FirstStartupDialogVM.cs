/*
 * Starts the first-run dialog as a theme picker whose selection is handled by a new
 * ThemeSettingsDialogVM.
 */
using System;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using static XCalendarApp.Native.ViewModels.Dialogs.Settings.SelectThemeDialogBase;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class FirstStartupDialogVM : SelectThemeDialogBase
    {
        /// <summary>
        /// The callback must exist before the base constructor runs, so it is built in a static
        /// method. The new keyword hides the base class member of the same name.
        /// </summary>
        private static new Action<ThemeVM> GetOnSelected()
        {
            ThemeSettingsDialogVM dialog = new ThemeSettingsDialogVM();
            return dialog.OnSelected;
        }

        public FirstStartupDialogVM() : base(GetOnSelected())
        {
        }
    }

}
