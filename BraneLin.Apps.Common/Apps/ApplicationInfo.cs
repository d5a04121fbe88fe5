/*
 * Exposes app identity and launch history, persisting lazily created values through IAppSettings
 * and passing branding and links through from ApplicationInfoOptions. ApplicationId,
 * FirstStartupDateTime and ApplicationStartCount each read their setting once, store it when
 * missing, and cache it in a nullable field for the rest of this instance's life. IsFirstStartup
 * builds on the start count, and the OS-specific links are resolved through IDeviceInfo on every
 * read.
 */
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Apps;

internal class ApplicationInfo : IApplicationInfo
{
    private readonly IAppSettings _settings;
    private readonly ApplicationInfoOptions _applicationInfoOptions;
    private readonly IDeviceInfo _deviceInfo;

    private string? _applicationId;
    private DateTime? _firstStartupDateTime;
    private int? _applicationStartCount;

    public ApplicationInfo(IAppSettings appSettings, ApplicationInfoOptions applicationInfoOptions, IDeviceInfo deviceInfo)
    {
        _settings = appSettings;
        _applicationInfoOptions = applicationInfoOptions;
        _deviceInfo = deviceInfo;
    }

    /// <summary>
    /// Get ID for the app (this is a value stored in the settings )
    /// </summary>
    public string ApplicationId
    {
        get
        {
            if (_applicationId == null)
            {
                // A fresh GUID is the default; if GetSetting hands that same string back, nothing
                // was stored yet, so it is saved and later launches get the stored ID.
                var generatedGuid = Guid.NewGuid().ToString();
                _applicationId = _settings.GetSetting("ApplicationID", generatedGuid);
                if (generatedGuid == _applicationId)
                {
                    _settings.SetSetting("ApplicationID", generatedGuid);
                }
            }

            return _applicationId;
        }
    }

    /// <summary>
    /// The first startup of the application 
    /// </summary>
    public DateTime FirstStartupDateTime
    {
        get
        {
            if (!_firstStartupDateTime.HasValue)
            {
                // DateTime.MinValue marks a missing setting; the first read then stamps and stores
                // the current UTC time.
                _firstStartupDateTime = _settings.GetSetting("FirstStartupDateTime", DateTime.MinValue);
                if (_firstStartupDateTime == DateTime.MinValue)
                {
                    _firstStartupDateTime = DateTime.UtcNow;
                    _settings.SetSetting("FirstStartupDateTime", _firstStartupDateTime.Value);
                }
            }

            return _firstStartupDateTime.Value;
        }
    }

    /// <summary>
    /// The number of times the app has started 
    /// </summary>
    public int ApplicationStartCount
    {
        get
        {
            if (!_applicationStartCount.HasValue)
            {
                // The first read on an instance counts one launch: a stored 3 becomes 4 and is
                // saved, and later reads here return 4. A new instance would add another.
                _applicationStartCount = _settings.GetSetting("ApplicationStartCount", 0);
                _applicationStartCount += 1;
                _settings.SetSetting("ApplicationStartCount", _applicationStartCount.Value);
            }

            return _applicationStartCount.Value;
        }
    }

    /// <summary>
    /// Checks if this is the first time the app has been started 
    /// </summary>
    public bool IsFirstStartup
    {
        get
        {
            // Reading this forces the start count to be incremented if it has not been yet;
            // exactly 1 means the stored count was 0 or absent.
            var isFirstStartup = ApplicationStartCount == 1;
            if (isFirstStartup)
            {
                // Ensures the first-startup timestamp is stored during the first launch.
                _ = FirstStartupDateTime;
            }

            return isFirstStartup;
        }
    }

    /// <summary>
    /// Checks if the user has been requested to allow notifications from this applciation 
    /// </summary>  
    public bool AllowNotificationsRequested
    {
        // Not cached: each get reads the setting, defaulting to false, and each set writes
        // straight through.
        get { return _settings.GetSetting("AllowNotificationsRequested", false); }
    
        set { _settings.SetSetting("AllowNotificationsRequested", value); }
    }

    public string ApplicationName
    {
        get { return _applicationInfoOptions.ApplicationName; }
    }

    public string AppUriScheme
    {
        get { return _applicationInfoOptions.AppUriScheme; }
    }

    public Color PrimaryAppColor
    { 
        get { return _applicationInfoOptions.PrimaryAppColor; } 
    }
    public Color PrimaryAppColorDarkMode
    {
        get { return _applicationInfoOptions.PrimaryAppColorDarkMode; }
    }

    public string WebsiteUrl
    {
        get { return _applicationInfoOptions.WebsiteUrl; }
    }

    public string PrivacyPolicyUrl
    {
        get { return _applicationInfoOptions.PrivacyPolicyUrl; }
    }

    public string DownloadUrl
    {
        get { return _applicationInfoOptions.DownloadUrl; }
    }

    public string FaqUrl
    {
        get { return _applicationInfoOptions.FaqUrl; }
    }

    public string FeedbackUrl
    {
        // The option delegate runs with the current OS type on every read, so the result is null
        // wherever that delegate returns null.
        get { return _applicationInfoOptions.FeedbackUrl(_deviceInfo.GetOSType()); }
    }

    public string SupportEMailAddress
    {
        get { return _applicationInfoOptions.SupportEMailAddress(_deviceInfo.GetOSType()); }
    }
}
