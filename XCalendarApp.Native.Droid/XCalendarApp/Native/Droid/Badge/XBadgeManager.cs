/*
 * Satisfies IXBadgeManager; setting the badge count has no effect here.
 */
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;

namespace XCalendarApp.Native.Droid.Badge
{
    public class XBadgeManager : IXBadgeManager
    {
        public void SetBadgeCount(int count)
        {
        }
    }
}
