/*
 * Fulfils the widget scheduler contract with a Schedule method that does nothing.
 */
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;

namespace XCalendarApp.Native.XGui.Dummies
{
    public class XWidgetSchedulerDummy : IXWidgetScheduler
    {
        public void Schedule()
        {
        }
    }
}
