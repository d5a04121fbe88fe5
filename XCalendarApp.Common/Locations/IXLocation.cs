/*
 * Map integration: navigate to or show a location in the preferred maps app, chosen from the
 * offered options.
 */
using System.Collections.Generic;
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Locations
{
  public enum LocationPreference
  {
    Google,
    Waze,
    Apple
  }
  public interface IXLocation
  {
    // Maps
    void NavigateTo(string location);
    void ShowOnMap(string location);
    LocationPreference Preference { get; set; }
    List<LocationPreference> GetPreferenceOptions();
  }
}
