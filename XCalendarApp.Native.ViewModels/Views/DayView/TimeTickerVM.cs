/*
 * Keeps one shared, lazily created ticker for the current application time, both as a formatted
 * string and as a fraction of the day, for placing a time marker. The constructor computes both
 * values once, then starts a repeating IXTimers timer with an interval of 1 that recomputes them.
 * Only TimeString raises a change notification, because RelativeLocationY is set without
 * SetProperty.
 */
using System;
using System.Runtime.CompilerServices;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Timers;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.DayView
{
    public class TimeTickerVM : BindableBase, IDisposable
    {
        private static TimeTickerVM instance = null;

        public static TimeTickerVM Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TimeTickerVM();
                }
                return instance;
            }

        }

        private IDisposable checkIntervalTimer;
        private String timeString;
        public String TimeString
        {
            get
            {
                return timeString;
            }
            set
            {
                SetProperty(ref timeString, value);
            }
        }

        public double RelativeLocationY { get; private set; }

        private TimeTickerVM()
        {
            intervalCheck();
            checkIntervalTimer = XDependencyService.Get<IXTimers>().Start(1, () => intervalCheck());

        }

        private void intervalCheck()
        {
            var uiTime = AppDateTime.Now;
            // Minutes since midnight divided by the 1440 minutes in a day; for example 18:00 gives
            // 1080 / 1440 = 0.75, and seconds are ignored.
            RelativeLocationY = (uiTime.Hour * 60 + uiTime.Minute) / 1440d;
            TimeString = uiTime.ToTimeFormatH();
        }

        #region IDisposable implementation
        private bool disposed;

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Override to dispose managed and unmanaged resources if required.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;

            // Disposing the timer stops the updates, and the field is cleared so that it is not
            // disposed twice.
            if (disposing)
            {
                if (this.checkIntervalTimer != null)
                {
                    this.checkIntervalTimer.Dispose();
                    this.checkIntervalTimer = null;
                }
            }


            disposed = true;
        }
        #endregion
    }
}
