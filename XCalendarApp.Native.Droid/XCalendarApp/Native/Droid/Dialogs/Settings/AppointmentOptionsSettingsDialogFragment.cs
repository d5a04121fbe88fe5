/*
 * Binds the appointment options settings dialog to its view model. It has a calendar spinner for
 * the default calendar, a spinner of appointment lengths, a suggestions switch and a spinner of
 * navigation apps. OnCreateView first loads each control with the view model's current value and
 * only then attaches its change handler. Each handler writes the new choice straight back to the
 * matching view model property.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class AppointmentOptionsSettingsDialogFragment : DialogFragmentBase<AppointmentOptionsSettingsDialogVM>
    {
        /// <summary>
        /// Kept as a field because the selection handler uses it to look up the chosen calendar by
        /// position.
        /// </summary>
        CalendarSpinnerAdapter calendarSpinnerAdapter;

        global::Controls.SettingsStringSpinner defaultAppointmentLengthSpinner;

        public AppointmentOptionsSettingsDialogFragment() : base(Resource.Layout.dialog_appointment_options, true, false)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                var szDefaultCalendar = layout.FindViewById<EnhancedSpinner>(Resource.Id.szDefaultCalendar);
                calendarSpinnerAdapter = new CalendarSpinnerAdapter(szDefaultCalendar, MainActivity, ViewModel.DefaultCalendarItemssource);
                szDefaultCalendar.Adapter = calendarSpinnerAdapter;

                // The same position is given to both the spinner and the adapter, so the item the
                // spinner shows and the item the adapter marks as selected agree.
                var pos = calendarSpinnerAdapter.GetPosition(ViewModel.SelectedDefaultCalendar);

                szDefaultCalendar.SetSelection(pos);
                calendarSpinnerAdapter.SelectedItemPosition = pos;

                szDefaultCalendar.ItemSelected += CalendarSpinner_ItemSelected;

                defaultAppointmentLengthSpinner = layout.FindViewById<global::Controls.SettingsStringSpinner>(Resource.Id.defaultAppointmentLengthSpinner);
                // SetItems takes the full list and the currently stored entry, so the spinner
                // opens on the saved appointment length.
                defaultAppointmentLengthSpinner.SetItems<TimeSettingVM>(ViewModel.DefaultAppointmentLengths, ViewModel.SelectedDefaultAppointmentLength);
                defaultAppointmentLengthSpinner.SelectedItemChanged += DefaultAppointmentLengthSpinner_SelectedItemChanged;

                var chkSuggestions = layout.FindViewById<Switch>(Resource.Id.chkSuggestions);
                chkSuggestions.Checked = ViewModel.Suggestions;
                chkSuggestions.CheckedChange += ChkSuggestions_CheckedChange;

                var navigationSpinner = layout.FindViewById<global::Controls.SettingsStringSpinner>(Resource.Id.navigationSpinner);
                navigationSpinner.SetItems<AppointmentOptionsSettingsDialogVM.NavigationAppVM>(ViewModel.NavigationApps, ViewModel.SelectedNavigationApp);
                navigationSpinner.SelectedItemChanged += NavigationAppSpinner_SelectedItemChanged;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        void CalendarSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                var item = calendarSpinnerAdapter[e.Position];
                ViewModel.SelectedDefaultCalendar = item;

                // Keeps the adapter's selected position in step with the calendar just written to
                // the view model.
                calendarSpinnerAdapter.SelectedItemPosition = e.Position;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// The cast relies on the spinner handing back one of the TimeSettingVM items passed to
        /// SetItems.
        /// </summary>
        void DefaultAppointmentLengthSpinner_SelectedItemChanged(object obj)
        {
            var item = (TimeSettingVM)obj;
            ViewModel.SelectedDefaultAppointmentLength = item;
        }

        /// <summary>
        /// Checked is assigned before this handler is attached, so loading the initial value does
        /// not write it back. After that, every toggle stores the new state.
        /// </summary>
        void ChkSuggestions_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.Suggestions = e.IsChecked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Follows the same pattern as the length spinner: obj is one of the NavigationApps items
        /// and becomes the selected app.
        /// </summary>
        void NavigationAppSpinner_SelectedItemChanged(object obj)
        {
            var item = (AppointmentOptionsSettingsDialogVM.NavigationAppVM)obj;
            ViewModel.SelectedNavigationApp = item;
        }
    }
}
