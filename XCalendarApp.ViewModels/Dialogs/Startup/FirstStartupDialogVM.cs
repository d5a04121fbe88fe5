/*
 * Reuses the OnSelected callback of a new ThemeSettingsDialogVM as the theme-selection handler for
 * the first-startup dialog's base class.
 */
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Main;

namespace XCalendarApp.ViewModels.Dialogs.Startup;

public class FirstStartupDialogVM : SelectThemeDialogBase
{
    private static Action<ThemeVM> GetOnSelected()
    {
        var themeVM = new ThemeSettingsDialogVM();
        return themeVM.OnSelected;
    }

    public FirstStartupDialogVM()
        : base(GetOnSelected())
    {
    }
}
