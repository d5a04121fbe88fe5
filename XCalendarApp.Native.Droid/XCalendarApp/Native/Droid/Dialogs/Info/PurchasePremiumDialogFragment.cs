/*
 * Shows the premium purchase dialog and keeps it in step with its view model while the price is
 * fetched. OnCreateView stores the alert label and both buttons in fields, fills them from the
 * current view model values, subscribes to PropertyChanged, then awaits Load. Later property
 * changes rewrite only the affected views. The purchase and restore buttons share one visibility
 * flag, ButtonGoPremiumVisible, both at start and on change. Button clicks await the async
 * purchase or restore commands inside try blocks, so failures reach
 * GlobalExceptionHandler.HandleUnexpectedErrorFatal.
 */
using System;
using System.ComponentModel;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Info
{
    public class PurchasePremiumDialogFragment : DialogFragmentBase<PurchasePremiumDialogVM>
    {
        /// <summary>
        /// These are kept as fields because ViewModel_PropertyChanged updates them after
        /// OnCreateView has returned.
        /// </summary>
        private Button btnGoPremium;
        private Button btnRestore;
        private TextView txtAlert;

        public PurchasePremiumDialogFragment(PurchasePremiumDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_purchase_premium, vm, true, waitSemaphore) { }

        /// <summary>
        /// This is async void. The await of Load sits inside the try, so a failing load is still
        /// reported to the global handler.
        /// </summary>
        public override async void OnCreateView()
        {
            try
            {
                // views
                var textMessagePremiumRequired = layout.FindViewById<TextView>(Resource.Id.messBoxText);
                txtAlert = layout.FindViewById<TextView>(Resource.Id.alertText);
                btnGoPremium = layout.FindViewById<Button>(Resource.Id.goPremiumButton);
                btnRestore = layout.FindViewById<Button>(Resource.Id.restoreButton);

                // fill in values
                textMessagePremiumRequired.Text = ViewModel.TextMessagePremiumRequired;

                // A null AlertText becomes an empty label. The label is visible only when the text
                // is neither null nor empty.
                txtAlert.Text = ViewModel.AlertText ?? "";
                txtAlert.Visibility = (!string.IsNullOrEmpty(ViewModel.AlertText)).ToVisibility();

                // "Purchase Premium" button: [Buy now - 4.99 EUR]
                btnGoPremium.Text = ViewModel.ButtonLabelGoPremium;
                btnGoPremium.Visibility = ViewModel.ButtonGoPremiumVisible.ToVisibility();

                // "Restore Premium" button: [Restore Purchase]
                btnRestore.Text = ViewModel.ButtonLabelRestore;
                btnRestore.Visibility = ViewModel.ButtonGoPremiumVisible.ToVisibility();

                // callbacks
                btnGoPremium.Click += BtnGoPremium_Click;
                btnRestore.Click += BtnRestore_Click;

                // Subscribed before Load is awaited, so property changes raised while loading,
                // such as a new purchase button label, reach the views. The fields above must
                // already be set, because the handler dereferences them.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                // retrieve the IAB price in the background since network operations can take time
                await ViewModel.Load();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property names other than the three handled here are ignored.
            switch (e.PropertyName)
            {
                // lables
                case nameof(ViewModel.AlertText):
                    txtAlert.Text = ViewModel.AlertText ?? "";
                    txtAlert.Visibility = (!string.IsNullOrEmpty(ViewModel.AlertText)).ToVisibility();
                    break;
                case nameof(ViewModel.ButtonLabelGoPremium):
                    btnGoPremium.Text = ViewModel.ButtonLabelGoPremium;
                    break;
                // buttons
                case nameof(ViewModel.ButtonGoPremiumVisible):
                    btnGoPremium.Visibility = ViewModel.ButtonGoPremiumVisible.ToVisibility();
                    btnRestore.Visibility = ViewModel.ButtonGoPremiumVisible.ToVisibility();
                    break;
            }
        }

        private async void BtnGoPremium_Click(object sender, EventArgs e)
        {
            try
            {
                await ViewModel.OnPurchaseCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
        private async void BtnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                await ViewModel.OnRestoreCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
