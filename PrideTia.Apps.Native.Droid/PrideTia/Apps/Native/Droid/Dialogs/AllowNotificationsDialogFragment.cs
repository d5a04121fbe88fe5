/*
 * Connects the notification prompt's layout to its view model. OnCreateView sets the toolbar title
 * and hooks up the button, and the click handler asks for the permission before leaving through
 * the view model's back command. Any exception in either step goes to the global fatal handler.
 */
using Android;
using Android.Widget;
using AndroidX.Core.App;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs;
using System;

namespace PrideTia.Apps.Native.Droid.Dialogs;

/// <summary>
/// Prompt about allowing reminder notifications: the button asks Android for the notification
/// permission and closes the prompt; back closes it without asking.
/// </summary>
public class AllowNotificationsDialogFragment : DialogFragmentBase<AllowNotificationsDialogVM>
{
    public AllowNotificationsDialogFragment() : base(Resource.Layout.DialogAllowNotifications)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            toolbar.Title = ViewModel.Title;

            var btnAllowNotifications = layout.FindViewById<Button>(Resource.Id.btnAllowNotifications);
            btnAllowNotifications.Click += BtnAllowNotifications_Click;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

    private void BtnAllowNotifications_Click(object sender, EventArgs e)
    {
        try
        {
            // RequestPermissions returns at once. The system dialog shows afterwards, and its
            // answer arrives in the activity's permission callback with request code 0.
            ActivityCompat.RequestPermissions(MainActivity, new[] { Manifest.Permission.PostNotifications }, 0);
            ViewModel.OnBackCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
