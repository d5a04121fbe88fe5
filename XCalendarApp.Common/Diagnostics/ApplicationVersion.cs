/*
 * Returns the application version string by asking the registered IXDiagnostics platform service
 * for it.
 */
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Diagnostics
{
    public class ApplicationVersion
    {
        public static string GetApplicationVersion()
        {
            return XDependencyService.Get<IXDiagnostics>().GetApplicationVersion();
        }
    }
}
