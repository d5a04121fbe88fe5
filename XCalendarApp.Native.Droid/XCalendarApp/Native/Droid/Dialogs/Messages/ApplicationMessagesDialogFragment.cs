/*
 * Lists application messages in a toolbar dialog and opens one when it is tapped. OnCreateView
 * binds a nested ApplicationMessagesListAdapter to the view model's ApplicationMessages list and
 * routes item clicks to the tapped item's OnSelectErrorCommand. It also subscribes to
 * PropertyChanged, so a replaced ApplicationMessages list is pushed into the same adapter through
 * RefreshItems. The adapter uses cell_app_message for each row and fills in an icon chosen from
 * the message type plus the subject text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Util;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Dialogs.Messages;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Messages
{
    public class ApplicationMessagesDialogFragment : DialogFragmentBase<ApplicationMessagesDialogVM>
    {
        /// <summary>
        /// Created in OnCreateView and used by the click and property handlers, which therefore
        /// depend on OnCreateView having run first.
        /// </summary>
        ApplicationMessagesListAdapter adapter;


        public ApplicationMessagesDialogFragment(ApplicationMessagesDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_application_messages, vm, true, waitSemaphore) { }

        public override void OnCreateView()
        {
            try
            {
                // retrieve view
                var listView = layout.FindViewById<ListView>(Resource.Id.applicationMessagesList);

                // create adapter
                adapter = new ApplicationMessagesListAdapter(MainActivity.Instance, ViewModel.ApplicationMessages);

                // set to List view
                listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;

                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// e.Position is the tapped row's index, which the adapter's indexer maps back to the
        /// ApplicationMessageVM shown in that row.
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

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only a change of the whole ApplicationMessages property refreshes the rows;
                // other property names are ignored.
                if (e. PropertyName == nameof(ViewModel.ApplicationMessages))
                {
                    adapter.RefreshItems(ViewModel.ApplicationMessages);
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }


        public class ApplicationMessagesListAdapter : BaseListAdapter<ApplicationMessagesDialogVM.ApplicationMessageVM>
        {
            public ApplicationMessagesListAdapter(global::Android.App.Activity context, List<ApplicationMessagesDialogVM.ApplicationMessageVM> items)
                : base(Resource.Layout.cell_app_message, context, items)
            {
            }

            /// <summary>
            /// Fills one row view. GetMessageTypeIconResource turns the message type into a
            /// drawable id, which is set as the icon's background, and the subject goes into the
            /// text view.
            /// </summary>
            protected override void GetView(ApplicationMessagesDialogVM.ApplicationMessageVM item, View convertView)
            {
                var iconDrawableId = item.MessageType.GetMessageTypeIconResource();
                convertView.FindViewById<ImageView>(Resource.Id.applicationMessageIcon).SetBackgroundResource(iconDrawableId);

                convertView.FindViewById<TextView>(Resource.Id.applicationMessageSubject).Text = item.Subject;
            }
        }
    }
}
