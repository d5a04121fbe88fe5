/*
 * Keeps the current time of day as text and as a fraction of the day for the today page's time
 * line, refreshing both from a repeating timer that is started once when the shared instance is
 * created.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Timers;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ViewModels.Views.DayView;

public class TimeTickerVM : BindableBase, IDisposable
{
    private static TimeTickerVM instance;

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
    private string timeString;

    public string TimeString
    {
        get { return timeString; }
        set
        {
            SetProperty(ref timeString, value);
        }
    }

    public double RelativeLocationY { get; private set; }

    /// <summary>
    /// Calculates the values right away, so they are valid before the timer first fires.
    /// </summary>
    private TimeTickerVM()
    {
        intervalCheck();
        checkIntervalTimer = XDependencyService.Get<ITimers>().Start(1, intervalCheck);
    }

    private void intervalCheck()
    {
        var now = AppDateTime.Now;
        // 13:30 gives 810 / 1440 = 0.5625 of the way down the day.
        RelativeLocationY = (now.Hour * 60 + now.Minute) / 1440d;
        TimeString = now.ToTimeFormatH();
    }

    #region IDisposable Implementation

    private bool disposed = false;

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// The disposed flag makes repeated calls do nothing; stopping the timer ends further updates.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            if (checkIntervalTimer != null)
            {
                checkIntervalTimer.Dispose();
                checkIntervalTimer = null;
            }
        }

        disposed = true;
    }

    #endregion IDisposable Implementation
}
