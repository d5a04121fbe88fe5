/*
 * Opens a location in the user's chosen map app, with its stored preference and per-platform
 * options.
 */
using System.Collections.Generic;

namespace XCalendarApp.Common.Locations
{
    public interface ILocation
    {
        void NavigateTo(string location);
        void ShowOnMap(string location);
        LocationPreference Preference { get; set; }

        List<LocationPreference> GetPreferenceOptions();
    }
}
