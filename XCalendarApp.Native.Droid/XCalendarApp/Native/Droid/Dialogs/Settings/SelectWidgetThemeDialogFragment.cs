/*
 * Supplies the widget theme picker's layout ids, theme list and callbacks to the shared
 * list-picker base. Each tile's WidgetThemeControl is drawn from the theme's text and background
 * colours, and a tap runs the theme's OnSelectCommand.
 */
using System.Collections.Generic;
using Android.Views;
using Controls;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Widget theme picker: one preview tile per widget theme; tapping a tile hands that theme to
    /// the view model.
    /// </summary>
    public class SelectWidgetThemeDialogFragment : SelectListDialogFragmentBase<SelectWidgetThemeDialogVM, SelectWidgetThemeDialogVM.WidgetThemeVM>
    {
        #region constructor

        /// <summary>
        /// The ids are the dialog layout, the ListView inside it and the tile layout, in the base
        /// constructor's order.
        /// </summary>
        public SelectWidgetThemeDialogFragment() : base(Resource.Layout.SelectWidgetThemeDialog, Resource.Id.swtLvThemes, Resource.Layout.SelectWidgetThemeListItem)
        {
        }

        #endregion

        #region methods

        protected override List<SelectWidgetThemeDialogVM.WidgetThemeVM> Items => ViewModel.Themes;

        protected override void SetItemView(SelectWidgetThemeDialogVM.WidgetThemeVM item, View convertView)
        {
            WidgetThemeControl widgetThemeControl = convertView.FindViewById<WidgetThemeControl>(Resource.Id.swtWidgetThemeControl)!;
            widgetThemeControl.SetTheme(item.TextXColor, item.BackgroundXColor);
        }

        protected override void OnItemSelected(SelectWidgetThemeDialogVM.WidgetThemeVM item)
        {
            item.OnSelectCommand();
        }

        #endregion
    }
}
