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
    /// Week view layout picker: one preview tile per week view type; tapping a tile selects it.
    /// </summary>
    public class SelectWeekViewTypeDialogFragment : DialogFragmentBase<SelectWeekViewTypeDialogVM>
    {
        #region fields

        private WeekViewTypeListAdapter? adapter;

        #endregion

        #region constructor

        public SelectWeekViewTypeDialogFragment() : base(Resource.Layout.SelectWeekViewTypeDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                ListView weekViewTypesListView = layout.FindViewById<ListView>(Resource.Id.swvtLvWeekViewTypes)!;

                adapter = new WeekViewTypeListAdapter(MainActivity, ViewModel.WeekViewTypes);
                weekViewTypesListView.Adapter = adapter;
                weekViewTypesListView.ItemClick += WeekViewTypesListView_ItemClick;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void WeekViewTypesListView_ItemClick(object? sender, AdapterView.ItemClickEventArgs e)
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

        #region WeekViewTypeListAdapter

        public class WeekViewTypeListAdapter : BaseListAdapter<SelectWeekViewTypeDialogVM.WeekViewTypeVM>
        {
            public WeekViewTypeListAdapter(Activity context, List<SelectWeekViewTypeDialogVM.WeekViewTypeVM> items) : base(Resource.Layout.SelectWeekViewTypeListItem, context, items)
            {
            }

            protected override void GetView(SelectWeekViewTypeDialogVM.WeekViewTypeVM item, View convertView)
            {
                WeekViewTypeControl weekViewTypeControl = convertView.FindViewById<WeekViewTypeControl>(Resource.Id.swvtWeekViewTypeControl)!;
                weekViewTypeControl.SetWeekViewType(item.WeekViewType);
            }
        }

        #endregion
    }
}
