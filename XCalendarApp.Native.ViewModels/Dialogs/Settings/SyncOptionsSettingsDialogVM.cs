/*
 * Lets the user pick a general background sync interval, separate iCloud, CalDAV and webcal
 * intervals, and how many months of history to keep. Each choice is written straight into the
 * shared ApplicationSettings singleton. The constructor selects the list entries that match the
 * stored values, and the option lists are built lazily on first read and then cached. Each
 * selection setter persists only when the new value differs from the stored one, then records an
 * analytics event. The history setter also checks the premium license and reverts the selection
 * when a purchase is needed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BraneLin.Licenses;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class SyncOptionsSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// Resolved once in the constructor; only the history setter consults it.
        /// </summary>
        private readonly IPremiumLicenseService _premiumLicenseService;

        /// <summary>
        /// Built lazily and cached, so every read returns the same entry instances and a selected
        /// item is always one of this list's own objects.
        /// </summary>
        private List<TimeSettingVM> backgroundSynchronisationIntervals;

        /// <summary>
        /// Choice set shared by the iCloud, CalDAV and webcal pickers: 60 to 1440 minutes plus a
        /// null entry, with no zero "direct" option.
        /// </summary>
        private List<TimeSettingVM> otherBackgroundSynchronisationIntervals;

        /// <summary>
        /// Backing fields for the picked items only; the persisted minutes live in
        /// ApplicationSettings, and none of these setters raises a change notification.
        /// </summary>
        private TimeSettingVM selectedBackgroundSynchronisationInterval;
        private TimeSettingVM selectedICloudBackgroundSynchronisationInterval;
        private TimeSettingVM selectedCaldavBackgroundSynchronisationInterval;
        private TimeSettingVM selectedWebcalBackgroundSynchronisationInterval;

        public SyncOptionsSettingsDialogVM()
            : base()
        {
            // Assigned before the selections below, because the history setter can consult it.
            _premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();

            this.Title = Localizer.GetString("SyncOptions");

            ApplicationSettings settings = ApplicationSettings.Instance;
            // Each entry is found by comparing against the stored minutes, so the setter sees an
            // equal value and skips persisting, syncing and analytics during construction.
            this.SelectedBackgroundSynchronisationInterval = this.BackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.BackgroundSyncIntervalInMinutes);
            this.SelectedICloudBackgroundSynchronisationInterval = this.OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.ICloudBackgroundSyncIntervalInMinutes);
            this.SelectedCaldavBackgroundSynchronisationInterval = this.OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.CaldavBackgroundSyncIntervalInMinutes);
            this.SelectedWebcalBackgroundSynchronisationInterval = this.OtherBackgroundSynchronisationIntervals.FirstOrDefault(i => i.Minutes == settings.WebcalBackgroundSyncIntervalInMinutes);

            // Matching the stored months means the premium check and SetHistory are not reached
            // while the dialog is being built.
            this.SelectedHistoryInterval = this.HistoryIntervals.FirstOrDefault(h => h.Months == settings.MaxHistoryDataInMonths);
        }

        /// <summary>
        /// Back just closes the dialog; there is nothing to save, since each setter has already
        /// written its value.
        /// </summary>
        public override void OnBackCommand()
        {
            this.CloseDialog();
        }

        public List<TimeSettingVM> BackgroundSynchronisationIntervals
        {
            get
            {
                if (this.backgroundSynchronisationIntervals == null)
                {
                    // Values are in minutes: 0 is the labelled direct-sync entry, then 480, 720
                    // and 1440 (8, 12 and 24 hours), and a null entry whose label comes from
                    // TimeSettingVM.
                    this.backgroundSynchronisationIntervals = new List<TimeSettingVM>()
                        {
                            new TimeSettingVM(0, Localizer.GetString("DirectSync")),
                            new TimeSettingVM(8 * 60),
                            new TimeSettingVM(12 * 60),
                            new TimeSettingVM(24 * 60),
                            new TimeSettingVM(null)
                        };
                }
                return this.backgroundSynchronisationIntervals;
            }
        }

        public List<TimeSettingVM> OtherBackgroundSynchronisationIntervals
        {
            get
            {
                if (this.otherBackgroundSynchronisationIntervals == null)
                {
                    this.otherBackgroundSynchronisationIntervals = new List<TimeSettingVM>()
                        {
                            new TimeSettingVM(1 * 60),
                            new TimeSettingVM(2 * 60),
                            new TimeSettingVM(4 * 60),
                            new TimeSettingVM(8 * 60),
                            new TimeSettingVM(12 * 60),
                            new TimeSettingVM(24 * 60),
                            new TimeSettingVM(null)
                        };
                }
                return this.otherBackgroundSynchronisationIntervals;
            }
        }

        public TimeSettingVM SelectedBackgroundSynchronisationInterval
        {
            get
            {
                return this.selectedBackgroundSynchronisationInterval;
            }
            set
            {
                // The field is stored before the comparison, so the picked item is kept even when
                // the setting is unchanged.
                this.selectedBackgroundSynchronisationInterval = value;

                ApplicationSettings settings = ApplicationSettings.Instance;
                // Comparing by Minutes means re-picking the current entry writes nothing and fires
                // no sync or event. The setter reads value.Minutes, so it needs a non-null value.
                if (settings.BackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.BackgroundSyncIntervalInMinutes = value.Minutes;

                    // Picking the 0-minute entry starts a sync right away with reason Manual. For
                    // example, going from 480 to 0 triggers one, while going from 480 to 720 only
                    // persists and tracks.
                    if (settings.BackgroundSyncIntervalInMinutes == 0)
                    {
                        CalendarApplication.Instance.SyncManager.StartSync(new SyncParam(reason: SyncReason.Manual));
                    }

                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SettingsChange, AnalyticsEventAction.BackgroundSync, $"{value.Minutes}");
                }
            }
        }

        /// <summary>
        /// iCloud
        /// </summary>
        public TimeSettingVM SelectedICloudBackgroundSynchronisationInterval
        {
            get
            {
                return this.selectedICloudBackgroundSynchronisationInterval;
            }
            set
            {
                this.selectedICloudBackgroundSynchronisationInterval = value;

                ApplicationSettings settings = ApplicationSettings.Instance;
                // Same steps as the general interval, but no immediate sync is started for iCloud;
                // the setter only persists and tracks.
                if (settings.ICloudBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.ICloudBackgroundSyncIntervalInMinutes = value.Minutes;

                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SettingsChange, AnalyticsEventAction.ICloudBackgroundSync, $"{value.Minutes}");
                }
            }
        }

        /// <summary>
        /// CalDav
        /// </summary>
        public TimeSettingVM SelectedCaldavBackgroundSynchronisationInterval
        {
            get
            {
                return this.selectedCaldavBackgroundSynchronisationInterval;
            }
            set
            {
                this.selectedCaldavBackgroundSynchronisationInterval = value;

                ApplicationSettings settings = ApplicationSettings.Instance;
                // Persists and tracks the CalDAV interval only when it differs from the stored
                // one.
                if (settings.CaldavBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.CaldavBackgroundSyncIntervalInMinutes = value.Minutes;

                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SettingsChange, AnalyticsEventAction.CaldavBackgroundSync, $"{value.Minutes}");
                }
            }
        }

        public TimeSettingVM SelectedWebcalBackgroundSynchronisationInterval
        {
            get
            {
                return this.selectedWebcalBackgroundSynchronisationInterval;
            }
            set
            {
                this.selectedWebcalBackgroundSynchronisationInterval = value;

                ApplicationSettings settings = ApplicationSettings.Instance;
                // Persists and tracks the webcal interval only when it differs from the stored
                // one.
                if (settings.WebcalBackgroundSyncIntervalInMinutes != value.Minutes)
                {
                    settings.WebcalBackgroundSyncIntervalInMinutes = value.Minutes;

                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SettingsChange, AnalyticsEventAction.WebcalBackgroundSync, $"{value.Minutes}");
                }
            }
        }

        private List<HistoryIntervalVM> historyIntervals;

        public List<HistoryIntervalVM> HistoryIntervals
        {
            get
            {
                if (this.historyIntervals == null)
                {
                    // Months offered: 3, 6, 12, 24 and 36. Built once and cached like the sync
                    // lists.
                    this.historyIntervals = new List<HistoryIntervalVM>()
                    {
                        new HistoryIntervalVM(3),
                        new HistoryIntervalVM(6),
                        new HistoryIntervalVM(12),
                        new HistoryIntervalVM(24),
                        new HistoryIntervalVM(36),
                    };
                }
                return this.historyIntervals;
            }
        }

        public class HistoryIntervalVM
        {
            public HistoryIntervalVM(int months)
            {
                this.Months = months;
            }
            public int Months { get; protected set; }

            public string FormattedValue
            {
                get
                {
                    // Whole years use year wording: 12 gives OneYear, 24 gives Xyears with 2, and
                    // 36 gives Xyears with 3. Non-multiples such as 3 and 6 fall through to
                    // Xmonths.
                    if (this.Months % 12 == 0)
                    {
                        int years = this.Months / 12;
                        if (years == 1)
                        {
                            return Localizer.GetString("OneYear");
                        }
                        return Localizer.GetString("Xyears", years);
                    }

                    return Localizer.GetString("Xmonths", this.Months);
                }
            }

            /// <summary>
            /// Returns the localized label, so a control that shows items through ToString displays
            /// it.
            /// </summary>
            public override string ToString()
            {
                return FormattedValue;
            }
        }

        private HistoryIntervalVM selectedHistoryInterval;

        public HistoryIntervalVM SelectedHistoryInterval
        {
            get
            {
                return this.selectedHistoryInterval;
            }
            set
            {
                // Stored first; it may be overwritten below if the change is refused.
                this.selectedHistoryInterval = value;

                ApplicationSettings settings = ApplicationSettings.Instance;
                if (settings.MaxHistoryDataInMonths != value.Months)
                {
                    // When a purchase is needed, the purchase dialog is shown and the field goes
                    // back to the entry matching the stored months. PropertyChanged is raised so
                    // the bound picker snaps back, and nothing is persisted or tracked. For
                    // example, with 12 stored, picking 36 opens the dialog and the selection
                    // returns to the 12 entry.
                    if (this._premiumLicenseService.IsPremiumLicensePurchaseNeeded())
                    {
                        VMBase.Show(new PurchasePremiumDialogVM());
                        this.selectedHistoryInterval = this.HistoryIntervals.FirstOrDefault(h => h.Months == settings.MaxHistoryDataInMonths);
                        this.OnPropertyChanged(nameof(this.SelectedHistoryInterval));

                        return;
                    }

                    // The new months go through CalendarApplication.SetHistory; this setter does
                    // not write MaxHistoryDataInMonths itself.
                    CalendarApplication.Instance.SetHistory(value.Months);

                    // The event value is read from the stored setting after SetHistory, not from
                    // value.Months.
                    DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SettingsChange, AnalyticsEventAction.MaxHistoryData, $"{settings.MaxHistoryDataInMonths}");
                }
            }
        }
    }
}
