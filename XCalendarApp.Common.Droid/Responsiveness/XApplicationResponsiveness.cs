/*
 * Runs actions on the Android main thread by posting them to the application's
 * SynchronizationContext, either awaiting completion or returning at once. When the calling thread
 * already has any synchronization context, the action runs inline and its exceptions reach the
 * caller. Posted actions instead report their exceptions to the fatal handler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Responsiveness;

namespace XCalendarApp.Common.Droid.Responsiveness
{
    public class XApplicationResponsiveness : IXApplicationResponsiveness
    {
        public async Task RunAsyncOnGuiThread(Action action)
        {
            if (SynchronizationContext.Current != null)
            {
                // we are already on the same sync context, just run the action
                action();
                return;
            }

            // Starts at zero, so WaitAsync waits until the posted action releases it once.
            SemaphoreSlim semaphore = new SemaphoreSlim(0, 1);

            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }

                // Release comes after the catch, so the awaiting caller resumes even when the
                // action threw.
                semaphore.Release();
            }, null);

            await semaphore.WaitAsync();
        }
        public void RunAsyncOnGuiThreadNoWait(Action action)
        {
            if (SynchronizationContext.Current != null)
            {
                // we are already on the same sync context, just run the action
                action();
                return;
            }

            Android.App.Application.SynchronizationContext.Post(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            }, null);

        }
    }
}
