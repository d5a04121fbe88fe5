using System.Threading.Tasks;
using XCalendarApp.Model;
using XCalendarApp.Model.Data.SyncResults;
using System.Threading;
using System;
using XCalendarApp.ApplicationControl.BackgroundTasks;

namespace XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces
{
	/// <summary>
	/// Background task runner class with to decide whether task should be run
	/// in current process or whether it should be forwarded to background thread.
	/// </summary>
	public interface IXBackgroundTaskRunner
	{
		#region Sync

		/// <summary>
		/// Runs SyncManager's sync either in process or in the background, as the runner decides.
		/// </summary>
		Task<AllSyncResults> RunSyncTask (SyncParam syncParam);

		/// <summary>
		/// Completes when the last sync started has finished; CancelAllOperations relies on this.
		/// </summary>
		Task WaitForLastSyncFinished ();

		Task RunSyncLockedAction (System.Action action);

		#endregion

		#region Scheduling

		/// <summary>
		/// Scheduling runs under the given token, which cancels between steps.
		/// </summary>
		Task RunSchedulingTask(CancellationToken cancellationToken);

		/// <summary>
		/// Completes when the last scheduling run has finished.
		/// </summary>
		Task WaitForLastSchedulingFinished ();

		#endregion
	}
}
