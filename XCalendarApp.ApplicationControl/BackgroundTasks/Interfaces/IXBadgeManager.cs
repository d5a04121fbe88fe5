/*
 * Platform contract for showing a count as the app's badge.
 */
namespace XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces
{
	public interface IXBadgeManager
	{
		void SetBadgeCount (int count);
	}
}
