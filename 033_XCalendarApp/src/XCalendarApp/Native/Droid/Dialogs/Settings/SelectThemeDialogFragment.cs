using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Theme picker: one preview tile per theme of the view model; tapping a tile hands that theme
    /// to the view model. The first startup dialog shows the same list.
    /// </summary>
    public class SelectThemeDialogFragment : DialogFragmentBase<SelectThemeDialogBase>
    {
        #region fields

        private ThemeListAdapter? adapter;

        #endregion

        #region constructor

        public SelectThemeDialogFragment() : base(Resource.Layout.SelectThemeDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                ListView themesListView = layout.FindViewById<ListView>(Resource.Id.stdLvThemes)!;

                adapter = new ThemeListAdapter(MainActivity, ViewModel.Themes);
                themesListView.Adapter = adapter;
                themesListView.ItemClick += ThemesListView_ItemClick;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ThemesListView_ItemClick(object? sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                adapter![e.Position].OnSelectCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region ThemeListAdapter

        /// <summary>
        /// One preview tile per theme; the signal colour is the current one, as themes carry none.
        /// </summary>
        public class ThemeListAdapter : BaseListAdapter<SelectThemeDialogBase.ThemeVM>
        {
            public ThemeListAdapter(Activity context, List<SelectThemeDialogBase.ThemeVM> items) : base(Resource.Layout.SelectThemeListItem, context, items)
            {
            }

            protected override void GetView(SelectThemeDialogBase.ThemeVM item, View convertView)
            {
                ThemeControl themeControl = convertView.FindViewById<ThemeControl>(Resource.Id.stdThemeControl)!;
                themeControl.SetTheme(item.BackgroundColor, item.BackgroundPicture, item.ChromeBackgroundColorTransparant, item.ChromeBackgroundColor, item.HeaderTextColor, item.ChromeTextColor, ThemeController.Instance.GetSignalColor());
            }
        }

        #endregion
    }
}
