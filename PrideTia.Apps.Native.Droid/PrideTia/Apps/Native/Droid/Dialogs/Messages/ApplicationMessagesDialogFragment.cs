/*
 * Shows a dialog listing application messages from an ApplicationMessagesDialogVM, each row
 * showing an icon chosen by message type and the message subject. OnCreateView binds a list
 * adapter to the view model's ApplicationMessages list and forwards a tapped row to that item's
 * OnSelectErrorCommand. It also refreshes the adapter whenever the view model reports a new
 * ApplicationMessages value. GetMessageTypeIconResource maps a message type to the drawable each
 * row displays.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.UI.Droid;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Messages;
using System;
using System.ComponentModel;

namespace PrideTia.Apps.Native.Droid.Dialogs.Messages
{
    public class ApplicationMessagesDialogFragment : DialogFragmentBase<ApplicationMessagesDialogVM>
    {
        /// <summary>
        /// Kept as a field so the click and property-change handlers reach the same adapter the
        /// list view is showing.
        /// </summary>
        ApplicationMessagesListAdapter adapter;
        public ApplicationMessagesDialogFragment() : base(Resource.Layout.DialogApplicationMessages, true, false)
        {

        }
        public override void OnCreateView()
        {
            try
            {
                var listView = layout.FindViewById<ListView>(Resource.Id.applicationMessagesListView);

                // The adapter is created before the subscription below, because the change handler
                // calls RefreshItems on it.
                this.adapter = new ApplicationMessagesListAdapter(MainActivity, ViewModel.ApplicationMessages);

                listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;

                //Listen to Property Changes
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The list position indexes straight into the adapter's items, so tapping the
                // third row selects the third message.
                var clickedItem = this.adapter[e.Position];

                clickedItem.OnSelectErrorCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    // Only a new ApplicationMessages value causes a refresh; the whole list is
                    // handed to the adapter again.
                    case nameof(ViewModel.ApplicationMessages):

                        this.adapter.RefreshItems(ViewModel.ApplicationMessages);

                        break;

                    default: break;
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        /// <summary>
        /// Fills rows from the list_error_item layout; GetView receives one message and the row
        /// view to populate with it.
        /// </summary>
        public class ApplicationMessagesListAdapter : BaseListAdapter<ApplicationMessagesDialogVM.ApplicationMessageVM>
        {
            public ApplicationMessagesListAdapter(Android.App.Activity context, System.Collections.Generic.List<ApplicationMessagesDialogVM.ApplicationMessageVM> items) : base(Resource.Layout.list_error_item, context, items)
            {
            }

            protected override void GetView(ApplicationMessagesDialogVM.ApplicationMessageVM item, View convertView)
            {
                // The icon is applied as the image view's background resource rather than its
                // image source.
                var iconResource = item.MessageType.GetMessageTypeIconResource();

                var icon = convertView.FindViewById<ImageView>(Resource.Id.icon);

                icon.SetBackgroundResource(iconResource);

                convertView.FindViewById<TextView>(Resource.Id.text).Text = item.Subject;
            }
        }
    }

    public static class ApplicationMessageTypeExtensions
    {
        public static int GetMessageTypeIconResource(this ApplicationMessageType applicationMessageType)
        {
            switch (applicationMessageType)
            {
                case ApplicationMessageType.Error:

                    return Resource.Drawable.ic_error_red_24;

                case ApplicationMessageType.Warning:

                    return Resource.Drawable.ic_warning_orange_24;

                // Every type other than Error and Warning falls back to the gray info icon.
                default:

                    return Resource.Drawable.ic_info_gray_24;
            }
        }
    }
}
