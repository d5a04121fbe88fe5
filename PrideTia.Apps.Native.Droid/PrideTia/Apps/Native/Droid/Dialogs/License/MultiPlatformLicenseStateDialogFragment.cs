/*
 * Binds a licence-status dialog to its view model in one direction: the view model's boolean and
 * text properties drive the visibility and text of controls in the store, account connection,
 * account licence and installation groups, and button taps call the matching view model commands.
 * OnCreateView first looks up every control in the base class's layout. It then copies the current
 * view model state onto the controls, attaches the click handlers, subscribes to property changes
 * and only then awaits the view model's Load. From that point ViewModel_PropertyChanged reapplies
 * the same mappings one property at a time. Errors in setup and in the command handlers are passed
 * to the global exception handler.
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
    /// <summary>
    /// Shows three licence sections (store, account, installation) and keeps every control in step
    /// with the view model through property-change notifications.
    /// </summary>
    public class MultiPlatformLicenseStateDialogFragment : DialogFragmentBase<MultiPlatformLicenseStateDialogVM>
    {
        #region Controls

        /// <summary>
        /// Store group: info container, premium-licence row, no-licence hint, purchase button and
        /// error text. Every control field is assigned in OnCreateView and stays null until then.
        /// </summary>
        LinearLayout layoutStoreInfo;
        LinearLayout layoutStorePremiumLicense;
        TextView txtNoStoreLicensesFound;
        Button btnPurchaseStorePremium;
        TextView txtStoreError;

        /// <summary>
        /// Connect hint text and the connect/register button, which show and hide together on one
        /// view model flag.
        /// </summary>
        TextView txtConnectInfo;
        Button btnConnectRegister;

        /// <summary>
        /// Account group. The TitleBlock controls show their value only through SubTitle, and the
        /// details container is the part that swaps with the account error text.
        /// </summary>
        LinearLayout layoutAccountInfo;
        LinearLayout layoutAccountInfoDetails;
        global::Controls.TitleBlock txtAccountEmail;
        global::Controls.TitleBlock txtAccountId;
        TextView txtAccountInfoError;
        Button btnDisconnect;
        Button btnManageAccount;
        /// <summary>
        /// Account licence subsection, with its own outer flag and its own details/error pair.
        /// </summary>
        LinearLayout layoutAccountLicenseInfo;
        LinearLayout layoutAccountLicenseInfoDetails;
        LinearLayout layoutAccountPremiumLicense;
        TextView txtNoAccountLicensesFound;
        TextView txtAccountLicenseError;

        /// <summary>
        /// Installation group, with the same details/error pair plus separate add and remove
        /// buttons.
        /// </summary>
        LinearLayout layoutInstallationInfo;
        LinearLayout layoutInstallationInfoDetails;
        global::Controls.TitleBlock txtCurrentInstallationId;
        global::Controls.TitleBlock txtInstallationStatus;
        Button btnAddInstallation;
        Button btnRemoveInstallation;
        TextView txtInstallationError;
        #endregion

        #region ---------------------------- Constructors ----------------------------

        /// <summary>
        /// The layout resource is passed to the base class, which supplies the `layout` view that
        /// OnCreateView searches. The two boolean arguments are interpreted by the base class.
        /// </summary>
        public MultiPlatformLicenseStateDialogFragment() : base(Resource.Layout.DialogMultiPlatformLicenseState, true, false)
        {

        }

        #endregion

        #region ---------------------------- Life Cycle Events ----------------------------

        /// <summary>
        /// Async void so the view model can load after the controls are shown; exceptions after the
        /// await still land in the catch because the await is inside the try.
        /// </summary>
        public override async void OnCreateView()
        {
            // Lookups, state copies, subscriptions and Load all share the single catch below. For
            // example, a view id missing from the layout makes FindViewById return null, and the
            // first property set on that field then throws into this catch.
            try
            {
                //Controls
                layoutStoreInfo = layout.FindViewById<LinearLayout>(Resource.Id.layoutStoreInfo);
                layoutStorePremiumLicense = layout.FindViewById<LinearLayout>(Resource.Id.layoutStorePremiumLicense);
                txtNoStoreLicensesFound = layout.FindViewById<TextView>(Resource.Id.txtNoStoreLicensesFound);
                btnPurchaseStorePremium = layout.FindViewById<Button>(Resource.Id.btnPurchaseStorePremium);
                txtStoreError = layout.FindViewById<TextView>(Resource.Id.txtStoreError);

                txtConnectInfo = layout.FindViewById<TextView>(Resource.Id.txtConnectInfo);
                btnConnectRegister = layout.FindViewById<Button>(Resource.Id.btnConnectRegister);

                layoutAccountInfo = layout.FindViewById<LinearLayout>(Resource.Id.layoutAccountInfo);
                layoutAccountInfoDetails = layout.FindViewById<LinearLayout>(Resource.Id.layoutAccountInfoDetails);
                txtAccountEmail = layout.FindViewById<global::Controls.TitleBlock>(Resource.Id.txtAccountEmail);
                txtAccountId = layout.FindViewById<global::Controls.TitleBlock>(Resource.Id.txtAccountId);
                txtAccountInfoError = layout.FindViewById<TextView>(Resource.Id.txtAccountInfoError);
                btnDisconnect = layout.FindViewById<Button>(Resource.Id.btnDisconnect);
                btnManageAccount = layout.FindViewById<Button>(Resource.Id.btnManageAccount);
                layoutAccountLicenseInfo = layout.FindViewById<LinearLayout>(Resource.Id.layoutAccountLicenseInfo);
                layoutAccountLicenseInfoDetails = layout.FindViewById<LinearLayout>(Resource.Id.layoutAccountLicenseInfoDetails);
                layoutAccountPremiumLicense = layout.FindViewById<LinearLayout>(Resource.Id.layoutAccountPremiumLicense);
                txtNoAccountLicensesFound = layout.FindViewById<TextView>(Resource.Id.txtNoAccountLicensesFound);
                txtAccountLicenseError = layout.FindViewById<TextView>(Resource.Id.txtAccountLicenseError);

                layoutInstallationInfo = layout.FindViewById<LinearLayout>(Resource.Id.layoutInstallationInfo);
                layoutInstallationInfoDetails = layout.FindViewById<LinearLayout>(Resource.Id.layoutInstallationInfoDetails);
                txtCurrentInstallationId = layout.FindViewById<global::Controls.TitleBlock>(Resource.Id.txtCurrentInstallationId);
                txtInstallationStatus = layout.FindViewById<global::Controls.TitleBlock>(Resource.Id.txtInstallationStatus);
                btnAddInstallation = layout.FindViewById<Button>(Resource.Id.btnAddInstallation);
                btnRemoveInstallation = layout.FindViewById<Button>(Resource.Id.btnRemoveInstallation);
                txtInstallationError = layout.FindViewById<TextView>(Resource.Id.txtInstallationError);

                //Display inital state
                layoutStoreInfo.Visibility = (!this.ViewModel.StoreErrorVisible).ToVisibility();
                // Every visibility flag goes through the same ToVisibility conversion that the
                // change handler uses, so the initial and updated states are computed the same
                // way.
                layoutStorePremiumLicense.Visibility = this.ViewModel.StorePremiumVisible.ToVisibility();
                txtNoStoreLicensesFound.Visibility = this.ViewModel.StoreNoLicenseVisible.ToVisibility();
                btnPurchaseStorePremium.Visibility = this.ViewModel.StorePurchaseVisible.ToVisibility();
                txtStoreError.Visibility = this.ViewModel.StoreErrorVisible.ToVisibility();
                // Null texts from the view model are shown as empty strings so the views never
                // receive null.
                txtStoreError.Text = this.ViewModel.StoreErrorText ?? string.Empty;

                // The connect hint text and the connect button share one visibility flag.
                txtConnectInfo.Visibility = this.ViewModel.ButtonConnectVisible.ToVisibility();
                // The text is set even while the hint is hidden, so it is already current when
                // ButtonConnectVisible turns true.
                txtConnectInfo.Text = this.ViewModel.TextConnectInfo ?? string.Empty;
                btnConnectRegister.Visibility = this.ViewModel.ButtonConnectVisible.ToVisibility();

                // The outer account flag and the details/error flag are separate, so an error can
                // hide the details while the account block itself stays visible.
                layoutAccountInfo.Visibility = this.ViewModel.AccountInfoVisible.ToVisibility();
                // Account details hide while the account error shows; the same inverse pairing is
                // used for account licence details and installation details.
                layoutAccountInfoDetails.Visibility = (!this.ViewModel.AccountInfoErrorVisible).ToVisibility();
                // Only SubTitle is written; this class never sets the TitleBlock's title.
                txtAccountEmail.SubTitle = this.ViewModel.AccountEMail ?? string.Empty;
                txtAccountId.SubTitle = this.ViewModel.AccountId ?? string.Empty;
                txtAccountInfoError.Visibility = this.ViewModel.AccountInfoErrorVisible.ToVisibility();
                txtAccountInfoError.Text = this.ViewModel.AccountInfoErrorText ?? string.Empty;
                btnDisconnect.Visibility = this.ViewModel.ButtonDisconnectVisible.ToVisibility();
                btnManageAccount.Visibility = this.ViewModel.ButtonManageAccountVisible.ToVisibility();
                // The licence subsection has its own outer flag, so it can be shown or hidden
                // independently of AccountInfoVisible.
                layoutAccountLicenseInfo.Visibility = this.ViewModel.AccountLicenseInfoVisible.ToVisibility();
                layoutAccountLicenseInfoDetails.Visibility = (!this.ViewModel.AccountLicenseErrorVisible).ToVisibility();
                layoutAccountPremiumLicense.Visibility = this.ViewModel.AccountPremiumVisible.ToVisibility();
                txtNoAccountLicensesFound.Visibility = this.ViewModel.AccountNoLicenseVisible.ToVisibility();
                txtAccountLicenseError.Visibility = this.ViewModel.AccountLicenseErrorVisible.ToVisibility();
                txtAccountLicenseError.Text = this.ViewModel.AccountLicenseErrorText ?? string.Empty;

                // The installation group follows the same layout of flags as the account group: an
                // outer flag, a details/error pair and per-button flags.
                layoutInstallationInfo.Visibility = this.ViewModel.InstallationInfoVisible.ToVisibility();
                layoutInstallationInfoDetails.Visibility = (!this.ViewModel.InstallationErrorVisible).ToVisibility();
                txtCurrentInstallationId.SubTitle = this.ViewModel.InstallationId ?? string.Empty;
                txtInstallationStatus.SubTitle = this.ViewModel.InstallationStatusText ?? string.Empty;
                // Add and remove have separate flags, and nothing in this class forces exactly one
                // of them to show; that choice is left to the view model's values.
                btnAddInstallation.Visibility = this.ViewModel.ButtonAddInstallationVisible.ToVisibility();
                btnRemoveInstallation.Visibility = this.ViewModel.ButtonRemoveInstallationVisible.ToVisibility();
                txtInstallationError.Visibility = this.ViewModel.InstallationErrorVisible.ToVisibility();
                txtInstallationError.Text = this.ViewModel.InstallationErrorText ?? string.Empty;

                //Wire up events
                btnPurchaseStorePremium.Click += BtnPurchaseStorePremium_Click;
                btnConnectRegister.Click += BtnRegisterConnect_Click;
                btnDisconnect.Click += BtnDisconnect_Click;
                btnManageAccount.Click += BtnManageAccount_Click;
                btnAddInstallation.Click += BtnAddInstallation_Click;
                // Click handlers are attached only after the initial state is in place. The
                // PropertyChanged subscription that follows comes before Load, so any changes Load
                // raises while it runs are applied to the controls; subscribing after the await
                // would miss them.
                btnRemoveInstallation.Click += BtnRemoveInstallation_Click;
                
                //Listen to view model
                this.ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                //Load
                await this.ViewModel.Load();
            }
            catch (Exception ex)
            {
                // Any failure during setup or loading, including a faulted Load task, goes to this
                // one global handler; nothing else in this method reports it.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        #endregion

        #region ---------------------------- Control Events ----------------------------

        /// <summary>
        /// Each case mirrors the matching line of the initial state in OnCreateView; a new bound
        /// property needs both places updated. Unknown property names are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Unlike the other handlers this one has no try/catch, so an exception here propagates
            // to whoever raised the property change.
            switch (e.PropertyName)
            {
                // Keeps the same inverse pairing as the initial state: store info and store error
                // never show together.
                case nameof(this.ViewModel.StoreErrorVisible):

                    // Views are updated directly, with no switch to another thread, so this relies
                    // on the view model raising its notifications on the UI thread.
                    layoutStoreInfo.Visibility = (!this.ViewModel.StoreErrorVisible).ToVisibility();
                    // Worked case: when StoreErrorVisible changes to true, the line above
                    // evaluates ToVisibility(false) for layoutStoreInfo and this line evaluates
                    // ToVisibility(true) for txtStoreError.
                    txtStoreError.Visibility = this.ViewModel.StoreErrorVisible.ToVisibility();
                    
                    break;

                case nameof(this.ViewModel.StorePremiumVisible):

                    layoutStorePremiumLicense.Visibility = this.ViewModel.StorePremiumVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.StoreNoLicenseVisible):

                    txtNoStoreLicensesFound.Visibility = this.ViewModel.StoreNoLicenseVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.StorePurchaseVisible):

                    btnPurchaseStorePremium.Visibility = this.ViewModel.StorePurchaseVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.StoreErrorText):

                    // Only the text changes here. Whether the error is visible follows
                    // StoreErrorVisible separately, so new error text stays hidden until that flag
                    // is also raised as true.
                    txtStoreError.Text = this.ViewModel.StoreErrorText ?? string.Empty;

                    break;

                // Both connect controls follow one flag, matching the initial state.
                case nameof(this.ViewModel.ButtonConnectVisible):

                    txtConnectInfo.Visibility = this.ViewModel.ButtonConnectVisible.ToVisibility();
                    btnConnectRegister.Visibility = this.ViewModel.ButtonConnectVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.TextConnectInfo):

                    txtConnectInfo.Text = this.ViewModel.TextConnectInfo ?? string.Empty;

                    break;

                case nameof(this.ViewModel.AccountInfoVisible):

                    layoutAccountInfo.Visibility = this.ViewModel.AccountInfoVisible.ToVisibility();

                    break;

                // Details and error text swap visibility on the same flag.
                case nameof(this.ViewModel.AccountInfoErrorVisible):

                    // Both lines read the one flag, so a single notification always flips the
                    // details and the error text together.
                    layoutAccountInfoDetails.Visibility = (!this.ViewModel.AccountInfoErrorVisible).ToVisibility();
                    txtAccountInfoError.Visibility = this.ViewModel.AccountInfoErrorVisible.ToVisibility();
                    
                    break;

                case nameof(this.ViewModel.AccountEMail):

                    // Null maps to empty as in the initial state, so clearing the e-mail in the
                    // view model blanks the SubTitle rather than passing null.
                    txtAccountEmail.SubTitle = this.ViewModel.AccountEMail ?? string.Empty;

                    break;

                case nameof(this.ViewModel.AccountId):

                    txtAccountId.SubTitle = this.ViewModel.AccountId ?? string.Empty;

                    break;

                case nameof(this.ViewModel.AccountInfoErrorText):

                    txtAccountInfoError.Text = this.ViewModel.AccountInfoErrorText ?? string.Empty;

                    break;

                case nameof(this.ViewModel.ButtonDisconnectVisible):

                    // Disconnect and manage-account buttons each follow their own flag, and
                    // neither is tied to AccountInfoVisible here.
                    btnDisconnect.Visibility = this.ViewModel.ButtonDisconnectVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.ButtonManageAccountVisible):

                    btnManageAccount.Visibility = this.ViewModel.ButtonManageAccountVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.AccountLicenseInfoVisible):

                    // The outer licence flag is handled apart from AccountLicenseErrorVisible
                    // below, so the subsection can be hidden while its inner pair keeps its last
                    // state.
                    layoutAccountLicenseInfo.Visibility = this.ViewModel.AccountLicenseInfoVisible.ToVisibility();

                    break;

                // Account licence details and their error text swap visibility on the same flag.
                case nameof(this.ViewModel.AccountLicenseErrorVisible):

                    layoutAccountLicenseInfoDetails.Visibility = (!this.ViewModel.AccountLicenseErrorVisible).ToVisibility();
                    txtAccountLicenseError.Visibility = this.ViewModel.AccountLicenseErrorVisible.ToVisibility();
                    
                    break;

                case nameof(this.ViewModel.AccountPremiumVisible):

                    layoutAccountPremiumLicense.Visibility = this.ViewModel.AccountPremiumVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.AccountNoLicenseVisible):

                    txtNoAccountLicensesFound.Visibility = this.ViewModel.AccountNoLicenseVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.AccountLicenseErrorText):

                    txtAccountLicenseError.Text = this.ViewModel.AccountLicenseErrorText ?? string.Empty;

                    break;

                case nameof(this.ViewModel.InstallationInfoVisible):

                    // Hiding the installation group leaves its inner details, error and buttons at
                    // whatever visibility they last had; they show that state again when the group
                    // becomes visible.
                    layoutInstallationInfo.Visibility = this.ViewModel.InstallationInfoVisible.ToVisibility();

                    break;

                // Installation details and their error text swap visibility on the same flag.
                case nameof(this.ViewModel.InstallationErrorVisible):

                    layoutInstallationInfoDetails.Visibility = (!this.ViewModel.InstallationErrorVisible).ToVisibility();
                    txtInstallationError.Visibility = this.ViewModel.InstallationErrorVisible.ToVisibility();
                    
                    break;

                case nameof(this.ViewModel.InstallationId):

                    // The installation id and status are written only on their own notifications;
                    // a change to one does not refresh the other.
                    this.txtCurrentInstallationId.SubTitle = this.ViewModel.InstallationId ?? string.Empty;

                    break;

                case nameof(this.ViewModel.InstallationStatusText):

                    this.txtInstallationStatus.SubTitle = this.ViewModel.InstallationStatusText ?? string.Empty;

                    break;

                case nameof(this.ViewModel.ButtonAddInstallationVisible):

                    // The add and remove cases are independent, so showing one button does not
                    // hide the other unless the view model also raises that flag.
                    btnAddInstallation.Visibility = this.ViewModel.ButtonAddInstallationVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.ButtonRemoveInstallationVisible):

                    btnRemoveInstallation.Visibility = this.ViewModel.ButtonRemoveInstallationVisible.ToVisibility();

                    break;

                case nameof(this.ViewModel.InstallationErrorText):

                    txtInstallationError.Text = this.ViewModel.InstallationErrorText ?? string.Empty;

                    // A notification whose name is null, empty or not listed matches no case and
                    // refreshes nothing; each property must be raised by its own name to reach the
                    // controls.
                    break;
            }
        }

        /// <summary>
        /// Not async: the purchase command is called without awaiting, so only exceptions thrown
        /// before it returns reach this catch.
        /// </summary>
        private void BtnPurchaseStorePremium_Click(object sender, EventArgs e)
        {
            try
            {
                // The handler returns as soon as this call returns, so the dialog does not wait
                // for the purchase to complete.
                this.ViewModel.OnPurchaseCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Async void event handlers must catch here, as an escaping exception would otherwise be
        /// unobserved by the caller.
        /// </summary>
        private async void BtnRegisterConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Awaiting rethrows the task's exception here, including one raised after the
                // command's own internal awaits, so it reaches the catch below.
                await this.ViewModel.OnConnectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        
        /// <summary>
        /// Failures of the awaited disconnect are caught as in the connect handler. The resulting
        /// account state reaches the controls only through the view model's PropertyChanged
        /// notifications, not from this handler.
        /// </summary>
        private async void BtnDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnDisconnectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// This handler only starts account management. Any state that changes as a result reaches
        /// the screen through ViewModel_PropertyChanged.
        /// </summary>
        private async void BtnManageAccount_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnStartAccountManagementCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// The button is not disabled during the await, so a second tap starts another
        /// OnAddInstallationCommand while the first is still running.
        /// </summary>
        private async void BtnAddInstallation_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnAddInstallationCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Remove follows the same pattern as add; the remove button hides afterwards only if the
        /// view model raises ButtonRemoveInstallationVisible.
        /// </summary>
        private async void BtnRemoveInstallation_Click(object sender, EventArgs e)
        {
            try
            {
                await this.ViewModel.OnRemoveInstallationCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        
        #endregion
    }
}
