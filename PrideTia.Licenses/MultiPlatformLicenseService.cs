/*
 * Central entry point for linking the app to a licensing-server account and for querying or
 * changing its licenses. Sign-in opens the browser at an OAuth URL, and the redirect returns
 * through OnAuthOpen, which exchanges it for tokens and stores them. Each API call creates a
 * short-lived scope holding an AccountManagementApi configured with the license server's OAuth
 * settings and token storage, then disposes it once the call finishes. Sign-in, disconnect and
 * installation changes raise OnAccountInfoChanged, which CachedAccountLicenseChecker listens to in
 * order to refresh its cache.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Scopes.Contexts;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.ScopedServices;
using PrideTia.Licenses.Dto;
using PrideTia.Licenses.Types;

namespace PrideTia.Licenses;

public class MultiPlatformLicenseService
{
    public const string IdentityHostname = "https://identity.licensing-service.example";
    public const string ApiHostName = "https://api.licensing-service.example";
    public const string WebHostName = "https://account.licensing-service.example";

    private readonly IScopedServiceFactory _scopedServiceFactory;
    private readonly IExceptionHandler _exceptionHandler;
    private readonly IAppLauncher _appLauncher;
    private readonly IDeviceInfo _deviceInfo;
    private readonly OAuth2LicenseServerSettings _oAuth2LicenseServerSettings;
    private readonly OAuthLicenseServerTokenStorage _oAuthLicenseServerTokenStorage;
    private readonly OAuth2LicenseServerSignin _oAuth2LicenseServerSignin;

    /// <summary>
    /// Raised with null arguments after sign-in, disconnect, or a successful installation change.
    /// </summary>
    public event EventHandler? OnAccountInfoChanged;

    public MultiPlatformLicenseService(IScopedServiceFactory scopedServiceFactory,
                                      IExceptionHandler exceptionHandler,
                                      IAppLauncher appLauncher,
                                      IDeviceInfo deviceInfo,
                                      OAuth2LicenseServerSettings oAuth2LicenseServerSettings,
                                      OAuthLicenseServerTokenStorage oAuthLicenseServerTokenStorage,
                                      OAuth2LicenseServerSignin oAuth2LicenseServerSignin)
    {
        this._scopedServiceFactory = scopedServiceFactory;
        this._exceptionHandler = exceptionHandler;
        this._appLauncher = appLauncher;
        this._deviceInfo = deviceInfo;
        this._oAuth2LicenseServerSettings = oAuth2LicenseServerSettings;
        this._oAuthLicenseServerTokenStorage = oAuthLicenseServerTokenStorage;
        this._oAuth2LicenseServerSignin = oAuth2LicenseServerSignin;
    }

    /// <summary>
    /// Only opens the sign-in page; the flow completes when the platform hands the redirect URI to
    /// OnAuthOpen.
    /// </summary>
    public async Task StartSignIn()
    {
        var url = _oAuth2LicenseServerSignin.GetSignInUrl();
        await _appLauncher.OpenUrl(url);
    }

    /// <summary>
    /// Expects the redirect URI carrying the authorization response. The token exchange runs before
    /// storing, so a failed exchange leaves the old tokens in place and fires no event.
    /// </summary>
    public async Task OnAuthOpen(Uri uri)
    {
        var token = await _oAuth2LicenseServerSignin.GetOAuthToken(uri.ToString());
        await _oAuthLicenseServerTokenStorage.StoreRefreshedToken(token);
        FireOnAccountInfoChange();
    }

    /// <summary>
    /// Only the access token's presence counts; storage returns an empty string when none is saved,
    /// and Disconnect writes empty strings.
    /// </summary>
    public bool AccountConnected => !String.IsNullOrEmpty(_oAuthLicenseServerTokenStorage.Get.access_token);

    /// <summary>
    /// Each call gets a fresh scope whose contexts supply the license server's OAuth settings, its
    /// token storage and a token that never cancels. The caller must dispose the returned scope.
    /// </summary>
    private IScopedService<AccountManagementApi> CreateAccountManagementApiScope()
    {
        return _scopedServiceFactory.Create<AccountManagementApi>(sp =>
        {
            sp.SetContext<ICancellationContext>(new CancellationContext(CancellationToken.None))
                .SetContext<IOAuth2Settings>(_oAuth2LicenseServerSettings)
                .SetContext<IOAuthTokenStorage>(_oAuthLicenseServerTokenStorage);
        });
    }

    public async Task<AccountInfoDto> GetAccountInfo()
    {
        using var accountManagementApi = CreateAccountManagementApiScope();
        return await accountManagementApi.Service.GetAccountInfo();
    }

    /// <summary>
    /// The store type follows the device OS, so ChromeOS uploads as GooglePlay; any other OS throws
    /// before a request is sent.
    /// </summary>
    public async Task UploadReceipts(List<string> receipts)
    {
        using var accountManagementApi = CreateAccountManagementApiScope();

        StoreType storeType;
        switch (_deviceInfo.GetOSType())
        {
            case OSType.Android:
            case OSType.ChromeOS:
                storeType = StoreType.GooglePlay;
                break;
            case OSType.iOS:
                storeType = StoreType.iOSApple;
                break;
            case OSType.MacOS:
                storeType = StoreType.macOSApple;
                break;
            case OSType.Windows:
                storeType = StoreType.Microsoft;
                break;
            default:
                throw new NotImplementedException();
        }

        var purchaseDto = new PurchasesDto()
        {
            StoreType = storeType,
            StoreReceipts = receipts,
        };
        await accountManagementApi.Service.UpsertPurchases(purchaseDto);
    }

    public async Task Disconnect()
    {
        // Writes empty tokens rather than removing entries, after which AccountConnected reads
        // false.
        await _oAuthLicenseServerTokenStorage.StoreRefreshedToken(new OAuth2AccessToken() { access_token = "", refresh_token = "" });
        FireOnAccountInfoChange();
    }

    public async Task StartAccountManagement()
    {
        await _appLauncher.OpenUrl(WebHostName);
    }

    public async Task<SuiteApplicationInfoDto> GetApplicationInfo()
    {
        using var accountManagementApi = CreateAccountManagementApiScope();
        // Always asks about DallaLin, whichever application is running.
        return await accountManagementApi.Service.GetSuiteApplicationInfo(SuiteApplicationType.DallaLin);
    }

    /// <summary>
    /// Returns false without a request when no account is connected.
    /// </summary>
    public async Task<bool> GetInstallationActive(string installationId)
    {
        if (!AccountConnected)
        {
            return false;
        }

        using var accountManagementApi = CreateAccountManagementApiScope();
        return await accountManagementApi.Service.GetValidInstallation(installationId);
    }

    public async Task AddInstallation(string installationId, string deviceName)
    {
        using (var accountManagementApi = CreateAccountManagementApiScope())
        {
            var newInstallation = new NewInstallationDto()
            {
                InstallationId = installationId,
                ApplicationType = SuiteApplicationType.DallaLin,
                DeviceName = deviceName
            };

            // Same OS mapping as UploadReceipts, with ChromeOS registered as Android; an
            // unsupported OS throws before any request.
            switch (_deviceInfo.GetOSType())
            {
                case OSType.Android:
                case OSType.ChromeOS:
                    newInstallation.DeviceType = DeviceType.Android;
                    break;
                case OSType.iOS:
                    newInstallation.DeviceType = DeviceType.iOS;
                    break;
                case OSType.MacOS:
                    newInstallation.DeviceType = DeviceType.macOS;
                    break;
                case OSType.Windows:
                    newInstallation.DeviceType = DeviceType.Windows;
                    break;
                default:
                    throw new NotImplementedException();
            }

            await accountManagementApi.Service.AddInstallation(newInstallation);
        }

        // Fired after the scope is disposed and only when the request succeeded.
        FireOnAccountInfoChange();
    }

    public async Task RemoveInstallation(string installationId)
    {
        using (var accountManagementApi = CreateAccountManagementApiScope())
        {
            await accountManagementApi.Service.RemoveInstallation(installationId);
        }

        // As with AddInstallation, fires only after a successful request.
        FireOnAccountInfoChange();
    }

    /// <summary>
    /// Subscribers run synchronously on the caller's thread; CachedAccountLicenseChecker's async
    /// handler returns at its first await.
    /// </summary>
    private void FireOnAccountInfoChange()
    {
        // firing events is not important for information rementation. therefore we need to catch any exception here do not fire an exception in an event handler.
        try
        {
            OnAccountInfoChanged?.Invoke(this, null);
        }
        catch (Exception ex)
        {
            _exceptionHandler.HandleUnexpectedError(ex);
        }
    }
}
