/*
 * Runs a sync inside an Android job service while letting async callers await its result.
 * RunSyncServiceTask takes a shared async lock, stores the sync parameters in static fields,
 * enqueues the job, and then waits on a semaphore. OnHandleWork releases that semaphore once the
 * sync finishes or fails, and RunSyncServiceTask then returns the result the worker stored.
 * Because caller and worker share these static fields, one requested sync runs at a time. The
 * other lock holders, WaitForLastSyncFinished and RunSyncLockedAction, proceed only after it is
 * over.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.ApplicationControl.ApplicationServices;
using System.Threading;
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Locking;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.DependencyServices;
using XCalendarApp.Model;
using PrideTia.Apps.ViewModels;

namespace XCalendarApp.Native.Droid.BackgroundTasks
{
    [Service(Permission = "android.permission.BIND_JOB_SERVICE", Name = "biz.branelin.xcalendarapp.SyncTaskService", Exported = true)]
    public class SyncTaskService : JobIntentService
    {
        public SyncTaskService()
        {

        }

        /// <summary>
        /// Every request uses this same job ID when it is passed to EnqueueWork.
        /// </summary>
        private static int SYNCTASK_JOB_ID = 5001;
        private static AsyncLock mSyncLock = new AsyncLock();
        /// <summary>
        /// This field is not cleared after a run. A job handled without a new caller uses whatever
        /// was stored last, and the background-interval fallback applies only while it is still
        /// null.
        /// </summary>
        private static SyncParam mRunningSyncParam;
        private static AllSyncResults mRunningResult;
        /// <summary>
        /// Created for each request and null otherwise, so OnHandleWork signals only when a caller
        /// is waiting.
        /// </summary>
        private static SemaphoreSlim mRunningSemaphore;

        public static async Task<AllSyncResults> RunSyncServiceTask(SyncParam syncParam)
        {
            using (await mSyncLock.LockAsync())
            {
                mRunningSyncParam = syncParam;
                mRunningSemaphore = new SemaphoreSlim(0);

                // If enqueueing fails, the exception is printed and the semaphore is released,
                // so the caller stops waiting and gives up the lock.
                StartSyncTaskService();

                // hang around until the service is complete
                await mRunningSemaphore.WaitAsync();

                mRunningSemaphore.Dispose();
                mRunningSemaphore = null;

                return mRunningResult;
            }
        }

        public static async Task WaitForLastSyncFinished()
        {
            using (await mSyncLock.LockAsync())
            {
            }
        }


        public static async Task RunSyncLockedAction(Action action)
        {
            using (await mSyncLock.LockAsync())
            {
                action();
            }
        }


        private static void StartSyncTaskService()
        {
            var javaClass = Java.Lang.Class.FromType(typeof(SyncTaskService));
            try
            {
                Intent startService = new Intent(Android.App.Application.Context, typeof(SyncTaskService));
                JobIntentService.EnqueueWork(Android.App.Application.Context, javaClass, SYNCTASK_JOB_ID, startService);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception: {0}", ex.Message);
                mRunningSemaphore?.Release(1);
            }
        }


        protected override void OnHandleWork(Intent intent)
        {
            DroidAppLifeCycleController.Instance.OnStartup($"SyncTaskService.OnHandleWork");
            try
            {
                // Blocks the worker thread until the async sync completes. If it throws, the
                // result field keeps the value from the previous run.
                mRunningResult = OnHandleWorkAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex); 
            }
            finally
            {
                if (mRunningSemaphore != null)
                    mRunningSemaphore.Release(1);
            }
        }


        private async Task<AllSyncResults> OnHandleWorkAsync()
        {
            await DroidAppLifeCycleController.Instance.LoadAccounts(new TimeoutLogger()); 

            if (mRunningSyncParam == null)
            {
                mRunningSyncParam = new SyncParam(SyncReason.BackgroundInterval);
            }

            return await XDependencyService.Get<SyncManager>()._SyncEx(mRunningSyncParam);
        }
    }
}
