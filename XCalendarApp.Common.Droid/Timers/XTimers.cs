/*
 * Starts a repeating System.Timers.Timer that calls the trigger on each elapse, sends trigger
 * exceptions to the fatal handler and returns the timer; disposing it stops the timer.
 */
using System;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timers;

namespace XCalendarApp.Common.Droid.Timers
{
    public class XTimers : IXTimers
    {
        public IDisposable Start(int intervalSec, Action trigger)
        {
            // Seconds become milliseconds, so 30 gives 30000; a value of 0 or less is rejected by
            // the timer.
            System.Timers.Timer timer = new System.Timers.Timer
            {
                Interval = intervalSec * 1000
            };

            timer.Elapsed += (object sender, System.Timers.ElapsedEventArgs e) =>
            {
                try
                {
                    trigger();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };
            timer.Start();
            return timer;
        }
    }
}
