/*
 * Backs a settings dialog for how often calendars sync in the background and how many months of
 * history are kept. The constructor reads ApplicationSettings.Instance and selects, from lazily
 * built option lists, the entries whose values match the stored settings. Those assignments go
 * through the setters with values equal to the stored ones, so nothing is written back during
 * construction. Later selections write straight to the settings when the value changes, and
 * choosing the zero-minute general interval also starts a sync at once. Changing the history
 * length is gated by the premium license: when a purchase is needed, the purchase dialog opens and
 * the selection reverts; otherwise the change is sent as a mediator command.
 */
using XCalendarApp.ApplicationControl.Commands.Settings;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model;
using XCalendarApp.ViewModels.Common;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.License;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Licenses;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl.ApplicationServices;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class SyncOptionsSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// Resolved once when the dialog is built and used only when the history length changes.
        /// </summary>
        private readonly IPremiumLicenseService _premiumLicenseService;

        public SyncOptionsSettingsDialogVM()
        {
            _premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();

            Title = Localizer.GetString("SyncOptions");

            var settings = ApplicationSettings.Instance;

            // If the stored value matches no entry, FirstOrDefault yields null, which the interval
            // setters ignore, leaving that selection empty.
            SelectedBackgroundSynchronisationInterval = BackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.BackgroundSyncIntervalInMinutes);
            // iCloud, CalDAV and Webcal all pick from the one shared list, so the same option
            // objects may be selected in several properties at once.
            SelectedICloudBackgroundSynchronisationInterval = OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.ICloudBackgroundSyncIntervalInMinutes);
            SelectedCaldavBackgroundSynchronisationInterval = OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.CaldavBackgroundSyncIntervalInMinutes);
            SelectedWebcalBackgroundSynchronisationInterval = OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.WebcalBackgroundSyncIntervalInMinutes);
            SelectedHistoryInterval = HistoryIntervals.FirstOrDefault(h => h.Months == settings.MaxHistoryDataInMonths);
        }

        /// <summary>
        /// Each selection is persisted as it is made, so going back only closes the dialog with
        /// nothing left to save.
        /// </summary>
        public override void OnBackCommand()
        {
            CloseDialog();
        }
        #region Background Synchronisation
        private List<TimeSettingVM> backgroundSynchronisationIntervals;
        public List<TimeSettingVM> BackgroundSynchronisationIntervals
        {
            get
            {
                // Built once on first read, so every later read returns the same option objects
                // that the selected property refers to.
                if (backgroundSynchronisationIntervals is null)
                {
                    backgroundSynchronisationIntervals = new List<TimeSettingVM>();
                    // The general list offers 0, labelled DirectSync, then 480, 720 and 1440
                    // minutes (8, 12 and 24 hours), plus an entry built from null.
                    backgroundSynchronisationIntervals.Add(new TimeSettingVM(0, Localizer.GetString("DirectSync")));
                    backgroundSynchronisationIntervals.Add(new TimeSettingVM(480));
                    backgroundSynchronisationIntervals.Add(new TimeSettingVM(720));
                    backgroundSynchronisationIntervals.Add(new TimeSettingVM(1440));
                    backgroundSynchronisationIntervals.Add(new TimeSettingVM(null));
                }
                return backgroundSynchronisationIntervals;
            }
        }

        private List<TimeSettingVM> otherBackgroundSynchronisationIntervals;
        public List<TimeSettingVM> OtherBackgroundSynchronisationIntervals
        {
            get
            {
                if (otherBackgroundSynchronisationIntervals is null)
                {
                    otherBackgroundSynchronisationIntervals = new List<TimeSettingVM>();
                    // Unlike the general list, this one starts at 60 minutes and has no zero
                    // entry, so per-source intervals cannot be set to direct sync.
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(60));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(120));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(240));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(480));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(720));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(1440));
                    otherBackgroundSynchronisationIntervals.Add(new TimeSettingVM(null));
                }
                return otherBackgroundSynchronisationIntervals;
            }
        }
        
        private TimeSettingVM selectedBackgroundSynchronisationInterval;
        public TimeSettingVM SelectedBackgroundSynchronisationInterval
        {
            get => selectedBackgroundSynchronisationInterval;
            set
            {
                // The field is updated even for null; only the settings write below is guarded.
                selectedBackgroundSynchronisationInterval = value;
                var settings = ApplicationSettings.Instance;
                // A null selection writes nothing. Writing only on
                // change keeps re-selecting the current entry from starting another sync.
                if (value != null && settings.BackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.BackgroundSyncIntervalInMinutes = value.Minutes;
                    // Only the zero-minute choice triggers an immediate sync, tagged as a user
                    // refresh; any other interval is just stored.
                    if (settings.BackgroundSyncIntervalInMinutes == 0)
                        XDependencyService.Get<SyncManager>().StartSync(new SyncParam(SyncReason.UserRefresh));
                }
            }
        }

        private TimeSettingVM selectedICloudBackgroundSynchronisationInterval;
        public TimeSettingVM SelectedICloudBackgroundSynchronisationInterval
        {
            get => selectedICloudBackgroundSynchronisationInterval;
            set
            {
                selectedICloudBackgroundSynchronisationInterval = value;
                var settings = ApplicationSettings.Instance;
                // Same guard as the general interval, but a change here is only stored and starts
                // no sync.
                if (value != null && settings.ICloudBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.ICloudBackgroundSyncIntervalInMinutes = value.Minutes;
                }
            }
        }

        private TimeSettingVM selectedCaldavBackgroundSynchronisationInterval;
        public TimeSettingVM SelectedCaldavBackgroundSynchronisationInterval
        {
            get => selectedCaldavBackgroundSynchronisationInterval;
            set
            {
                selectedCaldavBackgroundSynchronisationInterval = value;
                var settings = ApplicationSettings.Instance;
                if (value != null && settings.CaldavBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.CaldavBackgroundSyncIntervalInMinutes = value.Minutes;
                }
            }
        }

        private TimeSettingVM selectedWebcalBackgroundSynchronisationInterval;
        public TimeSettingVM SelectedWebcalBackgroundSynchronisationInterval
        {
            get => selectedWebcalBackgroundSynchronisationInterval;
            set
            {
                selectedWebcalBackgroundSynchronisationInterval = value;
                var settings = ApplicationSettings.Instance;
                if (value != null && settings.WebcalBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.WebcalBackgroundSyncIntervalInMinutes = value.Minutes;
                }
            }
        }
        #endregion

        #region History Data Setup
        private List<HistoryIntervalVM> historyIntervals;
        public List<HistoryIntervalVM> HistoryIntervals
        {
            get
            {
                if (historyIntervals == null)
                {
                    // History lengths offered: 3 and 6 months, then 1, 2 and 3 years.
                    historyIntervals = new List<HistoryIntervalVM>();
                    historyIntervals.Add(new HistoryIntervalVM(3));
                    historyIntervals.Add(new HistoryIntervalVM(6));
                    historyIntervals.Add(new HistoryIntervalVM(12));
                    historyIntervals.Add(new HistoryIntervalVM(24));
                    historyIntervals.Add(new HistoryIntervalVM(36));
                }
                return historyIntervals;
            }
        }

        private HistoryIntervalVM selectedHistoryInterval;
        public HistoryIntervalVM SelectedHistoryInterval
        {
            get => selectedHistoryInterval;
            set
            {
                selectedHistoryInterval = value;
                var settings = ApplicationSettings.Instance;
                // Unlike the interval setters, this check reads value.Months without a null test,
                // so a non-null entry is expected here.
                if (settings.MaxHistoryDataInMonths != value.Months)
                {
                    // When a license purchase is needed, the purchase dialog is shown and the
                    // field is reset to the entry matching the stored setting. The field is set
                    // directly rather than through this setter, so the license check is not
                    // entered again.
                    if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
                    {
                        VMBase.Show(new PurchasePremiumDialogVM());
                        selectedHistoryInterval = HistoryIntervals.FirstOrDefault(h => h.Months == settings.MaxHistoryDataInMonths);

                        OnPropertyChanged(nameof(SelectedHistoryInterval)); // Force an update
                        return; // We have to purchase a new license
                    }

                    // The setting is not written here; the new month count is handed to
                    // SetAppointmentHistoryCommand through the mediator.
                    VMBase.Mediator.Send(new SetAppointmentHistoryCommand()
                    {
                        MaxMonths = value.Months
                    });
                }
            }
        }

        public class HistoryIntervalVM
        {
            public HistoryIntervalVM(int months)
            {
                Months = months;
            }

            /// <summary>
            /// Settable only from the constructor or a derived class.
            /// </summary>
            public int Months { get; protected set; }
            public string FormattedValue
            {
                get
                {
                    // Whole years are shown as years: 12 gives OneYear and 24 gives Xyears with 2,
                    // while 3 and 6 fall through to Xmonths with the month count.
                    if (Months % 12 == 0)
                    {
                        var years = Months / 12;

                        if (years == 1)
                            return Localizer.GetString("OneYear");

                        return Localizer.GetString("Xyears", years);
                    }

                    return Localizer.GetString("Xmonths", Months);
                }
            }

            /// <summary>
            /// Returns the localized text, so any control that displays items through ToString
            /// shows the readable length.
            /// </summary>
            public override string ToString()
            {
                return FormattedValue;
            }
        }
        #endregion
    }
}
