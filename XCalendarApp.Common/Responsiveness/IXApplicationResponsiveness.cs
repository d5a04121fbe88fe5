/*
 * Runs an action on the GUI thread, either fire-and-forget or awaitable.
 */
using System;
using System.Threading.Tasks;

namespace XCalendarApp.Common.Responsiveness
{
  public interface IXApplicationResponsiveness
  {
    void RunAsyncOnGuiThreadNoWait(Action action);
    Task RunAsyncOnGuiThread(Action action);
  }
}
