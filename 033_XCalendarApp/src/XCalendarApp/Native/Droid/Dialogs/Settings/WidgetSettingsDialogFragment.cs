using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Widget settings: a button to the widget theme picker, text and background colour, the
    /// background opacity, and which birthdays and calendars the widgets show.
    /// </summary>
    public class WidgetSettingsDialogFragment : DialogFragmentBase<WidgetSettingsDialogVM>
    {
        #region fields

        private SettingsStringSpinner? textColorSpinner;
        private SettingsStringSpinner? backgroundColorSpinner;
        private SeekBar? backgroundOpacitySeekBar;

        #endregion

        #region constructor

        public WidgetSettingsDialogFragment() : base(Resource.Layout.WidgetSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                Button btnSelectWidgetTheme = layout.FindViewById<Button>(Resource.Id.wsBtnSelectWidgetTheme)!;
                btnSelectWidgetTheme.Click += BtnSelectWidgetTheme_Click;

                textColorSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.wsStsTextColor)!;
                textColorSpinner.SetItems(ViewModel.BlackWhiteColors, ViewModel.TextColor);
                textColorSpinner.SelectedItemChanged += TextColorSpinner_SelectedItemChanged;

                backgroundColorSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.wsStsBackgroundColor)!;
                backgroundColorSpinner.SetItems(ViewModel.BlackWhiteColors, ViewModel.BackgroundColor);
                backgroundColorSpinner.SelectedItemChanged += BackgroundColorSpinner_SelectedItemChanged;

                // The opacity is a byte, so the bar runs from 0 (transparent) to 255 (opaque).
                backgroundOpacitySeekBar = layout.FindViewById<SeekBar>(Resource.Id.wsSkbBackgroundOpacity)!;
                backgroundOpacitySeekBar.Max = 255;
                backgroundOpacitySeekBar.Progress = ViewModel.BackgroundOpacity;
                backgroundOpacitySeekBar.ProgressChanged += BackgroundOpacitySeekBar_ProgressChanged;

                // The current value is set before CheckedChange is subscribed, so the initial
                // state is not written back to the view model.
                Switch showBirthdaysSwitch = layout.FindViewById<Switch>(Resource.Id.wsSwtShowBirthdays)!;
                showBirthdaysSwitch.Text = ViewModel.BirthdayText;
                showBirthdaysSwitch.Checked = ViewModel.ShowBirthdays;
                showBirthdaysSwitch.CheckedChange += ShowBirthdaysSwitch_CheckedChange;

                ItemsControl accountList = layout.FindViewById<ItemsControl>(Resource.Id.wsIcAccountList)!;
                accountList.Adapter = new AccountListAdapter(MainActivity, ViewModel.Accounts);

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
        /// A widget theme from the picker sets the colours and the opacity through the view model;
        /// the controls showing them follow.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(WidgetSettingsDialogVM.TextColor):
                        textColorSpinner!.SetSelectedItem(ViewModel.TextColor);
                        break;
                    case nameof(WidgetSettingsDialogVM.BackgroundColor):
                        backgroundColorSpinner!.SetSelectedItem(ViewModel.BackgroundColor);
                        break;
                    case nameof(WidgetSettingsDialogVM.BackgroundOpacity):
                        backgroundOpacitySeekBar!.Progress = ViewModel.BackgroundOpacity;
                        break;
                }
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnSelectWidgetTheme_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSelectWidgetThemeCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void TextColorSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.TextColor = (WidgetSettingsDialogVM.ColorBlackWhiteVM)obj;
        }

        private void BackgroundColorSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.BackgroundColor = (WidgetSettingsDialogVM.ColorBlackWhiteVM)obj;
        }

        private void BackgroundOpacitySeekBar_ProgressChanged(object? sender, SeekBar.ProgressChangedEventArgs e)
        {
            try
            {
                ViewModel.BackgroundOpacity = (byte)e.Progress;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ShowBirthdaysSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.OnBirthdayShowWidgetSelectedCommand(e.IsChecked);
            }
            catch (Exception cex)
            {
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
                convertView.SetAccountInfo(item.AccountInfo);

                ItemsControl calendarList = convertView.FindViewById<ItemsControl>(Resource.Id.wsIcCalendarList)!;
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
                chkShowOnWidget.Checked = item.ShowOnWidget;
                chkShowOnWidget.CheckedChange += (object? sender, CompoundButton.CheckedChangeEventArgs e) =>
                {
                    try
                    {
                        item.OnCalendarShowWidgetSelectedCommand(e.IsChecked);
                    }
                    catch (Exception cex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
                    }
                };
            }
        }

        #endregion
    }
}
