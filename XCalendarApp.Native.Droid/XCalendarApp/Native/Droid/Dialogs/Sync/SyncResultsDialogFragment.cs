/*
 * Lists the errors from a sync run and opens the details of one when it is tapped. OnCreateView
 * binds a nested SyncErrorsListAdapter to the view model's SyncErrors list once, and sends each
 * item click to that item's OnSelectErrorCommand. The adapter reuses the cell_app_message row
 * layout and its view ids, setting a fixed warning drawable as the icon and the error text as the
 * subject. Exceptions are reported to GlobalExceptionHandler.HandleUnexpectedErrorFatal.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Dialogs.Sync;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Sync
{
    public class SyncResultsDialogFragment : DialogFragmentBase<SyncResultsDialogVM>
    {
        /// <summary>
        /// Set in OnCreateView; ListView_ItemClick reads it to map a clicked position to its item.
        /// </summary>
        SyncErrorsListAdapter adapter;

        public SyncResultsDialogFragment(SyncResultsDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_sync_results, vm, true, waitSemaphore) { }

        public override void OnCreateView()
        {
            try
            {
                // retrieve view
                var listView = layout.FindViewById<ListView>(Resource.Id.syncErrorList);

                // create adapter
                adapter = new SyncErrorsListAdapter(MainActivity.Instance, ViewModel.SyncErrors);

                // set to List view
                listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// e.Position indexes the adapter, giving the SyncErrorVM shown in the tapped row.
        /// </summary>
        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // retrieve item by index from the list
                adapter[e.Position].OnSelectErrorCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }


        public class SyncErrorsListAdapter : BaseListAdapter<SyncResultsDialogVM.SyncErrorVM>
        {
            public SyncErrorsListAdapter(global::Android.App.Activity context, List<SyncResultsDialogVM.SyncErrorVM> items)
                : base(Resource.Layout.cell_app_message, context, items)
            {
            }

            /// <summary>
            /// Every row gets the same warning icon whatever the error is; only ErrorText varies
            /// between rows.
            /// </summary>
            protected override void GetView(SyncResultsDialogVM.SyncErrorVM item, View convertView)
            {
                convertView.FindViewById<ImageView>(Resource.Id.applicationMessageIcon)
                           .SetBackgroundResource(Resource.Drawable.notifications_warning_80);

                convertView.FindViewById<TextView>(Resource.Id.applicationMessageSubject).Text = item.ErrorText;
            }
        }
    }
}
