/*
 * View model for the menu bar. It holds a months view and a list view, both starting at today,
 * along with localized menu labels. A repeating timer with an interval of 5 checks whether the
 * application date has changed and, if so, raises Reset on the GUI thread. NavigateInListToNewDate
 * moves the months selection and replaces the list view for a new date.
 */
using System;
using System.Runtime.CompilerServices;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.MenuBar;
using XCalendarApp.Common.Timers;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Native.ViewModels.Views.MenuBar
{
    public class MenuBarVM : VMBase
    {
        private IDisposable checkIntervalTimer { get; set; }

        public static string LabelPreferences
        {
            get
            {
                return Localizer.GetString("mnuPreferences");
            }
        }

        public static string LabelQuit
        {
            get
            {
                return Localizer.GetString("mnuQuitDallaLin");
            }
        }

        public MenuBarMonthsVM Months { get; private set; }
        public MenuBarListVM list;

        public MenuBarVM()
        {
            var today = AppDate.Today;

            // The months view gets this instance as well as today's date.
            Months = new MenuBarMonthsVM(today, this);
            List = new MenuBarListVM(today);

            checkIntervalTimer = XDependencyService.Get<IXTimers>().Start(5, () => intervalCheck());
        }

        public MenuBarListVM List
        {
            get { return list; }
            set { SetProperty(ref list, value); }
        }

        /// <summary>
        /// Set when the instance is created and compared on each timer tick to detect a change of
        /// day.
        /// </summary>
        AppDate currentCheckDate = AppDate.Today;

        public void NavigateInListToNewDate(AppDate newDate)
        {
            Months.SetSelectedDate(newDate);
            // A new list instance is assigned instead of updating the old one, so SetProperty
            // raises a change notification and bindings pick up the new date; the old one lets go
            // of the model.
            List.Dispose();
            List = new MenuBarListVM(newDate);
        }

        private void intervalCheck()
        {
            CheckNewDay();
        }

        public event EventHandler Reset;

        void CheckNewDay()
        {
            try
            {
                // The stored date is updated before Reset is posted, so each change of day raises
                // Reset once; for example, the first tick after midnight posts it and later ticks
                // that day find the dates equal.
                if (currentCheckDate != AppDate.Today)
                {
                    currentCheckDate = AppDate.Today;

                    // Reset runs later on the GUI thread. The inner try catches errors from its
                    // handlers, because the outer try only covers the check and the posting.
                    ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                    {
                        try
                        {
                            if (Reset != null)
                            {
                                Reset(this, null);
                            }
                        }
                        catch (System.Exception ex)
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

        // Commands

        public void PreferencesCommand()
        {
            // Opens the options settings dialog.
            MenuBarVM.Show(new OptionsSettingsDialogVM());
        }
    }

}
