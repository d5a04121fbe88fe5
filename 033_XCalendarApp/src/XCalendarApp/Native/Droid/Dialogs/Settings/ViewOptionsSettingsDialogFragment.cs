using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// View options: week start, time format, day start hour, hour size, startup view, three
    /// switches and the default week view type, shown as a preview with a button to its picker.
    /// </summary>
    public class ViewOptionsSettingsDialogFragment : DialogFragmentBase<ViewOptionsSettingsDialogVM>
    {
        #region fields

        private WeekViewTypeControl? defaultWeekViewTypeControl;

        #endregion

        #region constructor

        public ViewOptionsSettingsDialogFragment() : base(Resource.Layout.ViewOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                SettingsStringSpinner weekStartDaySpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.vosStsWeekStartDay)!;
                weekStartDaySpinner.SetItems(ViewModel.WeekStartDays, ViewModel.SelectedWeekStartDay);
                weekStartDaySpinner.SelectedItemChanged += WeekStartDaySpinner_SelectedItemChanged;

                SettingsStringSpinner timeFormatSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.vosStsTimeFormat)!;
                timeFormatSpinner.SetItems(ViewModel.TimeFormats, ViewModel.SelectedTimeDisplayFormat);
                timeFormatSpinner.SelectedItemChanged += TimeFormatSpinner_SelectedItemChanged;

                SettingsStringSpinner dayStartHourSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.vosStsDayStartHour)!;
                dayStartHourSpinner.SetItems(ViewModel.DayStartHours, ViewModel.SelectedDayStartHour);
                dayStartHourSpinner.SelectedItemChanged += DayStartHourSpinner_SelectedItemChanged;

                SettingsStringSpinner hourSizeSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.vosStsHourSize)!;
                hourSizeSpinner.SetItems(ViewModel.HourSizes, ViewModel.SelectedHourSize);
                hourSizeSpinner.SelectedItemChanged += HourSizeSpinner_SelectedItemChanged;

                SettingsStringSpinner startupViewSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.vosStsStartupView)!;
                startupViewSpinner.SetItems(ViewModel.StartupViews, ViewModel.SelectedStartupView);
                startupViewSpinner.SelectedItemChanged += StartupViewSpinner_SelectedItemChanged;

                // The current values are set before the handlers are attached, so they are not
                // written back to the view model.
                Switch showWeekNumbersSwitch = layout.FindViewById<Switch>(Resource.Id.vosSwtShowWeekNumbers)!;
                showWeekNumbersSwitch.Checked = ViewModel.ShowWeekNumbers;
                showWeekNumbersSwitch.CheckedChange += ShowWeekNumbersSwitch_CheckedChange;

                Switch showUnansweredInvitesSwitch = layout.FindViewById<Switch>(Resource.Id.vosSwtShowUnansweredInvites)!;
                showUnansweredInvitesSwitch.Checked = ViewModel.ShowUnansweredInvites;
                showUnansweredInvitesSwitch.CheckedChange += ShowUnansweredInvitesSwitch_CheckedChange;

                Switch showMonthDayPopupSwitch = layout.FindViewById<Switch>(Resource.Id.vosSwtShowMonthDayPopup)!;
                showMonthDayPopupSwitch.Checked = ViewModel.ShowMonthDayPopup;
                showMonthDayPopupSwitch.CheckedChange += ShowMonthDayPopupSwitch_CheckedChange;

                defaultWeekViewTypeControl = layout.FindViewById<WeekViewTypeControl>(Resource.Id.vosWvtcDefaultWeekViewType)!;
                defaultWeekViewTypeControl.SetWeekViewType(ViewModel.DefaultWeekViewType);

                Button btnDefaultWeekViewType = layout.FindViewById<Button>(Resource.Id.vosBtnDefaultWeekViewType)!;
                btnDefaultWeekViewType.Click += BtnDefaultWeekViewType_Click;

                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// The week view type picker reports its choice through the view model; the preview
        /// follows it.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(ViewOptionsSettingsDialogVM.DefaultWeekViewType))
                {
                    defaultWeekViewTypeControl!.SetWeekViewType(ViewModel.DefaultWeekViewType);
                }
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void WeekStartDaySpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedWeekStartDay = (ViewOptionsSettingsDialogVM.WeekStartDayVM)obj;
        }

        private void TimeFormatSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedTimeDisplayFormat = (ViewOptionsSettingsDialogVM.TimeFormatVM)obj;
        }

        private void DayStartHourSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedDayStartHour = (ViewOptionsSettingsDialogVM.DayStartHourVM)obj;
        }

        private void HourSizeSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedHourSize = (ViewOptionsSettingsDialogVM.HourSizeVM)obj;
        }

        private void StartupViewSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedStartupView = (ViewOptionsSettingsDialogVM.StartupViewVM)obj;
        }

        private void ShowWeekNumbersSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.ShowWeekNumbers = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ShowUnansweredInvitesSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.ShowUnansweredInvites = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ShowMonthDayPopupSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.ShowMonthDayPopup = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnDefaultWeekViewType_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSelectDefaultWeekViewCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
