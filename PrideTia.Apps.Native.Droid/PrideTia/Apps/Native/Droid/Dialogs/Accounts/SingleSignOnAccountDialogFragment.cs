/*
 * Keeps a status line in step with the view model. OnCreateView fills the account header, copies
 * the current StatusText once, and then subscribes to PropertyChanged, so later changes overwrite
 * the text. Changes to any other property are ignored. Errors in setup or in the handler go to the
 * fatal handler.
 */
using Android.Widget;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using BraneLin.Apps.Common.ExceptionHandling;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts
{
    /// <summary>
    /// Dialog for an account that signs on by itself (the view model connects as soon as it exists);
    /// it shows the account type and the view model's StatusText.
    /// </summary>
    public class SingleSignOnAccountDialogFragment : DialogFragmentBase<SingleSignOnAccountDialogVM>
    {
        private TextView txtStatus;

        public SingleSignOnAccountDialogFragment() : base(Resource.Layout.DialogSingleSignOnAccount, true, false)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                layout.SetAccountInfo(ViewModel.AccountInfo);

                txtStatus = layout.FindViewById<TextView>(Resource.Id.txtStatus);
                // Copied before subscribing, because the handler only reacts to later changes.
                txtStatus.Text = ViewModel.StatusText;

                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(ViewModel.StatusText))
                {
                    // txtStatus was assigned before the subscription, so it is only null here if
                    // the layout lacks that id.
                    txtStatus.Text = ViewModel.StatusText;
                }
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
