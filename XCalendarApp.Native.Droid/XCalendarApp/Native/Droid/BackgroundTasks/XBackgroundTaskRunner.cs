/*
 * Implements the background task runner for Android. Sync requests and sync-locked actions pass
 * straight through to SyncTaskService and its static lock. Scheduling updates run on a background
 * thread under this instance's own lock. Each wait method returns once the current holder of the
 * matching lock releases it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Locking;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Model;
using XCalendarApp.Model.Data.SyncResults;

namespace XCalendarApp.Native.Droid.BackgroundTasks
{
    public class XBackgroundTaskRunner : IXBackgroundTaskRunner
    {
        /// <summary>
        /// This lock belongs to each instance, unlike the static sync lock, so separate runner
        /// instances do not serialise scheduling with each other.
        /// </summary>
        private AsyncLock mSchedulingLock = new AsyncLock();

        public async Task<AllSyncResults> RunSyncTask(SyncParam syncParam)
        {
            return await SyncTaskService.RunSyncServiceTask(syncParam);
        }

        public Task WaitForLastSyncFinished()
        {
            return SyncTaskService.WaitForLastSyncFinished();
        }


        public Task RunSyncLockedAction(Action action)
        {
            return SyncTaskService.RunSyncLockedAction(action);
        }


        public async Task RunSchedulingTask(CancellationToken cancellationToken)
        {
            using (await mSchedulingLock.LockAsync())
            {
                await ThreadHelper.RunInBackground(async () =>
                {
                    await XDependencyService.Get<ScheduleManager>()._UpdateSchedulingEx(cancellationToken);
                }, nameof(RunSchedulingTask));
            }
        }


        public async Task WaitForLastSchedulingFinished()
        {
            using (await mSchedulingLock.LockAsync())
            {

            }
        }
    }
}
