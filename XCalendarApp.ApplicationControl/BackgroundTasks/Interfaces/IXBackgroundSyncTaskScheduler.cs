/*
 * Platform contract to start or stop recurring background sync by minutes.
 */
using XCalendarApp.ApplicationControl;

namespace XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces
{
	public interface IXBackgroundSyncTaskScheduler
	{
		void ScheduleSyncTask(int syncIntervalInMinutes);

		void UnscheduleSyncTask();
	}

}
