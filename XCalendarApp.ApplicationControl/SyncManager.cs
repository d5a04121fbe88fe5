/*
 * Coordinates calendar sync. Public calls hand work to the background task runner, and the worker
 * routine runs the model sync, raises SyncFinished, then refreshes badges and scheduling. One
 * cancellation token source serves both the sync and the scheduling it starts; after
 * CancelAllOperations, later syncs get a cancelled token until ResetCancel replaces it.
 */
using System;
using System.Threading;
using XCalendarApp.Common.PlatformServices;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Common;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Tasks;
using XCalendarApp.Model;
using XCalendarApp.Model.Data.SyncResults;

namespace XCalendarApp.ApplicationControl
{
	public class SyncManager
	{
		Model.Model mModel;

		CancellationTokenSource mCancellationTokenSource;

		public SyncManager (Model.Model model)
		{
			mModel = model;
			mCancellationTokenSource = new CancellationTokenSource ();
		}
			

		public void StartSync (SyncParam syncParam)
		{
			Sync (syncParam);
		}

		public async Task<AllSyncResults> Sync (SyncParam syncParam)
		{
			return await XDependencyService.Get<IXBackgroundTaskRunner>().RunSyncTask(syncParam);
		}

#pragma warning disable 1998
		public async Task<AllSyncResults> _SyncEx (SyncParam syncParam)
		{
			try {

				AllSyncResults result = await mModel.Sync (mCancellationTokenSource.Token, syncParam);
				// A throwing handler makes the routine return null and skips the badge and
				// scheduling updates.
				if (SyncFinished != null) {
					try{
						SyncFinished (this, new SyncFinishedEventArgs (result));
					}
					catch (Exception ex) {
						GlobalExceptionHandler.HandleUnexpectedError(ex);
						return null;
					}
				}

                // Badges and scheduling refresh for every result except a pre-sync action blocker.
                if (result.AllSyncResultCode != AllSyncResultCode.BlockerWhenPreSyncActionError)
                {
                    await CalendarApplication.Instance.UpdateBadges();
					await CalendarApplication.Instance.ScheduleManager.UpdateScheduling(mCancellationTokenSource.Token);
				}
				return result;

			} catch (Exception ex) {
				GlobalExceptionHandler.HandleUnexpectedError(ex);
				// Callers get null on any failure, including a null result from the model.
				return null;
			}
		}
#pragma warning restore 1998

		public event EventHandler<SyncFinishedEventArgs> SyncFinished;

		public async Task<bool> CancelAllOperations()
		{		
			// Read before cancelling, so the return value says whether a sync was running when the
			// method was called.
			bool isSyncing = mModel.IsSyncing;
			mCancellationTokenSource.Cancel();

			await XDependencyService.Get<IXBackgroundTaskRunner>().WaitForLastSyncFinished();

			await CalendarApplication.Instance.ScheduleManager.WaitForSchedulingFinished();
			return isSyncing;
		}

		public void ResetCancel()
		{
			try {
				if (mCancellationTokenSource != null) {
					// Disposal errors are ignored, so a fresh source is created either way.
					mCancellationTokenSource.Dispose ();
					mCancellationTokenSource = null;
				}
			} catch {
			}

			mCancellationTokenSource = new CancellationTokenSource ();
		}

		public async Task RunSyncLockedAction(Action action)
		{
			await XDependencyService.Get<IXBackgroundTaskRunner>().RunSyncLockedAction(action);
		}


	}
}
