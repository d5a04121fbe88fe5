/*
 * Opens the given feedback URL through the platform app launcher, then records a "UserFeedback"
 * view in analytics, which only happens if OpenUrl returns without throwing.
 */
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Feedback
{
    public class UserFeedback
    {
        public static void LaunchFeedback(string url)
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl(url);
            DallaLinAnalytics.TrackView("UserFeedback");
        }
    }
}
