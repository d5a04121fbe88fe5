using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Net.Settings;

public class NetworkSettings(IAppSettings settings)
{
    public static NetworkSettings Instance => XDependencyService.Get<NetworkSettings>();

    // Validate certificates for https sites. Should not be 'false' except for development or test purposes!
    public bool ValidateCertificates
    {
        get => settings.GetSetting(nameof(ValidateCertificates), false);
        set => settings.SetSetting(nameof(ValidateCertificates), value);
    }

    /// <summary>
    /// Forces https. This means that if a http request tries to go out the process is aborted.
    /// </summary>
    public bool HttpsOnly
    {
        // Defaults to false, so plain http is allowed until this is turned on.
        get => settings.GetSetting(nameof(HttpsOnly), false);
        set => settings.SetSetting(nameof(HttpsOnly), value);
    }
}
