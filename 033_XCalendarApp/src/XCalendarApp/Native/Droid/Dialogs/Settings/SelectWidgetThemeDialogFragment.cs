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

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Widget theme picker: one preview tile per widget theme; tapping a tile hands that theme to
    /// the view model.
    /// </summary>
    public class SelectWidgetThemeDialogFragment : DialogFragmentBase<SelectWidgetThemeDialogVM>
    {
        #region fields

        private WidgetThemeListAdapter? adapter;

        #endregion

        #region constructor

        public SelectWidgetThemeDialogFragment() : base(Resource.Layout.SelectWidgetThemeDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                ListView themesListView = layout.FindViewById<ListView>(Resource.Id.swtLvThemes)!;

                adapter = new WidgetThemeListAdapter(MainActivity, ViewModel.Themes);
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

        #region WidgetThemeListAdapter

        public class WidgetThemeListAdapter : BaseListAdapter<SelectWidgetThemeDialogVM.WidgetThemeVM>
        {
            public WidgetThemeListAdapter(Activity context, List<SelectWidgetThemeDialogVM.WidgetThemeVM> items) : base(Resource.Layout.SelectWidgetThemeListItem, context, items)
            {
            }

            protected override void GetView(SelectWidgetThemeDialogVM.WidgetThemeVM item, View convertView)
            {
                WidgetThemeControl widgetThemeControl = convertView.FindViewById<WidgetThemeControl>(Resource.Id.swtWidgetThemeControl)!;
                widgetThemeControl.SetTheme(item.TextXColor, item.BackgroundXColor);
            }
        }

        #endregion
    }
}
