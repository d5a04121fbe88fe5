using System;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ViewModels.Main;

/// <summary>
/// A main view that reports date changes and accepts navigation requests.
/// </summary>
public interface IMainContentView : IVM, IDisposable
{
    ContentViewType CurrentView { get; }

    event Action<AppDate> CurrentDateChanged; // requested by calendar view

    event Action<AppDate> ScrollToDateRequested; // from other lists (invitations and agenda + search)
    /// <summary>
    /// Asks the view to move to the given date.
    /// </summary>
    void RequestNavigateToDate(AppDate newDate);
}
