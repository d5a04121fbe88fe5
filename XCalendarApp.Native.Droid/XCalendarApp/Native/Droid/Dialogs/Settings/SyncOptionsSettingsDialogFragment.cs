/*
 * Binds five spinners of the sync options dialog to the view model. Each spinner shows its list
 * with the current choice selected and writes a new choice back through a property setter. The
 * iCloud, CalDAV and Webcal spinners share one interval list, which is separate from the list for
 * the general background interval. Only the history spinner also listens for the view model
 * changing its value, and moves to that value when it does.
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
    /// Synchronisation options: the background sync interval, the intervals for iCloud, CalDAV and
    /// Webcal accounts, and how many months of history are kept.
    /// </summary>
    public class SyncOptionsSettingsDialogFragment : DialogFragmentBase<SyncOptionsSettingsDialogVM>
    {
        #region constructor

        public SyncOptionsSettingsDialogFragment() : base(Resource.Layout.SyncOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// When a longer history needs premium, the view model puts the stored choice back and
        /// reports it; the spinner returns to it.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                layout.BindSettingsStringSpinner(Resource.Id.sosStsBackgroundSyncInterval, ViewModel.BackgroundSynchronisationIntervals, ViewModel.SelectedBackgroundSynchronisationInterval, item => ViewModel.SelectedBackgroundSynchronisationInterval = item);
                layout.BindSettingsStringSpinner(Resource.Id.sosStsICloudSyncInterval, ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedICloudBackgroundSynchronisationInterval, item => ViewModel.SelectedICloudBackgroundSynchronisationInterval = item);
                layout.BindSettingsStringSpinner(Resource.Id.sosStsCaldavSyncInterval, ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedCaldavBackgroundSynchronisationInterval, item => ViewModel.SelectedCaldavBackgroundSynchronisationInterval = item);
                layout.BindSettingsStringSpinner(Resource.Id.sosStsWebcalSyncInterval, ViewModel.OtherBackgroundSynchronisationIntervals, ViewModel.SelectedWebcalBackgroundSynchronisationInterval, item => ViewModel.SelectedWebcalBackgroundSynchronisationInterval = item);
                // Kept in a local so the property-changed handler below can move this spinner.
                SettingsStringSpinner historyIntervalSpinner = layout.BindSettingsStringSpinner(Resource.Id.sosStsHistoryInterval, ViewModel.HistoryIntervals, ViewModel.SelectedHistoryInterval, item => ViewModel.SelectedHistoryInterval = item);

                // Without this the spinner would keep showing a history choice that the view model
                // has put back.
                ViewModel.WhenPropertyChanged(nameof(SyncOptionsSettingsDialogVM.SelectedHistoryInterval), () => historyIntervalSpinner.SetSelectedItem(ViewModel.SelectedHistoryInterval));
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
