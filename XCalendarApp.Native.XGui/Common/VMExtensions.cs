/*
 * Reports a view to analytics, naming it by the view model's runtime class name alone.
 */
using XCalendarApp.Common.Analytics;

namespace XCalendarApp.Native.XGui.Common
{
    public static class VMExtensions
    {
        public static void AnalyticsTrackView(this IVM vm)
        {
            DallaLinAnalytics.TrackView(vm.GetType().Name);
        }
    }
}
