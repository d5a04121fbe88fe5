using System;

namespace BraneLin.Apps.Common.Timers;

/// <summary>
/// This interface represents a timer service that can be repeated at a configured interval
/// </summary>
public interface ITimers
{
	/// <summary>
	/// Start the timer
	/// </summary>
	/// <param name="intervalSec">The interval in seconds to trigger a call back</param>
	/// <param name="trigger">This will be invoked after each interval</param>
	/// <returns>The timer reference; dispose it to stop the timer</returns>
	IDisposable Start(int intervalSec, Action trigger);
}
