using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Regions
{
    /// <summary>
    /// Static entry point that resolves the platform region helper on every call.
    /// </summary>
    public static class RegionHelper
    {
        /// <summary>
        /// Two-letter code of the user's home region, e.g. "NL".
        /// </summary>
        public static string GetHomeRegion()
        {
            return XDependencyService.Get<IXRegionHelper>().GetTwoLetterHomeRegion();
        }
    }
}
