/*
 * Binds the widget settings dialog to its view model and lists the accounts with their calendars.
 * The colour spinners, the opacity seek bar and the birthday switch start at the view model's
 * values and write changes back. The two colours and the opacity also listen for the view model
 * changing them, so choosing a widget theme moves all three controls. AccountListAdapter makes one
 * row per account and gives each row its own CalendarListAdapter, whose check boxes report each
 * calendar's choice to that calendar's view model. The seek bar, switch and check box handlers run
 * through TryCatch, so an exception there goes to the global handler as fatal.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Widget settings: a button to the widget theme picker, text and background colour, the
    /// background opacity, and which birthdays and calendars the widgets show.
    /// </summary>
    public class WidgetSettingsDialogFragment : DialogFragmentBase<WidgetSettingsDialogVM>
    {
        #region constructor

        public WidgetSettingsDialogFragment() : base(Resource.Layout.WidgetSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// A widget theme from the picker sets the colours and the opacity through the view model;
        /// the controls showing them follow.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                // The button only runs the command; the colour and opacity controls pick up the
                // result through the property-changed handlers at the end.
                layout.BindButton(Resource.Id.wsBtnSelectWidgetTheme, ViewModel.OnSelectWidgetThemeCommand);
                // Both colour spinners choose from the same BlackWhiteColors list.
                SettingsStringSpinner textColorSpinner = layout.BindSettingsStringSpinner(Resource.Id.wsStsTextColor, ViewModel.BlackWhiteColors, ViewModel.TextColor, item => ViewModel.TextColor = item);
                SettingsStringSpinner backgroundColorSpinner = layout.BindSettingsStringSpinner(Resource.Id.wsStsBackgroundColor, ViewModel.BlackWhiteColors, ViewModel.BackgroundColor, item => ViewModel.BackgroundColor = item);

                // The opacity is a byte, so the bar runs from 0 (transparent) to 255 (opaque).
                SeekBar backgroundOpacitySeekBar = layout.FindViewById<SeekBar>(Resource.Id.wsSkbBackgroundOpacity)!;
                backgroundOpacitySeekBar.Max = 255;
                // A byte always fits the 0 to 255 range, so it is assigned as it is; for example,
                // 128 puts the thumb about halfway.
                backgroundOpacitySeekBar.Progress = ViewModel.BackgroundOpacity;
                // Progress stays between 0 and Max, so the cast keeps the value, e.g. 200 stays
                // 200. The event also fires when code sets Progress, as the handler at the end
                // does, which sends that same value back.
                backgroundOpacitySeekBar.ProgressChanged += (object? sender, SeekBar.ProgressChangedEventArgs e) => TryCatch.Run(() => ViewModel.BackgroundOpacity = (byte)e.Progress);

                // Unlike the other switches, a change goes to a view-model command rather than a
                // property setter, and the switch's text also comes from the view model.
                Switch showBirthdaysSwitch = layout.BindSwitch(Resource.Id.wsSwtShowBirthdays, ViewModel.ShowBirthdays, isChecked => ViewModel.OnBirthdayShowWidgetSelectedCommand(isChecked));
                showBirthdaysSwitch.Text = ViewModel.BirthdayText;

                ItemsControl accountList = layout.FindViewById<ItemsControl>(Resource.Id.wsIcAccountList)!;
                // Each account row builds its own calendar list in AccountListAdapter.GetView.
                accountList.Adapter = new AccountListAdapter(MainActivity, ViewModel.Accounts);

                // These three handlers keep the controls in step when a chosen widget theme
                // changes the colours or the opacity.
                ViewModel.WhenPropertyChanged(nameof(WidgetSettingsDialogVM.TextColor), () => textColorSpinner.SetSelectedItem(ViewModel.TextColor));
                ViewModel.WhenPropertyChanged(nameof(WidgetSettingsDialogVM.BackgroundColor), () => backgroundColorSpinner.SetSelectedItem(ViewModel.BackgroundColor));
                ViewModel.WhenPropertyChanged(nameof(WidgetSettingsDialogVM.BackgroundOpacity), () => backgroundOpacitySeekBar.Progress = ViewModel.BackgroundOpacity);
            }
            catch (Exception cex)
            {
                // Any failure while binding, such as a control id missing from the layout, goes to
                // the global handler as fatal.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region AccountListAdapter (Account)

        /// <summary>
        /// One row per account, each with its own list of that account's calendars.
        /// </summary>
        public class AccountListAdapter : BaseListAdapter<WidgetSettingsDialogVM.WidgetSettingsAccountVM>
        {
            public AccountListAdapter(Activity context, List<WidgetSettingsDialogVM.WidgetSettingsAccountVM> items) : base(Resource.Layout.WidgetSettingsAccountListItem, context, items)
            {
            }

            protected override void GetView(WidgetSettingsDialogVM.WidgetSettingsAccountVM item, View convertView)
            {
                // Fills the account part of the row from item.AccountInfo; the nested list below
                // shows that account's calendars.
                convertView.SetAccountInfo(item.AccountInfo);

                ItemsControl calendarList = convertView.FindViewById<ItemsControl>(Resource.Id.wsIcCalendarList)!;
                // A new calendar adapter is made each time a row view is filled, using the
                // activity held by the base adapter.
                calendarList.Adapter = new CalendarListAdapter(context, item.Calendars);
            }
        }

        #endregion

        #region CalendarListAdapter (Calendar)

        /// <summary>
        /// One check box per calendar: checked means the widgets show that calendar.
        /// </summary>
        public class CalendarListAdapter : BaseListAdapter<WidgetSettingsDialogVM.WidgetSettingsAccountVM.WidgetSettingsCalendarVM>
        {
            public CalendarListAdapter(Activity context, List<WidgetSettingsDialogVM.WidgetSettingsAccountVM.WidgetSettingsCalendarVM> items) : base(Resource.Layout.WidgetSettingsCalendarListItem, context, items)
            {
            }

            protected override void GetView(WidgetSettingsDialogVM.WidgetSettingsAccountVM.WidgetSettingsCalendarVM item, View convertView)
            {
                CheckBox chkShowOnWidget = convertView.FindViewById<CheckBox>(Resource.Id.wsChkShowOnWidget)!;
                chkShowOnWidget.Text = item.CalendarName;
                // The check state is set before the handler is attached, so filling the row
                // reports nothing to the view model.
                chkShowOnWidget.Checked = item.ShowOnWidget;
                // Each change goes to the calendar's own command with the new checked state.
                chkShowOnWidget.CheckedChange += (object? sender, CompoundButton.CheckedChangeEventArgs e) => TryCatch.Run(() => item.OnCalendarShowWidgetSelectedCommand(e.IsChecked));
            }
        }

        #endregion
    }
}
