/*
 * Lists the errors from a sync run and lets the user open one. OnCreateView() binds
 * ViewModel.SyncErrors to a ListView through SyncErrorsListAdapter. A tap on a row looks up the
 * SyncErrorVM at that position in the adapter and calls its select command. The adapter field is
 * set in OnCreateView() and read by the click handler, so clicks depend on that setup having run.
 */
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Sync;
using System;
using System.Collections.Generic;

namespace PrideTia.Apps.Native.Droid.Dialogs.Sync;

public class SyncResultsDialogFragment : DialogFragmentBase<SyncResultsDialogVM>
{
    public SyncResultsDialogFragment() : base(Resource.Layout.DialogSyncResults, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            ListView listView = layout.FindViewById<ListView>(Resource.Id.syncErrorsListView);

            // Instantiate our custom list adapter
            adapter = new SyncErrorsListAdapter(MainActivity, ViewModel.SyncErrors);

            // Set our list's adapter to our custom adapter
            listView.Adapter = adapter;


            // The handler is attached after the adapter is assigned, so every clickable row has a
            // matching item.
            listView.ItemClick += ListView_ItemClick;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

    protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
    {
        try
        {
            // The row position indexes the adapter directly; for example, the third row is
            // position 2.
            adapter[e.Position].OnSelectErrorCommand();
        }
        catch (System.Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
    private SyncErrorsListAdapter adapter;

    public class SyncErrorsListAdapter : BaseListAdapter<SyncResultsDialogVM.SyncErrorVM>
    {
        public SyncErrorsListAdapter(Android.App.Activity context, List<SyncResultsDialogVM.SyncErrorVM> items)
            : base(Resource.Layout.list_error_item, context, items)
        {

        }

        /// <summary>
        /// Each row shows the same red error icon next to that item's ErrorText.
        /// </summary>
        protected override void GetView(SyncResultsDialogVM.SyncErrorVM item, View convertView)
        {
            var icon = convertView.FindViewById<ImageView>(Resource.Id.icon);
            icon.SetBackgroundResource(Resource.Drawable.ic_error_red_24);

            var label = convertView.FindViewById<TextView>(Resource.Id.text);
            label.Text = item.ErrorText;
        }
    }
}
