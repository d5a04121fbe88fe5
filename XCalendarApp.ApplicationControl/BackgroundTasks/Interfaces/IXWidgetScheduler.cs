/*
 * Platform contract with one parameterless call to schedule the widget.
 */
namespace XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces
{
	public interface IXWidgetScheduler
	{
		void Schedule();
	}
}
