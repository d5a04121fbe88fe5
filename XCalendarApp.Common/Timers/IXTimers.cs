/*
 * Starts a timer that invokes trigger at an interval given in seconds, returning an IDisposable.
 */
using System;

namespace XCalendarApp.Common.Timers
{
  public interface IXTimers
  {
    IDisposable Start(int intervalSec, Action trigger);
  }
}
