/*
 * Runs work on thread pool threads or on the GUI thread, logging the elapsed time of background
 * runs at debug level. The fire-and-forget and blocking variants build on RunInBackground, and GUI
 * calls go to an IMainThread fetched lazily from XDependencyService on first use.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;

namespace BraneLin.Apps.Common.Threading;

	public static class ThreadHelper
{
    public async static Task RunInBackground(Action a, [CallerMemberName] string? description = null)
    {
        var stopWatch = new Stopwatch();
		stopWatch.Start();
        await Task.Run(a);
        stopWatch.Stop();
        Logger.LogDebug(Module.Threading, $"RunInBackground {description}, {stopWatch.ElapsedMilliseconds} ms.");
    }

	public async static Task RunInBackground(Func<Task> f, [CallerMemberName] string? description = null)
	{
		var stopWatch = new Stopwatch();
		stopWatch.Start();
		await Task.Run(f);
		stopWatch.Stop();
		Logger.LogDebug(Module.Threading, $"RunInBackground {description}, {stopWatch.ElapsedMilliseconds} ms.");
	}

	/// <summary>
	/// Being async void, the caller cannot await it, so any failure is caught here and passed to
	/// the fatal handler.
	/// </summary>
	public async static void RunInBackgroundNoWait(Action a, [CallerMemberName] string? description = null)
	{
		try
		{
			await RunInBackground(a, description);
		}
		catch (Exception e)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
		}
	}

	private static Lazy<IMainThread> _mainThread = new Lazy<IMainThread>(()=>XDependencyService.Get<IMainThread>());

	/// <summary>
	/// Blocks the calling thread until asyncAction finishes; if it throws, the error goes to
	/// HandleUnexpectedError and default is returned.
	/// </summary>
	public static T? RunInBackgroundSemaphoreWait<T>(Func<Task<T>> asyncAction)
	{
		T? result = default;

		SemaphoreSlim sem = new SemaphoreSlim(0);
		ThreadHelper.RunInBackgroundNoWait(() =>
		{
			try
			{
				var t = asyncAction.Invoke();
				result = t.GetAwaiter().GetResult();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex);
			}
			finally
			{
				// Released in finally so sem.Wait below returns even when the action fails.
				sem.Release(1);
			}
		});

		sem.Wait();
		return result;
	}

	public static void RunAsyncOnGuiThreadNoWait(Action a)
	{
		_mainThread.Value.RunAsyncOnGuiThreadNoWait(a);
	}

	public static Task RunAsyncOnGuiThread(Action a)
	{
		return _mainThread.Value.RunAsyncOnGuiThread(a);
	}
}
