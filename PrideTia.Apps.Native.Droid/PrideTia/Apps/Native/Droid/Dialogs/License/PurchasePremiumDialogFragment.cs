/*
 * Shows a premium purchase dialog whose message, alert and button visibility are copied from a
 * PurchasePremiumDialogVM and then kept current through its PropertyChanged events. OnCreateView
 * looks up the controls and fills them from the view model. It then hooks the two buttons to the
 * view model's purchase and restore commands, subscribes to property changes, and only then awaits
 * the view model's Load. Any exception from setup or from a command goes to
 * GlobalExceptionHandler.HandleUnexpectedErrorFatal.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs.License;
using System;
using System.ComponentModel;

namespace PrideTia.Apps.Native.Droid.Dialogs.License
{
    public class PurchasePremiumDialogFragment : DialogFragmentBase<PurchasePremiumDialogVM>
    {
        #region ---------------------------- Controls ----------------------------

        /// <summary>
        /// Held as fields because ViewModel_PropertyChanged writes to them after setup; the
        /// premium-required text view is only written once and stays local.
        /// </summary>
        Button btnGoPremium;
        Button btnRestore;
        TextView txtAlert;

        #endregion

        #region ---------------------------- Constructors ----------------------------

        /// <summary>
        /// Inflates the DialogPremiumPurchase layout; the two flags are passed through to
        /// DialogFragmentBase as given.
        /// </summary>
        public PurchasePremiumDialogFragment() : base(Resource.Layout.DialogPremiumPurchase, true, false)
        {

        }

        #endregion

        #region ---------------------------- Life Cycle Events ----------------------------

        /// <summary>
        /// Runs as async void, so no caller can observe its result; failures, including ones thrown
        /// by Load after the await, are seen only by the catch below.
        /// </summary>
        public override async void OnCreateView()
        {
            try
            {
                //Initialize
                var txtPremiumRequired = this.layout.FindViewById<TextView>(Resource.Id.txtMessagePremiumRequired);
                this.txtAlert = this.layout.FindViewById<TextView>(Resource.Id.txtAlert);
                this.btnGoPremium = this.layout.FindViewById<Button>(Resource.Id.btnGoPremium);
                this.btnRestore = this.layout.FindViewById<Button>(Resource.Id.btnRestore);

                //Initial
                txtPremiumRequired.Text = this.ViewModel.TextMessagePremiumRequired;
                // A null alert becomes an empty string, and the alert is shown only when the text
                // is non-empty, so both null and "" hide it.
                this.txtAlert.Text = this.ViewModel.AlertText ?? "";
                this.txtAlert.Visibility = (!string.IsNullOrEmpty(this.ViewModel.AlertText)).ToVisibility();
                this.btnGoPremium.Text = this.ViewModel.ButtonLabelGoPremium;
                this.btnGoPremium.Visibility = this.ViewModel.ButtonGoPremiumVisible.ToVisibility();
                this.btnRestore.Text = this.ViewModel.ButtonLabelRestore;
                // The restore button follows ButtonGoPremiumVisible as well, so both buttons
                // appear and disappear together; the restore label is set only here.
                this.btnRestore.Visibility = this.ViewModel.ButtonGoPremiumVisible.ToVisibility();

                //Wire up events
                this.btnGoPremium.Click += BtnGoPremium_Click;
                // Click handlers and the property subscription are attached before Load is
                // awaited, so values the view model changes while loading still reach the
                // controls.
                this.btnRestore.Click += BtnRestore_Click;

                //Listen to view model
                this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                //Load
                await this.ViewModel.Load();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        #endregion

        #region ---------------------------- Control Events ----------------------------

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only three properties are mirrored; a later change to the premium-required message
            // or the restore label leaves the controls as first filled.
            switch (e.PropertyName)
            {
                case nameof(this.ViewModel.AlertText):

                    this.txtAlert.Text = this.ViewModel.AlertText ?? "";
                    this.txtAlert.Visibility = (!string.IsNullOrEmpty(this.ViewModel.AlertText)).ToVisibility();

                    break;

                case nameof(this.ViewModel.ButtonLabelGoPremium):

                    this.btnGoPremium.Text = this.ViewModel.ButtonLabelGoPremium;

                    break;

                case nameof(this.ViewModel.ButtonGoPremiumVisible):

                    // One flag drives both buttons, matching the initial setup in OnCreateView.
                    this.btnGoPremium.Visibility = this.ViewModel.ButtonGoPremiumVisible.ToVisibility();
                    this.btnRestore.Visibility = this.ViewModel.ButtonGoPremiumVisible.ToVisibility();

                    break;
            }
        }

        /// <summary>
        /// Async void click handler; the try/catch is the only place an exception from the purchase
        /// command can be caught, since no caller awaits this.
        /// </summary>
        private async void BtnGoPremium_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnPurchaseCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Same pattern as the purchase button: await the view model's restore command and send any
        /// failure to the fatal handler.
        /// </summary>
        private async void BtnRestore_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnRestoreCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        
        #endregion
    }
}
