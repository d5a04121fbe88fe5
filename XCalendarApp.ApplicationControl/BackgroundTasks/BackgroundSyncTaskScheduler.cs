/*
 * Schedules or cancels the periodic background sync through a platform implementation, always
 * requesting a 60-minute interval.
 */
using System;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.ApplicationControl.BackgroundTasks
{
	public class BackgroundSyncTaskScheduler
	{
		public void ScheduleSyncTask()
		{
			backgroundSyncHelper.Value.ScheduleSyncTask (60);
		}

		public void UnscheduleSyncTask()
		{
			backgroundSyncHelper.Value.UnscheduleSyncTask ();
		} 

		/// <summary>
		/// Resolved once, on the first schedule or unschedule call.
		/// </summary>
		private Lazy<IXBackgroundSyncTaskScheduler> backgroundSyncHelper = new Lazy<IXBackgroundSyncTaskScheduler>(() => XDependencyService.Get<IXBackgroundSyncTaskScheduler>());
	}
}
