/*
 * Sends a location string to Google, Apple or Waze, choosing the provider from a preference kept
 * in IAppSettings. The OS reported by IDeviceInfo decides which providers are offered and which
 * one is the fallback when no preference is given. Apple appears only on iOS and macOS. NavigateTo
 * and ShowOnMap read the preference again on each call, so a value set through the setter takes
 * effect at the next call.
 */
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;

namespace XCalendarApp.Common.Locations
{
    public class Location : ILocation
    {
        private readonly IAppSettings _settings;
        private readonly IDeviceInfo _deviceInfo;

        public Location(IAppSettings settings, IDeviceInfo deviceInfo)
        {
            _settings = settings;
            _deviceInfo = deviceInfo;
        }

        public List<LocationPreference> GetPreferenceOptions()
        {
            switch (_deviceInfo.GetOSType())
            {
                case OSType.Android:
                case OSType.Windows:
                    return new List<LocationPreference> { LocationPreference.Google, LocationPreference.Waze };

                case OSType.iOS:
                case OSType.MacOS:
                    return new List<LocationPreference> { LocationPreference.Google, LocationPreference.Apple, LocationPreference.Waze };

                default:
                    // Any OS type other than the four listed throws, here and in Default.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Passed as the fallback value to GetSetting in Preference: Google on Android and Windows,
        /// Apple on iOS and macOS.
        /// </summary>
        protected LocationPreference Default
        {
            get
            {
                switch (_deviceInfo.GetOSType())
                {
                    case OSType.Android:
                    case OSType.Windows:
                        return LocationPreference.Google;

                    case OSType.iOS:
                    case OSType.MacOS:
                        return LocationPreference.Apple;

                    default:
                        throw new NotImplementedException();
                }
            }
        }

        public LocationPreference Preference
        {
            // The settings key is the enum's type name, "LocationPreference", through nameof.
            get => _settings.GetSetting(nameof(LocationPreference), Default);
            set => _settings.SetSetting(nameof(LocationPreference), value);
        }

        public void NavigateTo(string location)
        {
            // The stored value is used as it stands; nothing here checks it against
            // GetPreferenceOptions for the current OS.
            switch (Preference)
            {
                case LocationPreference.Google:
                    LocationGoogle.NavigateTo(location);
                    break;

                case LocationPreference.Apple:
                    LocationApple.NavigateTo(location);
                    break;

                case LocationPreference.Waze:
                    LocationWaze.NavigateTo(location);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        public void ShowOnMap(string location)
        {
            // Same dispatch as NavigateTo, but it opens the provider's map view instead of
            // navigation.
            switch (Preference)
            {
                case LocationPreference.Google:
                    LocationGoogle.ShowOnMap(location);
                    break;

                case LocationPreference.Apple:
                    LocationApple.ShowOnMap(location);
                    break;

                case LocationPreference.Waze:
                    LocationWaze.ShowOnMap(location);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
