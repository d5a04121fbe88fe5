/*
 * Disposable main content view that reports its view type, raises date-change and scroll-to-date
 * events, and accepts navigation requests.
 */
using System;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Main
{
    public interface IMainContentView : IVM, IDisposable
    {
        ContentViewType CurrentView { get; }
        event Action<AppDate> CurrentDateChanged;
        event Action<AppDate> ScrollToDateRequested;
        void RequestNavigateToDate(AppDate newDate);
    }
}
