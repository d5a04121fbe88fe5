/*
 * Shows the options menu of the settings area. Each of its ten buttons is wired once in
 * OnCreateView to a handler that calls one command on OptionsSettingsDialogVM. The fragment keeps
 * no state of its own; what each command does is decided in the view model. Every handler, like
 * the setup itself, catches any exception and passes it to the global fatal error handler.
 */
using System;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Dialogs.Settings;
using BraneLin.Apps.Common.ExceptionHandling;


namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class OptionsSettingsDialogFragment : DialogFragmentBase<OptionsSettingsDialogVM>
    {
        #region constructor

        public OptionsSettingsDialogFragment() : base(Resource.Layout.OptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// Buttons are looked up by id in the inflated layout. The null-forgiving lookups expect
        /// every id to exist there; a missing one throws when its Click is subscribed, and the
        /// catch below reports it.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                // The button with id osBtnColors is handled by BtnSetupColors_Click, which runs
                // the setup colors command.
                Button btnColors = layout.FindViewById<Button>(Resource.Id.osBtnColors)!;
                btnColors.Click += BtnSetupColors_Click;

                Button btnReminders = layout.FindViewById<Button>(Resource.Id.osBtnReminders)!;
                btnReminders.Click += BtnReminders_Click;

                Button btnTheming = layout.FindViewById<Button>(Resource.Id.osBtnTheming)!;
                btnTheming.Click += BtnTheming_Click;

                Button btnViewOptions = layout.FindViewById<Button>(Resource.Id.osBtnViewOptions)!;
                btnViewOptions.Click += BtnViewOptions_Click;

                Button btnSync = layout.FindViewById<Button>(Resource.Id.osBtnSync)!;
                btnSync.Click += BtnSyncOptions_Click;

                Button btnSecurity = layout.FindViewById<Button>(Resource.Id.osBtnSecurity)!;
                btnSecurity.Click += BtnSecurity_Click;

                Button btnTimeZone = layout.FindViewById<Button>(Resource.Id.osBtnTimeZone)!;
                btnTimeZone.Click += BtnTimeZoneOptions_Click;

                Button btnAppointment = layout.FindViewById<Button>(Resource.Id.osBtnAppointments)!;
                btnAppointment.Click += BtnAppointmentOptions_Click;

                Button btnWidgetOptions = layout.FindViewById<Button>(Resource.Id.osBtnWidgetOptions)!;
                btnWidgetOptions.Click += BtnWidgetOptions_Click;

                Button btnEmojiOptions = layout.FindViewById<Button>(Resource.Id.osBtnEmojis)!;
                btnEmojiOptions.Click += BtnEmojiOptions_Click;
            }
            catch (Exception cex)
            {
                // The lookups run in order inside one try block, so a failure partway through
                // leaves the later buttons without handlers.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }


        /// <summary>
        /// Handlers are private and attached only by the subscriptions above. Each one passes the
        /// click to its view model command and ignores sender and arguments.
        /// </summary>
        private void BtnTheming_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnThemingCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnSetupColors_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSetupColorsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Reached from osBtnReminders.
        /// </summary>
        private void BtnReminders_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnRemindersCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnViewOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnViewOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Reached from osBtnSync.
        /// </summary>
        private void BtnSyncOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSyncOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnSecurity_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSecurityOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Reached from osBtnTimeZone.
        /// </summary>
        private void BtnTimeZoneOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnTimeZoneOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Reached from osBtnAppointments.
        /// </summary>
        private void BtnAppointmentOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnAppointmentOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnWidgetOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnWidgetOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Last of the ten handlers. As in the others, an exception from the command goes to the
        /// fatal handler and does not escape the click.
        /// </summary>
        private void BtnEmojiOptions_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnEmojiOptionsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
