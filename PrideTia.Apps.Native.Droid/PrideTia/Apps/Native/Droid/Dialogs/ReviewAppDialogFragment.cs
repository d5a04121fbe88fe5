/*
 * Shows a rate-the-app prompt as an untitled dialog, fills its title, message and three button
 * labels from a ReviewAppDialogVM, and routes each button click to one view model command. The
 * view model arrives only through the second constructor; the parameterless one leaves it null,
 * which OnCreateView treats as a signal to dismiss. Failures while building the dialog or its view
 * are reported as fatal and rethrown, while failures in click handlers are reported but not
 * rethrown.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs.Startup;
using System;

namespace PrideTia.Apps.Native.Droid.Dialogs;

/// <summary>
/// Rate-the-app prompt with three choices, each passed straight on to the view model.
/// </summary>
public class ReviewAppDialogFragment : AndroidX.Fragment.App.DialogFragment
{
    /// <summary>
    /// Set only by the constructor that takes a view model, so it stays null after the
    /// parameterless constructor and OnCreateView must check it first.
    /// </summary>
    private ReviewAppDialogVM ViewModel { get; set; }

    /// <summary>
    /// Leaves ViewModel null, so a fragment built this way dismisses itself as soon as its view is
    /// requested.
    /// </summary>
    public ReviewAppDialogFragment()
    {
    }

    public ReviewAppDialogFragment(ReviewAppDialogVM viewModel)
    {
        ViewModel = viewModel;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        try
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // NoTitle must be requested before the window content is set, so it happens here
            // rather than in OnCreateView.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            // Rethrown after reporting so dialog creation fails instead of continuing without a
            // dialog.
            throw;
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        try
        {
            if (ViewModel == null)
            {
                // Re-created by the system without its view model: close the prompt.
                DismissAllowingStateLoss();
                return null;
            }

            // Inflated without attaching because the fragment adds the returned view to the dialog
            // itself.
            View view = inflater.Inflate(Resource.Layout.ReviewApp, container, false);

            view.FindViewById<TextView>(Resource.Id.titleRateThisApp).Text = ViewModel.Title;
            view.FindViewById<TextView>(Resource.Id.txtMessageRateThisApp).Text = ViewModel.MessageRateThisApp;

            var remindLaterButton = view.FindViewById<Button>(Resource.Id.btnRemindMeLater);
            remindLaterButton.Text = ViewModel.ButtonLabelRemindMeLater;
            var rateNowButton = view.FindViewById<Button>(Resource.Id.btnRateNow);
            rateNowButton.Text = ViewModel.ButtonLabelRateNow;
            var dontAskAgain = view.FindViewById<Button>(Resource.Id.btnDontAskAgain);
            dontAskAgain.Text = ViewModel.ButtonLabelDontAskAgain;

            // Each button calls exactly one view model command; the fragment never dismisses
            // itself after a click.
            remindLaterButton.Click += BtnRemindMeLater_Click;
            rateNowButton.Click += BtnRateNow_Click;
            dontAskAgain.Click += BtnDontAskAgain_Click;

            // Cancelling by an outside tap or the back key dismisses the prompt without calling
            // any of the three commands.
            Dialog.SetCanceledOnTouchOutside(true);
            // SetStyle normally takes effect only before the dialog is created, so calling it here
            // may not change the dialog already shown.
            SetStyle((int)DialogFragmentStyle.NoFrame, 0);
            Cancelable = true;

            return view;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
        }
    }

    private void BtnRemindMeLater_Click(object sender, EventArgs e)
    {
        // Errors are reported here and not rethrown, so they do not escape the click event; the
        // other two handlers work the same way.
        try
        {
            ViewModel.OnRemindLaterCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BtnRateNow_Click(object sender, EventArgs e)
    {
        try
        {
            ViewModel.OnRateCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BtnDontAskAgain_Click(object sender, EventArgs e)
    {
        try
        {
            ViewModel.OnDontAskMeAgainCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
