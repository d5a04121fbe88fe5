using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Threading;

namespace XCalendarApp.Common.Responsiveness
{
    /// <summary>
    /// Static front for background and GUI thread work; both run through BraneLin's ThreadHelper.
    /// </summary>
    public static class ApplicationResponsiveness
    {
        /// <summary>
        /// Runs the action on the thread pool; the description names it in the debug log.
        /// </summary>
        public static Task RunInBackground(Action action, string description)
        {
            return ThreadHelper.RunInBackground(action, description);
        }

        public static void RunAsyncOnGuiThreadNoWait(Action action)
        {
            ThreadHelper.RunAsyncOnGuiThreadNoWait(action);
        }
    }
}
