/*
 * Stores, in app settings, which release's new-feature notice was last shown, next to the current
 * release identifier. CurrentAppRelease gives the same string for every OS type.
 * LastShownAppRelease uses its own property name as the key and defaults to CurrentAppRelease, so
 * with nothing stored the two values match.
 */
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.ViewModels.Settings;

namespace XCalendarApp.ViewModels.Settings
{
    public class NewFeatureSettings : INewFeatureSettings
    {
        private readonly IAppSettings _settings;
        private readonly IDeviceInfo _deviceInfo;

        public NewFeatureSettings(IAppSettings settings, IDeviceInfo deviceInfo)
        {
            _settings = settings;
            _deviceInfo = deviceInfo;
        }

        public string CurrentAppRelease
        {
            get
            {
                switch (_deviceInfo.GetOSType())
                {
                    case OSType.Windows:
                        return "ShareICS";
                    case OSType.Android:
                        return "ShareICS";
                    case OSType.iOS:
                        return "ShareICS";
                    default: return "ShareICS";
                }
            }
        }

        public string LastShownAppRelease
        {
            get => _settings.GetSetting(nameof(LastShownAppRelease), CurrentAppRelease);
            set => _settings.SetSetting(nameof(LastShownAppRelease), value);
        }
    }
}
