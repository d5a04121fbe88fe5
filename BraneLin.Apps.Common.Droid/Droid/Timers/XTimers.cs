/*
 * Starts a repeating timer that calls trigger every intervalSec seconds; for example, 5 gives 5000
 * ms. Exceptions go to the fatal handler, and disposing the returned timer stops it.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Timers;
using TimersTimer = System.Timers.Timer;

namespace BraneLin.Apps.Common.Droid.Timers
{
	class XTimers : ITimers
	{
		private readonly IExceptionHandler _exceptionHandler;

		public XTimers(IExceptionHandler exceptionHandler)
		{
			_exceptionHandler = exceptionHandler;
		}

		public IDisposable Start(int intervalSec, Action trigger)
		{
			var timer = new TimersTimer()
			{
				Interval = intervalSec * 1000
			};

			timer.Elapsed += (sender, e) =>
			{
				try
				{
					trigger();
				}
				catch (Exception ex)
				{
					_exceptionHandler.HandleUnexpectedErrorFatal(ex);
				}
			};

			timer.Start();

			return timer;
		}
	}
}
