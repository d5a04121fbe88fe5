/*
 * Runs an action on the GUI thread, either without waiting or as an awaitable task.
 */
#nullable disable
using System;
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.Threading;

public interface IMainThread
{
	void RunAsyncOnGuiThreadNoWait(Action action);
	Task RunAsyncOnGuiThread(Action action);
}
