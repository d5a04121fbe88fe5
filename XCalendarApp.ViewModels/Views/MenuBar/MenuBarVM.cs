/*
 * View model for the menu bar, holding a month picker and an item list that both start at today's
 * date. A repeating timer calls CheckNewDay, which raises Reset on the GUI thread once the current
 * date has changed since the last check. NavigateInListToNewDate moves the month picker's
 * selection and replaces the list with one built for the new date.
 */
using System;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Timers;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Views.MenuBar.List;
using XCalendarApp.ViewModels.Views.MenuBar.Months;

namespace XCalendarApp.ViewModels.Views.MenuBar;

public class MenuBarVM : VMBase
{
    public static string LabelPreferences => Localizer.GetString("mnuPreferences");
    public static string LabelQuit => Localizer.GetString("mnuQuitDallaLin");

    public MenuBarMonthsVM Months { get; private set; }

    public MenuBarListVM list;
    public MenuBarListVM List
    {
        get { return list; }
        set { SetProperty(ref list, value); }
    }

    private IDisposable checkIntervalTimer { get; set; }
    /// <summary>
    /// Date seen at the last timer check; CheckNewDay compares it with today to detect a day
    /// change.
    /// </summary>
    private AppDate currentCheckDate = AppDate.Today;

    public MenuBarVM()
    {
        var date = AppDate.Today;
        // Months is given a reference back to this view model along with the start date.
        this.Months = new MenuBarMonthsVM(date, this);
        this.List = new MenuBarListVM(date);

        // Timer that checks the date periodically
        this.checkIntervalTimer = XDependencyService.Get<ITimers>().Start(5, intervalCheck);
    }

    public void NavigateInListToNewDate(AppDate newDate)
    {
        this.Months.SetSelectedDate(newDate);
        // The list is rebuilt for the new date and not moved, and raises a property change; the
        // old one lets go of the model.
        this.List.Dispose();
        this.List = new MenuBarListVM(newDate);
    }

    private void intervalCheck()
    {
        CheckNewDay();
    }

    public event EventHandler Reset;

    private void CheckNewDay()
    {
        try
        {
            // The stored date is updated before Reset is queued, so one day change raises Reset
            // once even though the timer keeps firing.
            if (this.currentCheckDate != AppDate.Today)
            {
                currentCheckDate = AppDate.Today;
                //make sure on gui thread
                ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
                    {
                        try
                        {
                            // This runs later on the GUI thread, after the outer try has returned,
                            // so an exception from a Reset handler needs its own catch here.
                            Reset?.Invoke(this, null);
                        }
                        catch (Exception ex)
                        {
                            GlobalExceptionHandler.HandleUnexpectedError(ex);
                        }
                    });
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }
    }

    public void PreferencesCommand()
    {
        // Opens the options settings dialog through the base class's Show.
        Show((IVM)new OptionsSettingsDialogVM());
    }
}
