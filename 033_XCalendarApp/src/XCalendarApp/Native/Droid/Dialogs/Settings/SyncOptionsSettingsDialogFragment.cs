using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Synchronisation options: the background sync interval, the intervals for iCloud, CalDAV and
    /// Webcal accounts, and how many months of history are kept.
    /// </summary>
    public class SyncOptionsSettingsDialogFragment : DialogFragmentBase<SyncOptionsSettingsDialogVM>
    {
        #region fields

        private SettingsStringSpinner? historyIntervalSpinner;

        #endregion

        #region constructor

        public SyncOptionsSettingsDialogFragment() : base(Resource.Layout.SyncOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                SettingsStringSpinner backgroundSyncIntervalSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.sosStsBackgroundSyncInterval)!;
                backgroundSyncIntervalSpinner.SetItems(ViewModel.BackgroundSynchronisationIntervals, ViewModel.SelectedBackgroundSynchronisationInterval);
                backgroundSyncIntervalSpinner.SelectedItemChanged += BackgroundSyncIntervalSpinner_SelectedItemChanged;

                SettingsStringSpinner iCloudSyncIntervalSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.sosStsICloudSyncInterval)!;
                iCloudSyncIntervalSpinner.SetItems(ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedICloudBackgroundSynchronisationInterval);
                iCloudSyncIntervalSpinner.SelectedItemChanged += ICloudSyncIntervalSpinner_SelectedItemChanged;

                SettingsStringSpinner caldavSyncIntervalSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.sosStsCaldavSyncInterval)!;
                caldavSyncIntervalSpinner.SetItems(ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedCaldavBackgroundSynchronisationInterval);
                caldavSyncIntervalSpinner.SelectedItemChanged += CaldavSyncIntervalSpinner_SelectedItemChanged;

                SettingsStringSpinner webcalSyncIntervalSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.sosStsWebcalSyncInterval)!;
                webcalSyncIntervalSpinner.SetItems(ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedWebcalBackgroundSynchronisationInterval);
                webcalSyncIntervalSpinner.SelectedItemChanged += WebcalSyncIntervalSpinner_SelectedItemChanged;

                historyIntervalSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.sosStsHistoryInterval)!;
                historyIntervalSpinner.SetItems(ViewModel.HistoryIntervals, ViewModel.SelectedHistoryInterval);
                historyIntervalSpinner.SelectedItemChanged += HistoryIntervalSpinner_SelectedItemChanged;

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
        /// When a longer history needs premium, the view model puts the stored choice back and
        /// reports it; the spinner returns to it.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(SyncOptionsSettingsDialogVM.SelectedHistoryInterval))
                {
                    historyIntervalSpinner!.SetSelectedItem(ViewModel.SelectedHistoryInterval);
                }
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BackgroundSyncIntervalSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedBackgroundSynchronisationInterval = (TimeSettingVM)obj;
        }

        private void ICloudSyncIntervalSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedICloudBackgroundSynchronisationInterval = (TimeSettingVM)obj;
        }

        private void CaldavSyncIntervalSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedCaldavBackgroundSynchronisationInterval = (TimeSettingVM)obj;
        }

        private void WebcalSyncIntervalSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedWebcalBackgroundSynchronisationInterval = (TimeSettingVM)obj;
        }

        private void HistoryIntervalSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.SelectedHistoryInterval = (SyncOptionsSettingsDialogVM.HistoryIntervalVM)obj;
        }

        #endregion
    }
}
