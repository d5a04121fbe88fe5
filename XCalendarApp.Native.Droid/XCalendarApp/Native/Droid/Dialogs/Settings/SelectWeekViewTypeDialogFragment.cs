/*
 * Supplies the week view type picker's layout ids, item list and callbacks to the shared
 * list-picker base. Each tile's WeekViewTypeControl draws the item's WeekViewType, and a tap runs
 * the item's OnSelectCommand, so the view model decides what the choice does.
 */
using System.Collections.Generic;
using Android.Views;
using Controls;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Week view layout picker: one preview tile per week view type; tapping a tile selects it.
    /// </summary>
    public class SelectWeekViewTypeDialogFragment : SelectListDialogFragmentBase<SelectWeekViewTypeDialogVM, SelectWeekViewTypeDialogVM.WeekViewTypeVM>
    {
        #region constructor

        /// <summary>
        /// The ids are the dialog layout, the ListView inside it and the tile layout, in the order
        /// the base constructor takes them.
        /// </summary>
        public SelectWeekViewTypeDialogFragment() : base(Resource.Layout.SelectWeekViewTypeDialog, Resource.Id.swvtLvWeekViewTypes, Resource.Layout.SelectWeekViewTypeListItem)
        {
        }

        #endregion

        #region methods

        protected override List<SelectWeekViewTypeDialogVM.WeekViewTypeVM> Items => ViewModel.WeekViewTypes;

        protected override void SetItemView(SelectWeekViewTypeDialogVM.WeekViewTypeVM item, View convertView)
        {
            WeekViewTypeControl weekViewTypeControl = convertView.FindViewById<WeekViewTypeControl>(Resource.Id.swvtWeekViewTypeControl)!;
            weekViewTypeControl.SetWeekViewType(item.WeekViewType);
        }

        protected override void OnItemSelected(SelectWeekViewTypeDialogVM.WeekViewTypeVM item)
        {
            item.OnSelectCommand();
        }

        #endregion
    }
}
