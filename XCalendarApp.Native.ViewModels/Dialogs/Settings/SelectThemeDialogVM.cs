/*
 * Concrete theme picker dialog that adds nothing to SelectThemeDialogBase, whose constructor
 * builds the theme list from the onSelect callback.
 */
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Platform;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class SelectThemeDialogVM : SelectThemeDialogBase
    {
        public SelectThemeDialogVM(System.Action<ThemeVM> onSelect) : base(onSelect)
        {
        }
    }
}
