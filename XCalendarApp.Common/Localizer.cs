/*
 * Looks up localized strings through the platform localizer, which is resolved from the dependency
 * service on the first call and reused after that; the identifier and parameters are passed
 * through unchanged.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;
using System;

namespace XCalendarApp.Common
{
    public static class Localizer
    {
        private static Lazy<ILocalizer> _localizer = new Lazy<ILocalizer>(
            () => XDependencyService.Get<ILocalizer>());

        public static string GetString(string identifier, params object[] parameters)
        {
            return _localizer.Value.GetString(identifier, parameters);
        }
    }
}
