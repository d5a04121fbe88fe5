/*
 * Shows one application message in full. OnCreateView writes the subject with a type icon on its
 * left, the message text, and an optional action button, all taken from the view model. The button
 * appears and gets its click handler only when ActionText has content; clicking it calls
 * OnActionCommand. Errors are reported to GlobalExceptionHandler.HandleUnexpectedErrorFatal.
 */
using System;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Views.Dialogs.Messages;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Sync
{
    public class ApplicationMessageDetailsDialogFragment : DialogFragmentBase<ApplicationMessageDetailsDialogVM>
    {
        public ApplicationMessageDetailsDialogFragment(ApplicationMessageDetailsDialogVM vm, SemaphoreSlim waitSemaphore)
            : base(Resource.Layout.dialog_application_message_details, vm, true, waitSemaphore) { }

        public override void OnCreateView()
        {
            try
            {
                // retrieve view
                var txtApplicationMessageSubject = layout.FindViewById<TextView>(Resource.Id.applicationMessageSubject);
                txtApplicationMessageSubject.Text = ViewModel.MessageSubject;
                // The arguments are the left, top, right and bottom drawable ids. 0 means no
                // drawable, so only the left icon is set.
                txtApplicationMessageSubject.SetCompoundDrawablesWithIntrinsicBounds(
                    ViewModel.MessageType.GetMessageTypeIconResource(),
                    0, 0, 0);

                layout.FindViewById<TextView>(Resource.Id.applicationMessageText).Text = ViewModel.MessageText;

                var btnMessageAction = layout.FindViewById<Button>(Resource.Id.applicationMessageAction);
                var actionText = ViewModel.ActionText;

                // Gone removes the button from the layout entirely, so a null or empty ActionText
                // leaves no gap and no handler attached.
                if (string.IsNullOrEmpty(actionText))
                {
                    btnMessageAction.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnMessageAction.Text = actionText;
                    btnMessageAction.Click += BtnAction_Click;
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void BtnAction_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnActionCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
