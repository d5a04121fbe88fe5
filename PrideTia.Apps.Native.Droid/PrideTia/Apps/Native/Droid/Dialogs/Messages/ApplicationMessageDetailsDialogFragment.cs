/*
 * Shows one application message in the shared dialog frame, with a subject and an icon chosen by
 * message type, the body text and an optional action button. DialogFragmentBase inflates the
 * layout and calls OnCreateView() once the toolbar, layout and busy layers exist. ViewModel must
 * already be set, for example through Init, before the view is created.
 */
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs.Messages;
using PrideTia.Apps.ViewModels.Interfaces;
using System;

namespace PrideTia.Apps.Native.Droid.Dialogs.Messages;

public class ApplicationMessageDetailsDialogFragment : DialogFragmentBase<ApplicationMessageDetailsDialogVM>
{
    public ApplicationMessageDetailsDialogFragment() : base(Resource.Layout.DialogApplicationMessageDetails, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            var txtSubject = layout.FindViewById<TextView>(Resource.Id.txtSubject);
            txtSubject.Text = ViewModel.MessageSubject;
            // The icon goes at the start (left) of the subject, and the three zeros leave the
            // other sides without drawables.
            txtSubject.SetCompoundDrawablesWithIntrinsicBounds(
                    ViewModel.MessageType.GetMessageTypeIconResource(), 0, 0, 0);
            var txtMessage = layout.FindViewById<TextView>(Resource.Id.txtMessage);
            txtMessage.Text = ViewModel.MessageText;

            var btnAction = layout.FindViewById<Button>(Resource.Id.btnAction);
            string actionText = ViewModel.ActionText;
            // When there is no action text, the button is removed from the layout and gets no
            // click handler.
            if (String.IsNullOrEmpty(actionText))
            {
                btnAction.Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                btnAction.Text = actionText;
                btnAction.Click += BtnAction_Click;
            }

        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

    private void BtnAction_Click(object sender, EventArgs e)
    {
        try
        {
            ViewModel.OnActionCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
