/*
 * Runs actions on the Android main thread and treats any current SynchronizationContext as a sign
 * that the caller is already there, running the action inline. Otherwise the action is posted to
 * the application's context. Its exceptions go to the fatal error handler, not to the caller.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;

namespace BraneLin.Apps.Common.Droid.Threading
{
	class XMainThread : IMainThread
	{
		private readonly IExceptionHandler _exceptionHandler;

		public XMainThread(IExceptionHandler exceptionHandler)
		{
			_exceptionHandler = exceptionHandler;
		}

		public async Task RunAsyncOnGuiThread(Action action)
		{
			if (SynchronizationContext.Current != null)
			{
				// Already on gui thread
				action();
			}
			else
			{
				// Released once the posted action ends, even after an exception, so the awaiting
				// caller resumes only after the action has run.
				var semaphore = new SemaphoreSlim(0, 1);

				Android.App.Application.SynchronizationContext.Post(
					_ =>
					{
						try
						{
							// The action() is now running on the correct thread
							action();
						}
						catch (Exception ex)
						{
							_exceptionHandler.HandleUnexpectedErrorFatal(ex);
						}

						semaphore.Release();
					},
					null);

				await semaphore.WaitAsync();
			}
		}

		public void RunAsyncOnGuiThreadNoWait(Action action)
		{
			if (SynchronizationContext.Current != null)
			{
				// Already on gui thread
				action();
			}
			else
			{
				Android.App.Application.SynchronizationContext.Post(
					_ =>
					{
						try
						{
							// The action() is now running on the correct thread
							action();
						}
						catch (Exception ex)
						{
							_exceptionHandler.HandleUnexpectedErrorFatal(ex);
						}
					},
					null);
			}
		}
	}
}
