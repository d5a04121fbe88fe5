/*
 * Base for the settings pickers that show a list of preview tiles. A subclass passes three layout
 * ids to the constructor and supplies the items through Items, the tile contents through
 * SetItemView and the reaction to a tap through OnItemSelected. OnCreateView finds the list view
 * in the inflated layout, attaches an ItemListAdapter over Items and then subscribes to item
 * clicks. The adapter hands each tile back to the fragment's SetItemView. A click looks its item
 * up in the adapter by position and passes it to OnItemSelected, and any exception goes to the
 * global handler as fatal.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Picker holding one list of preview tiles, one per item of the view model; tapping a tile
    /// selects that item.
    /// </summary>
    public abstract class SelectListDialogFragmentBase<TViewModel, TItem> : DialogFragmentBase<TViewModel> where TViewModel : IDialogVM where TItem : class
    {
        #region fields

        /// <summary>
        /// Id of the ListView inside the dialog layout, looked up in OnCreateView.
        /// </summary>
        private readonly int listViewResourceId;
        /// <summary>
        /// Tile layout, read by ItemListAdapter through the fragment it is given.
        /// </summary>
        private readonly int itemLayoutResourceId;
        /// <summary>
        /// Null until OnCreateView runs; the click handler is subscribed only after this is
        /// assigned, so a click always finds it set.
        /// </summary>
        private ItemListAdapter? adapter;

        #endregion

        #region constructor

        protected SelectListDialogFragmentBase(int layoutResourceId, int listViewResourceId, int itemLayoutResourceId) : base(layoutResourceId, true, false)
        {
            this.listViewResourceId = listViewResourceId;
            this.itemLayoutResourceId = itemLayoutResourceId;
        }

        #endregion

        #region methods

        protected abstract List<TItem> Items { get; }

        /// <summary>
        /// Shows the item's preview in its tile, a view inflated from the item layout.
        /// </summary>
        protected abstract void SetItemView(TItem item, View convertView);

        protected abstract void OnItemSelected(TItem item);

        public override void OnCreateView()
        {
            try
            {
                // If the id is missing from the layout, the lookup yields null, the next lines
                // throw, and the catch reports it as fatal.
                ListView listView = layout.FindViewById<ListView>(listViewResourceId)!;

                // Items is read here, when the view is created.
                adapter = new ItemListAdapter(this, MainActivity, Items);
                listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ListView_ItemClick(object? sender, AdapterView.ItemClickEventArgs e)
        {
            // The adapter's indexer turns the tapped row's position into its item.
            TryCatch.Run(() => OnItemSelected(adapter![e.Position]));
        }

        #endregion

        #region ItemListAdapter

        /// <summary>
        /// Sends the filling of each tile back to the fragment, so subclasses only implement
        /// SetItemView.
        /// </summary>
        private class ItemListAdapter : BaseListAdapter<TItem>
        {
            private readonly SelectListDialogFragmentBase<TViewModel, TItem> fragment;

            public ItemListAdapter(SelectListDialogFragmentBase<TViewModel, TItem> fragment, Activity context, List<TItem> items) : base(fragment.itemLayoutResourceId, context, items)
            {
                this.fragment = fragment;
            }

            protected override void GetView(TItem item, View convertView)
            {
                fragment.SetItemView(item, convertView);
            }
        }

        #endregion
    }
}
