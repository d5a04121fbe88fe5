/*
 * Sends a location to the chosen map service, either to get directions to it or to show it on a
 * map. Both public actions read Preference from application settings under one key, log an
 * analytics event named after it, then dispatch on it to the static Google, Apple or Waze handler.
 * Subclasses supply the list of options and the fallback value.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Locations
{
    /// <summary>
    /// Picks the map service from the stored preference, using Default from the subclass when none
    /// is stored.
    /// </summary>
    public abstract class XLocationBase : IXLocation
    {
        public LocationPreference Preference
        {
            // The setting is read on every access, so a new value applies to the next call. Each
            // action reads it twice, once for tracking and once for the switch.
            get => ApplicationSettings.Instance.GetSetting("LocationPreference", Default);
            set => ApplicationSettings.Instance.SetSetting("LocationPreference", value);
        }

        /// <summary>
        /// Nothing in this class checks that a stored Preference is one of these options.
        /// </summary>
        public abstract List<LocationPreference> GetPreferenceOptions();

        public void NavigateTo(string location)
        {
            // Tracked before dispatch, so an unknown preference is still recorded before it
            // throws.
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.UserInterface, AnalyticsEventAction.UINavigateTo, Preference.ToString());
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
                    // Preferences other than Google, Apple and Waze are not supported.
                    throw new NotImplementedException();
            }
        }

        public void ShowOnMap(string location)
        {
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.UserInterface, AnalyticsEventAction.UIShowOnMap, Preference.ToString());
            // A stored value other than these three throws NotImplementedException, after the
            // event has already been tracked.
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

        /// <summary>
        /// This value is only passed as the fallback to GetSetting in the Preference getter.
        /// </summary>
        protected abstract LocationPreference Default { get; }
    }

}
