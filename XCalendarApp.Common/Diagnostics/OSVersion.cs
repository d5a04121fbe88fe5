using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Diagnostics
{
    /// <summary>
    /// Static entry point that resolves the platform diagnostics service on every call.
    /// </summary>
    public class OSVersion
    {
        public static string GetOsVersion()
        {
            // Throws if IXDiagnostics is not registered.
            return XDependencyService.Get<IXDiagnostics>().GetOsVersion();
        }
    }
}
