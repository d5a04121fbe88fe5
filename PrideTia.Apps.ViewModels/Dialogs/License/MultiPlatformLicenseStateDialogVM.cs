/*
 * Shows a licence dialog that combines two sources: the store-purchase licence from
 * IPremiumLicenseService and a cross-platform account from MultiPlatformLicenseService. Load
 * queries the store licence first, then sets the connect and disconnect controls through
 * SetConnected, and runs FillData only when an account is connected. FillData fills the account,
 * receipt-upload, account-licence and installation sections in turn, each in its own try block, so
 * one failure shows its own error and the later sections still load. The sign-in, disconnect and
 * add or remove installation commands call the service, then refresh through SetConnected or
 * FillData. OnAuthOpen is published through a static delegate so a sign-in redirect can reach the
 * dialog.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Json;
using BraneLin.Licenses;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Licenses;

namespace PrideTia.Apps.ViewModels.Dialogs.License
{
	public class MultiPlatformLicenseStateDialogVM : DialogVMBase
	{
		/// <summary>
		/// Each constructor replaces this with its own OnAuthOpen, so only the most recently
		/// created dialog receives auth callbacks; it stays null until the first instance is built.
		/// </summary>
		public static Func<Uri, Task> OAuthAccountManagementOpenAction { get; private set; }

		private bool _storePremiumVisible;
		public bool StorePremiumVisible
		{
			get => _storePremiumVisible;
			set => SetProperty(ref _storePremiumVisible, value);
		}

		private bool _storeNoLicenseVisible;
		public bool StoreNoLicenseVisible
		{
			get => _storeNoLicenseVisible;
			set => SetProperty(ref _storeNoLicenseVisible, value);
		}

		private bool _storePurchaseVisible;
		public bool StorePurchaseVisible
		{
			get => _storePurchaseVisible;
			set => SetProperty(ref _storePurchaseVisible, value);
		}

		private bool _storeErrorVisible;
		public bool StoreErrorVisible
		{
			get => _storeErrorVisible;
			set => SetProperty(ref _storeErrorVisible, value);
		}

		private string? _storeErrorText;
		public string? StoreErrorText
		{
			get => _storeErrorText;
			set => SetProperty(ref _storeErrorText, value);
		}

		private bool _accountInfoVisible;
		public bool AccountInfoVisible
		{
			get => _accountInfoVisible;
			set => SetProperty(ref _accountInfoVisible, value);
		}

		private string? _accountEMail;
		public string? AccountEMail
		{
			get => _accountEMail;
			set => SetProperty(ref _accountEMail, value);
		}

		private string? _accountId;
		public string? AccountId
		{
			get => _accountId;
			set => SetProperty(ref _accountId, value);
		}

		private bool _accountInfoErrorVisible;
		public bool AccountInfoErrorVisible
		{
			get => _accountInfoErrorVisible;
			set => SetProperty(ref _accountInfoErrorVisible, value);
		}

		private string? _accountInfoErrorText;
		public string? AccountInfoErrorText
		{
			get => _accountInfoErrorText;
			set => SetProperty(ref _accountInfoErrorText, value);
		}

		private bool _buttonConnectVisible;
		public bool ButtonConnectVisible
		{
			get => _buttonConnectVisible;
			set => SetProperty(ref _buttonConnectVisible, value);
		}

		private string? _textConnectInfo;
		public string? TextConnectInfo
		{
			get => _textConnectInfo;
			set => SetProperty(ref _textConnectInfo, value);
		}

		private bool _buttonDisconnectVisible;
		public bool ButtonDisconnectVisible
		{
			get => _buttonDisconnectVisible;
			set => SetProperty(ref _buttonDisconnectVisible, value);
		}

		private bool _buttonManageAccountVisible;
		public bool ButtonManageAccountVisible
		{
			get => _buttonManageAccountVisible;
			set => SetProperty(ref _buttonManageAccountVisible, value);
		}

		private bool _accountLicenseInfoVisible;
		public bool AccountLicenseInfoVisible
		{
			get => _accountLicenseInfoVisible;
			set => SetProperty(ref _accountLicenseInfoVisible, value);
		}

		private bool _accountPremiumVisible;
		public bool AccountPremiumVisible
		{
			get => _accountPremiumVisible;
			set => SetProperty(ref _accountPremiumVisible, value);
		}

		private bool _accountNoLicenseVisible;
		public bool AccountNoLicenseVisible
		{
			get => _accountNoLicenseVisible;
			set => SetProperty(ref _accountNoLicenseVisible, value);
		}

		private bool _accountLicenseErrorVisible;
		public bool AccountLicenseErrorVisible
		{
			get => _accountLicenseErrorVisible;
			set => SetProperty(ref _accountLicenseErrorVisible, value);
		}

		private string? _accountLicenseErrorText;
		public string? AccountLicenseErrorText
		{
			get => _accountLicenseErrorText;
			set => SetProperty(ref _accountLicenseErrorText, value);
		}

		private bool _installationInfoVisible;
		public bool InstallationInfoVisible
		{
			get => _installationInfoVisible;
			set => SetProperty(ref _installationInfoVisible, value);
		}

		private string? _installationId;
		public string? InstallationId
		{
			get => _installationId;
			set => SetProperty(ref _installationId, value);
		}

		private string _installationStatusText = string.Empty;
		public string? InstallationStatusText
		{
			get => _installationStatusText;
			set => SetProperty(ref _installationStatusText, value);
		}

		private bool _buttonAddInstallationVisible;
		public bool ButtonAddInstallationVisible
		{
			get => _buttonAddInstallationVisible;
			set => SetProperty(ref _buttonAddInstallationVisible, value);
		}

		private bool _buttonRemoveInstallationVisible;
		public bool ButtonRemoveInstallationVisible
		{
			get => false;
			set => _buttonRemoveInstallationVisible = value;
		}

		private bool _installationErrorVisible;
		public bool InstallationErrorVisible
		{
			get => _installationErrorVisible;
			set => SetProperty(ref _installationErrorVisible, value);
		}

		private string? _installationErrorText;
		public string? InstallationErrorText
		{
			get => _installationErrorText;
			set => SetProperty(ref _installationErrorText, value);
		}

		/// <summary>
		/// Source of the AccountConnected flag and of every account, licence and installation
		/// query; SetConnected reads that flag after each sign-in or disconnect.
		/// </summary>
		private MultiPlatformLicenseService _multiPlatformLicenseService;
		private readonly IPremiumLicenseService _premiumLicenseService;
		private readonly BraneLin.Apps.Common.Platform.IDeviceInfo _deviceInfo;
		private readonly BraneLin.Apps.Common.Apps.IApplicationInfo _applicationInfo;

		/// <summary>
		/// Resolves all four services from XDependencyService and sets the static auth delegate
		/// before anything else runs.
		/// </summary>
		public MultiPlatformLicenseStateDialogVM()
		{
			OAuthAccountManagementOpenAction = OnAuthOpen;
			_multiPlatformLicenseService = XDependencyService.Get<MultiPlatformLicenseService>();
			_premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
			_deviceInfo = XDependencyService.Get<BraneLin.Apps.Common.Platform.IDeviceInfo>();
			_applicationInfo = XDependencyService.Get<BraneLin.Apps.Common.Apps.IApplicationInfo>();
			Title = Localizer.GetString("btnLicenses");
        }

        /// <summary>
        /// Keeps IsBusy true for the whole sequence, and the finally block resets it even when a
        /// step throws.
        /// </summary>
        public async Task Load()
		{
            try
            {
                IsBusy = true;

                // This must run before SetConnected, because SetConnected reads
                // StoreNoLicenseVisible to choose the connect hint text.
                await GetStoreLicenseInfo();

                bool connected = _multiPlatformLicenseService.AccountConnected;
                SetConnected(connected);

                // When no account is connected, FillData is skipped, so the account licence and
                // installation sections keep their hidden defaults.
                if (connected)
                    await FillData();
            }
            catch (Exception ex)
            {
                // GetStoreLicenseInfo and FillData catch their own errors, so this only handles
                // what escapes them; the error is logged and no alert is shown.
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnPurchaseCommand()
        {
            Show(new PurchasePremiumDialogVM());
        }


		/// <summary>
		/// The no-licence, purchase and error flags are cleared first, so a repeated call starts
		/// from a known state. If the query throws, StoreNoLicenseVisible stays false, so
		/// SetConnected then picks the has-licence hint.
		/// </summary>
		private async Task GetStoreLicenseInfo()
		{
			try
			{
				StoreNoLicenseVisible = false;
				StorePurchaseVisible = false;
				StoreErrorVisible = false;

				if (await _premiumLicenseService.HasPremiumLicense())
				{
					StorePremiumVisible = true;
				}
				else
				{
					StoreNoLicenseVisible = true;
					StorePurchaseVisible = true;
				}
			}
			catch (Exception e)
			{
				StoreErrorVisible = true;
				StoreErrorText = e.Message;
				GlobalExceptionHandler.HandleUnexpectedError(e);
			}
		}

		/// <summary>
		/// Example: connected=false with StoreNoLicenseVisible=true shows the connect button and
		/// the no-licence hint, hides the account controls, and clears the account ID and e-mail.
		/// With connected=true, the connect button is hidden, the hint becomes empty, and the
		/// account controls are shown.
		/// </summary>
		private void SetConnected(bool connected)
		{
            ButtonConnectVisible = !connected;

            if (!connected)
            {
                if (StoreNoLicenseVisible)
                {
                    TextConnectInfo = Localizer.GetString("TextConnectInfoNoLicense");

                }
                else
                {
                    TextConnectInfo = Localizer.GetString("TextConnectInfoHasLicense");
                }
            }
            else
            {
                TextConnectInfo = "";
            }

            AccountInfoVisible = connected;
            ButtonDisconnectVisible = connected;
            ButtonManageAccountVisible = connected;

            // The identity is cleared on disconnect so the previous account's ID and e-mail are
            // not left in the dialog.
            if (!connected)
            {
                AccountId = null;
                AccountEMail = null;
            }
        }

		/// <summary>
		/// The blocks run in a fixed order: account info, receipt upload, account licence,
		/// installation status. The upload comes before the licence query, so that query runs after
		/// the receipts are sent.
		/// </summary>
		private async Task FillData()
		{
			//Account Info
			try
			{
				AccountInfoErrorVisible = false;

				var info = await _multiPlatformLicenseService.GetAccountInfo();
				// When GetAccountInfo returns null, both fields become null instead of throwing.
				AccountId = info?.AccountId.ToString();
				AccountEMail = info?.UserEMail;
			}
			catch (Exception e)
			{
				AccountInfoErrorVisible = true;
				AccountInfoErrorText = e.Message;
				GlobalExceptionHandler.HandleUnexpectedError(e);
			}

			// With zero purchases nothing is uploaded. A failure here raises an alert dialog,
			// while the other blocks show their errors inline.
			try
			{
				var purchases = await _premiumLicenseService.GetPurchaseInfo();

				if (purchases.Count > 0)
				{
					// Each purchase record is serialised to a JSON string, one string per receipt,
					// before the upload.
					var appStoreReceipts = purchases.Select(r=>JsonTextUtility.Encode(r)).ToList();
					await _multiPlatformLicenseService.UploadReceipts(appStoreReceipts);
				}
			}
			catch (Exception e)
			{
				await Alert.ShowError(e.Message);
				GlobalExceptionHandler.HandleUnexpectedError(e);
			}

			//License Info
			try
			{
				// The flags are reset before the query, so after an exception only the error text
				// is shown. A null licenseInfo or a HasValidLicense that is not true both count as
				// no licence.
				AccountLicenseInfoVisible = true;
				AccountPremiumVisible = false;
				AccountNoLicenseVisible = false;
				AccountLicenseErrorVisible = false;

				var licenseInfo = await _multiPlatformLicenseService.GetApplicationInfo();
				if (licenseInfo?.HasValidLicense == true)
				{
					AccountPremiumVisible = true;
				}
				else 
                { 
					AccountNoLicenseVisible = true;
				}
            
            }
            catch (Exception e)
            {
	            AccountLicenseErrorVisible = true;
	            AccountLicenseErrorText = e.Message;
	            GlobalExceptionHandler.HandleUnexpectedError(e);
            }

            try
            {
	            // Both installation buttons are cleared first, so if the check throws, neither
	            // button is offered.
	            InstallationErrorVisible = false;
	            InstallationStatusText = string.Empty;
	            ButtonAddInstallationVisible = false;
	            ButtonRemoveInstallationVisible = false;

	            InstallationInfoVisible = true;
	            // The installation is identified by the application ID (see
	            // GetCurrentInstallationId).
	            InstallationId = GetCurrentInstallationId();


	            // An active installation gets the remove option; an inactive one shows the add
	            // button, which OnAuthOpen also checks to decide on automatic registration.
	            if (await _multiPlatformLicenseService.GetInstallationActive(GetCurrentInstallationId()))
	            {
		            InstallationStatusText = Localizer.GetString("InstallationStatusActive");
		            ButtonRemoveInstallationVisible = true;
	            }
	            else
	            {
		            InstallationStatusText = Localizer.GetString("InstallationStatusInactive");
		            ButtonAddInstallationVisible = true;
	            }
            }
            catch (Exception e)
            {
	            InstallationErrorVisible = true;
	            InstallationErrorText = e.Message;
	            GlobalExceptionHandler.HandleUnexpectedError(e);
            }

        }

        /// <summary>
        /// This only starts sign-in. The result comes back later through OnAuthOpen with the
        /// redirect URI.
        /// </summary>
        public async Task OnConnectCommand()
        {
            await _multiPlatformLicenseService.StartSignIn();
        }

        public async Task OnStartAccountManagementCommand()
        {
            await _multiPlatformLicenseService.StartAccountManagement();
        }

        /// <summary>
        /// Hands the redirect URI to the service, then refreshes the connection state. When
        /// connected, it runs FillData and, if that left ButtonAddInstallationVisible set because
        /// this installation is inactive, registers the installation right away. Any failure is
        /// shown as an alert.
        /// </summary>
        public async Task OnAuthOpen(Uri uri)
        {
            try
            {
                IsBusy = true;

                await _multiPlatformLicenseService.OnAuthOpen(uri);

                SetConnected(_multiPlatformLicenseService.AccountConnected);

                if (_multiPlatformLicenseService.AccountConnected)
                {
                    await FillData();
                    // This relies on FillData having just recomputed the flag; if the installation
                    // check threw, the flag stays false and no registration is attempted.
                    if (ButtonAddInstallationVisible)
                    {
	                    await OnAddInstallationCommand();
                    }
                }
            }
            catch (Exception ex)
            {
                await Alert.ShowError(ex.Message);
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// After disconnecting, the licence and installation sections are hidden explicitly,
        /// because SetConnected only handles the connect and account controls.
        /// </summary>
        public async Task OnDisconnectCommand()
        {
            try
            {
                IsBusy = true;
                await _multiPlatformLicenseService.Disconnect();
                SetConnected(_multiPlatformLicenseService.AccountConnected);
                AccountLicenseInfoVisible = false;
                InstallationInfoVisible = false;
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Registers this installation under the device name, then calls FillData so the status
        /// text and buttons reflect the server's new state.
        /// </summary>
        public async Task OnAddInstallationCommand()
        {
	        try
	        {
		        IsBusy = true;
		        var deviceName = _deviceInfo.GetDeviceName();
		        await _multiPlatformLicenseService.AddInstallation(GetCurrentInstallationId(), deviceName);
		        await FillData();
	        }
	        catch (Exception ex)
	        {
		        await Alert.ShowError(ex.Message);
		        GlobalExceptionHandler.HandleUnexpectedError(ex);
	        }
	        finally
	        {
		        IsBusy = false;
	        }
        }

        /// <summary>
        /// Unregisters this installation, then calls FillData to refresh the status and buttons;
        /// errors raise an alert.
        /// </summary>
        public async Task OnRemoveInstallationCommand()
        {
	        try
	        {
		        IsBusy = true;
		        await _multiPlatformLicenseService.RemoveInstallation(GetCurrentInstallationId());
		        await FillData();
	        }
	        catch (Exception ex)
	        {
		        await Alert.ShowError(ex.Message);
		        GlobalExceptionHandler.HandleUnexpectedError(ex);
	        }
	        finally
	        {
		        IsBusy = false;
	        }
        }

        /// <summary>
        /// The application ID from IApplicationInfo serves as the installation ID for display,
        /// status checks, and add and remove calls.
        /// </summary>
        private string GetCurrentInstallationId()
        {
	        return _applicationInfo.ApplicationId;
		}

	}
}
