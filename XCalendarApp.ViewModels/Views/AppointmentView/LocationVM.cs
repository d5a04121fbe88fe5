/*
 * Shows a location string under the localized location title and passes it to the platform
 * ILocation service, which is resolved afresh on each command, either to navigate there or to show
 * it on a map.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using XCalendarApp.Common.Locations;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class LocationVM : IVM, IDisposable
    {
        private string location;

        public string Title => XCalendarApp.Common.Localizer.GetString("lblLocation");
        public string SubTitle => location;

        public LocationVM(string location)
        {
            this.location = location;
        }

        public void OnNavigateToCommand()
        {
            XDependencyService.Get<ILocation>().NavigateTo(location);
        }

        public void OnShowOnMapCommand()
        {
            XDependencyService.Get<ILocation>().ShowOnMap(location);
        }

        public void Dispose()
        {
        }
    }
}
