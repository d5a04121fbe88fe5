/*
 * Holds a location string to show under a localized title, and hands it to the platform IXLocation
 * service to start navigation or to show it on a map.
 */
using System;
using XCalendarApp.Common;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class LocationVM : IVM, IDisposable
    {
        string location;

        public string Title => Localizer.GetString("lblLocation");
        public string SubTitle => location;        

        public LocationVM(string location)
        {
            this.location = location;
        }

        public void OnNavigateToCommand()
        {
            // The service is resolved on each command rather than held in a field, so the view
            // model keeps only the string.
            var locationService = XDependencyService.Get<IXLocation>();
            locationService.NavigateTo(location);
        }

        public void OnShowOnMapCommand()
        {
            var locationService = XDependencyService.Get<IXLocation>();
            locationService.ShowOnMap(location);
        }

        public void Dispose()
        {
        }
    }
}
