/*
 * Starts syncs through the background task runner and performs them in _SyncEx, which calls the
 * model, raises SyncFinished and then refreshes badges and scheduling. One cancellation token
 * source is shared by syncs and the scheduling they trigger. CancelAllOperations cancels it, swaps
 * in a fresh one so that later work starts uncancelled, and waits for the last sync and scheduling
 * run to end.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Model.Domain.Sync;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.ApplicationControl.Data;
using SyncFinishedEventArgs = XCalendarApp.ApplicationControl.Data.SyncFinishedEventArgs;
using XCalendarApp.Model;
using XCalendarApp.Model.Data.SyncResults;

namespace XCalendarApp.ApplicationControl.ApplicationServices;

public class SyncManager
{
    private readonly ScheduleManager _scheduleManager;
    private readonly BadgeManager _badgeManager;
    private readonly Model.Model _model;
    private readonly IXBackgroundTaskRunner _xBackgroundTaskRunner;
    
    private CancellationTokenSource mCancellationTokenSource = new ();
    
    public SyncManager(ScheduleManager scheduleManager, BadgeManager badgeManager, IModel model, IXBackgroundTaskRunner xBackgroundTaskRunner)
    {
        _scheduleManager = scheduleManager;
        _badgeManager = badgeManager;
        // The cast throws if an IModel other than Model.Model is supplied.
        _model = (Model.Model)model;
        _xBackgroundTaskRunner = xBackgroundTaskRunner;
    }
    
    public event EventHandler<SyncFinishedEventArgs> SyncFinished;

    public void StartSync(SyncParam syncParam)
    {
        // The returned task is not awaited, so the caller continues at once and never sees the
        // result.
        Sync(syncParam);
    }

    public async Task<AllSyncResults> Sync(SyncParam syncParam)
    {
        return await _xBackgroundTaskRunner.RunSyncTask(syncParam);
    }
    
    public async Task<AllSyncResults?> _SyncEx(SyncParam syncParam)
    {
        try
        {
            var result = await _model.Sync(mCancellationTokenSource.Token, syncParam);

            try
            {
                SyncFinished?.Invoke(this, new SyncFinishedEventArgs(result));
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(_SyncEx));
                return null;
            }

            // A result that needs reauthentication skips the badge and scheduling updates but is
            // still returned; a failing SyncFinished handler returns null before this point.
            if (result.AllSyncResultCode != SyncResultCode.NeedReauthenticate)
            {
                await _badgeManager.UpdateBadges();
                // The field is read again here, so if CancelAllOperations replaced the source
                // during the sync, scheduling gets the new token.
                await _scheduleManager.UpdateScheduling(mCancellationTokenSource.Token);
            }

            return result;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(_SyncEx));
            return null;
        }
    }

    public async Task<bool> CancelAllOperations()
    {
        // Captured before cancelling, so the result tells whether a sync was running when the
        // cancel was requested.
        var isSyncing = _model.IsSyncing;
        
        mCancellationTokenSource.Cancel();
        mCancellationTokenSource = new CancellationTokenSource();
        
        await _xBackgroundTaskRunner.WaitForLastSyncFinished();
        await _scheduleManager.WaitForSchedulingFinished();

        return isSyncing;
    }
    
    public async Task RunSyncLockedAction(Action action)
    {
        await _xBackgroundTaskRunner.RunSyncLockedAction(action);
    }
}
