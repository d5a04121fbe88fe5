using System.Collections.Generic;
using Android.Views;
using Controls;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Theme picker: one preview tile per theme of the view model; tapping a tile hands that theme
    /// to the view model. The first startup dialog shows the same list.
    /// </summary>
    public class SelectThemeDialogFragment : SelectListDialogFragmentBase<SelectThemeDialogBase, SelectThemeDialogBase.ThemeVM>
    {
        #region constructor

        public SelectThemeDialogFragment() : base(Resource.Layout.SelectThemeDialog, Resource.Id.stdLvThemes, Resource.Layout.SelectThemeListItem)
        {
        }

        #endregion

        #region methods

        protected override List<SelectThemeDialogBase.ThemeVM> Items => ViewModel.Themes;

        /// <summary>
        /// The signal colour is the current one, as themes carry none.
        /// </summary>
        protected override void SetItemView(SelectThemeDialogBase.ThemeVM item, View convertView)
        {
            ThemeControl themeControl = convertView.FindViewById<ThemeControl>(Resource.Id.stdThemeControl)!;
            themeControl.SetTheme(item.BackgroundColor, item.BackgroundPicture, item.ChromeBackgroundColorTransparant, item.ChromeBackgroundColor, item.HeaderTextColor, item.ChromeTextColor, ThemeController.Instance.GetSignalColor());
        }

        protected override void OnItemSelected(SelectThemeDialogBase.ThemeVM item)
        {
            item.OnSelectCommand();
        }

        #endregion
    }
}
