/*
 * Binds the view options dialog's controls to the view model. Five spinners and three switches
 * each start at the current value and write changes back through a property setter. The default
 * week view type has no spinner: a WeekViewTypeControl shows it as a preview, and a button runs
 * the view model's command to choose another. That preview is the only control here that listens
 * for property changes, so it is the one that follows a value changed from outside the dialog.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// View options: week start, time format, day start hour, hour size, startup view, three
    /// switches and the default week view type, shown as a preview with a button to its picker.
    /// </summary>
    public class ViewOptionsSettingsDialogFragment : DialogFragmentBase<ViewOptionsSettingsDialogVM>
    {
        #region constructor

        public ViewOptionsSettingsDialogFragment() : base(Resource.Layout.ViewOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// The week view type picker reports its choice through the view model; the preview
        /// follows it.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                layout.BindSettingsStringSpinner(Resource.Id.vosStsWeekStartDay, ViewModel.WeekStartDays, ViewModel.SelectedWeekStartDay, item => ViewModel.SelectedWeekStartDay = item);
                layout.BindSettingsStringSpinner(Resource.Id.vosStsTimeFormat, ViewModel.TimeFormats, ViewModel.SelectedTimeDisplayFormat, item => ViewModel.SelectedTimeDisplayFormat = item);
                layout.BindSettingsStringSpinner(Resource.Id.vosStsDayStartHour, ViewModel.DayStartHours, ViewModel.SelectedDayStartHour, item => ViewModel.SelectedDayStartHour = item);
                layout.BindSettingsStringSpinner(Resource.Id.vosStsHourSize, ViewModel.HourSizes, ViewModel.SelectedHourSize, item => ViewModel.SelectedHourSize = item);
                layout.BindSettingsStringSpinner(Resource.Id.vosStsStartupView, ViewModel.StartupViews, ViewModel.SelectedStartupView, item => ViewModel.SelectedStartupView = item);
                layout.BindSwitch(Resource.Id.vosSwtShowWeekNumbers, ViewModel.ShowWeekNumbers, isChecked => ViewModel.ShowWeekNumbers = isChecked);
                layout.BindSwitch(Resource.Id.vosSwtShowUnansweredInvites, ViewModel.ShowUnansweredInvites, isChecked => ViewModel.ShowUnansweredInvites = isChecked);
                layout.BindSwitch(Resource.Id.vosSwtShowMonthDayPopup, ViewModel.ShowMonthDayPopup, isChecked => ViewModel.ShowMonthDayPopup = isChecked);

                // Drawn once here from the current value, then redrawn by the handler at the end.
                WeekViewTypeControl defaultWeekViewTypeControl = layout.FindViewById<WeekViewTypeControl>(Resource.Id.vosWvtcDefaultWeekViewType)!;
                defaultWeekViewTypeControl.SetWeekViewType(ViewModel.DefaultWeekViewType);

                // The preview is not updated here; only the property-changed handler below redraws
                // it, so it follows whatever value the command ends up storing.
                layout.BindButton(Resource.Id.vosBtnDefaultWeekViewType, ViewModel.OnSelectDefaultWeekViewCommand);

                ViewModel.WhenPropertyChanged(nameof(ViewOptionsSettingsDialogVM.DefaultWeekViewType), () => defaultWeekViewTypeControl.SetWeekViewType(ViewModel.DefaultWeekViewType));
            }
            catch (Exception cex)
            {
                // Any failure while binding, such as a control id missing from the layout, goes to
                // the global handler as fatal.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
