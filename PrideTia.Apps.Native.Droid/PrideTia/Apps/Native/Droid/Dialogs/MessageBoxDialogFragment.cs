/*
 * Shows a message box dialog from a MessageBoxDialogVM, with a title, a message, a close button
 * and an optional action button. Unlike the fragments based on DialogFragmentBase, it takes its
 * view model and wait semaphore through the constructor and inflates its own layout. Button clicks
 * are forwarded to the view model. When the view is destroyed, the semaphore is released once so
 * whoever waits on it can continue, and then the view model is disposed.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using System.Threading;
using static Android.Views.View;

namespace PrideTia.Apps.Native.Droid.Dialogs;

public class MessageBoxDialogFragment : AndroidX.Fragment.App.DialogFragment
{
    private SemaphoreSlim waitSemaphore;
    private MessageBoxDialogVM ViewModel { get; set; }

    public MessageBoxDialogFragment(MessageBoxDialogVM viewModel, SemaphoreSlim waitSemaphore)
    {
        this.waitSemaphore = waitSemaphore;
        ViewModel = viewModel;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        try
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // NoTitle is requested before the dialog gets its content, so the window shows no
            // title bar of its own and the layout's subject text takes that role.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        try
        {
            View view = inflater.Inflate(Resource.Layout.DialogMessageBox, container, false);

            view.FindViewById<TextView>(Resource.Id.txtSubject).Text = ViewModel.Title;
            view.FindViewById<TextView>(Resource.Id.txtMessage).Text = ViewModel.Message;

            var btnClose = view.FindViewById<Button>(Resource.Id.btnClose);
            btnClose.Click += BtnClose_Click;
            btnClose.Text = ViewModel.CloseButtonText;

            var btnAction = view.FindViewById<Button>(Resource.Id.btnAction);
            string actionText = ViewModel.ActionButtonText;
            // A null or empty action text hides the button with Gone, so it takes no space and
            // gets no click handler, which leaves Close as the only button.
            if (String.IsNullOrEmpty(actionText))
            {
                btnAction.Visibility = ViewStates.Gone;
            }
            else
            {
                btnAction.Text = actionText;
                btnAction.Click += BtnAction_Click;
            }

            return view;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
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

    private void BtnClose_Click(object sender, EventArgs e)
    {
        try
        {
            // Close is mapped to the view model's back command, and the fragment does not dismiss
            // itself here.
            ViewModel.OnBackCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    public override void OnDestroyView()
    {
        try
        {
            base.OnDestroyView();
            // Clearing the field after Release makes any later OnDestroyView skip this step, so
            // the semaphore's count goes up at most once for this fragment.
            if (waitSemaphore != null)
            {
                waitSemaphore.Release(1);
                waitSemaphore = null;
            }
            // The view model is disposed only after the waiter has been released, and any
            // exception here is reported rather than rethrown.
            ViewModel.Dispose();
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }
}
