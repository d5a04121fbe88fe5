/*
 * Shows the reminder defaults dialog. It has three spinners for birthday, timed and all-day
 * appointment reminder times, a switch for whether notification data is sensitive, and a button
 * that runs the notification settings command. OnCreateView fills each control from the view
 * model's lists and current values, then subscribes handlers. Those handlers write each new choice
 * straight back to the matching view model property.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common;
using XCalendarApp.ViewModels;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Dialogs.Settings;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ViewModels.Extensions;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class RemindersSettingsDialogFragment : DialogFragmentBase<RemindersSettingsDialogVM>
    {
        #region constructor

        public RemindersSettingsDialogFragment() : base(Resource.Layout.RemindersSettingsDialog, true, false)
        {
        }

        #endregion

        #region fields

        /// <summary>
        /// Kept in fields, but the handlers get the chosen item as an argument and do not read
        /// them.
        /// </summary>
        private global::Controls.SettingsStringSpinner? reminderDefaultBirthdaysSpinner;
        private global::Controls.SettingsStringSpinner? reminderDefaultAppointmentsSpinner;
        private global::Controls.SettingsStringSpinner? reminderDefaultAlldayAppointmentsSpinner;

        #endregion

        #region methods

        /// <summary>
        /// All lookups and subscriptions share one try block, so a failure stops setup of the later
        /// controls and is reported as fatal.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                #region reminderTime selects

                #region Birthday

                reminderDefaultBirthdaysSpinner = layout.FindViewById<global::Controls.SettingsStringSpinner>(Resource.Id.rsStsReminderDefaultBirthdays)!;
                reminderDefaultBirthdaysSpinner.SetItems(ViewModel.BirthdayReminders, ViewModel.SelectedBirthdayReminders);
                reminderDefaultBirthdaysSpinner.SelectedItemChanged += ReminderDefaultBirthdaysSpinner_SelectedItemChanged;

                #endregion

                #region Appointment

                reminderDefaultAppointmentsSpinner = layout.FindViewById<global::Controls.SettingsStringSpinner>(Resource.Id.rsStsReminderDefaultAppointments)!;
                reminderDefaultAppointmentsSpinner.SetItems(ViewModel.DefaultReminderTimes, ViewModel.SelectedDefaultReminderTime);
                reminderDefaultAppointmentsSpinner.SelectedItemChanged += ReminderDefaultAppointmentsSpinner_SelectedItemChanged;

                #endregion

                #region All Day

                reminderDefaultAlldayAppointmentsSpinner = layout.FindViewById<global::Controls.SettingsStringSpinner>(Resource.Id.rsStsReminderDefaultAlldayAppointments)!;
                reminderDefaultAlldayAppointmentsSpinner.SetItems(ViewModel.DefaultReminderWholeDays, ViewModel.SelectedDefaultReminderWholeDay);
                reminderDefaultAlldayAppointmentsSpinner.SelectedItemChanged += ReminderDefaultAlldayAppointmentsSpinner_SelectedItemChanged;

                #endregion

                #endregion

                Switch chkNotificationDataIsSensitive = layout.FindViewById<Switch>(Resource.Id.rsSwtNotificationDataIsSensitive)!;
                // Checked is set before CheckedChange is subscribed, so loading the stored value
                // does not run the handler and write it back.
                chkNotificationDataIsSensitive.Checked = ViewModel.NotificationDataIsSensitive;
                chkNotificationDataIsSensitive.CheckedChange += ChkNotificationDataIsSensitive_CheckedChange;

                Button btn = layout.FindViewById<Button>(Resource.Id.rsBtnNotifications)!;
                btn.Click += btnNotificationSettings_Click;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// The spinner passes the chosen item as object. It must be a TimeSettingVM, or the cast
        /// throws. Unlike the switch and button handlers, these spinner handlers have no try/catch.
        /// </summary>
        private void ReminderDefaultBirthdaysSpinner_SelectedItemChanged(object obj)
        {
            TimeSettingVM sel = (TimeSettingVM)obj;
            ViewModel.SelectedBirthdayReminders = sel;
        }

        /// <summary>
        /// Same cast rule; sets the default reminder for timed appointments.
        /// </summary>
        private void ReminderDefaultAppointmentsSpinner_SelectedItemChanged(object obj)
        {
            TimeSettingVM sel = (TimeSettingVM)obj;
            ViewModel.SelectedDefaultReminderTime = sel;
        }

        /// <summary>
        /// Same cast rule; sets the default reminder for all-day appointments.
        /// </summary>
        private void ReminderDefaultAlldayAppointmentsSpinner_SelectedItemChanged(object obj)
        {
            TimeSettingVM sel = (TimeSettingVM)obj;
            ViewModel.SelectedDefaultReminderWholeDay = sel;
        }

        /// <summary>
        /// Writes the switch state on every toggle. e.IsChecked is the new state, so turning the
        /// switch on stores true.
        /// </summary>
        private void ChkNotificationDataIsSensitive_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.NotificationDataIsSensitive = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        /// <summary>
        /// Runs the view model's notification settings command; what it opens is decided there.
        /// </summary>
        private void btnNotificationSettings_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnNotificationSettingsCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
