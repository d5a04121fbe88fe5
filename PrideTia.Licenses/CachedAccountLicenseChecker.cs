/*
 * Keeps a persisted yes/no answer to whether this installation holds an active license, so callers
 * can read it synchronously through GetCachedCurrentInstallationActive. CheckInstallationActive
 * refreshes it from MultiPlatformLicenseService at most once every ten days, storing both the
 * answer and the next due time in app settings. Any account-info change event resets the due time
 * and forces an immediate re-check.
 */
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Settings;

namespace PrideTia.Licenses;

public class CachedAccountLicenseChecker
{
    /// <summary>
    /// A stored due time defaults to this past value, so a fresh install queries the server on its
    /// first check.
    /// </summary>
    private static readonly DateTime ExpiredDate = new DateTime(2000, 1, 1);

    private const string CachedHasLicenseKey = "CachedHasLicense";
    private const string CacheLicenseExpirationDateKey = "CacheLicenseExpirationDate";
    private const int CacheDurationDays = 10;
    private IAppSettings _settings;
    private readonly MultiPlatformLicenseService _multiPlatformLicenseService;
    private readonly IExceptionHandler _exceptionHandler;
    private readonly IApplicationInfo _applicationInfo;

    private bool CachedHasLicense
    {
        get => _settings.GetSetting(CachedHasLicenseKey, false);
        set => _settings.SetSetting(CachedHasLicenseKey, value);
    }

    private DateTime CacheLicenseExpirationDate
    {
        get => _settings.GetSetting(CacheLicenseExpirationDateKey, ExpiredDate);
        set => _settings.SetSetting(CacheLicenseExpirationDateKey, value);
    }

    public CachedAccountLicenseChecker(IAppSettings settings, MultiPlatformLicenseService multiPlatformLicenseService,
                                      IExceptionHandler exceptionHandler,
                                      IApplicationInfo applicationInfo)
    {
        this._settings = settings;
        this._multiPlatformLicenseService = multiPlatformLicenseService;
        this._exceptionHandler = exceptionHandler;
        this._applicationInfo = applicationInfo;

        _multiPlatformLicenseService.OnAccountInfoChanged += _multiPlatformLicenseService_OnAccountInfoChanged;
    }

    /// <summary>
    /// async void because it is an event handler; exceptions are caught here since nothing awaits
    /// it.
    /// </summary>
    private async void _multiPlatformLicenseService_OnAccountInfoChanged(object? sender, EventArgs e)
    {
        try
        {
            // Resetting first makes the following check ignore the cached answer.
            CacheLicenseExpirationDate = ExpiredDate;
            await CheckInstallationActive();
        }
        catch (Exception ex)
        {
            _exceptionHandler.HandleUnexpectedError(ex);
        }
    }

    public bool GetCachedCurrentInstallationActive()
    {
        return CachedHasLicense;
    }

    public async Task CheckInstallationActive()
    {
        var now = DateTime.UtcNow;

        // For example, a check at noon sets the next due time ten days later at noon, and calls
        // before then return without a query.
        if (now > CacheLicenseExpirationDate)
        {
            try
            {
                // The application id is sent as the installation id; with no connected account the
                // service answers false without a request.
                CachedHasLicense = await _multiPlatformLicenseService.GetInstallationActive(_applicationInfo.ApplicationId);
            }
            catch (Exception ex)
            {
                // On failure the previously cached answer stays in place.
                _exceptionHandler.HandleUnexpectedError(ex);
            }
            // Runs after success or failure, so a failed query also waits ten days before
            // retrying.
            CacheLicenseExpirationDate = now.AddDays(CacheDurationDays);
        }
    }
}
