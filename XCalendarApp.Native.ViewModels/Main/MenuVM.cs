/*
 * Menu view model for the main screen. It keeps one checked flag per content view type, badge
 * texts for unanswered invites and application messages, and the persisted filter toggle.
 * Navigation commands ask MainVM to build and show a view, and MainVM then calls
 * SetSelectedViewType back here. Other commands open settings, info, account and message dialogs
 * or start a user sync. Badges refresh on model updates and message count changes, and Reset lets
 * the owner refresh the filter and notify Resetted subscribers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Messages;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model;
using BraneLin.Licenses;
using XCalendarApp.Native.ViewModels.AppMessages;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.SearchView;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Main
{
    public class MenuVM : VMBase
    {
        /// <summary>
        /// Owner used by the view commands to build and show content views.
        /// </summary>
        MainVM mainVM;
        /// <summary>
        /// Model whose updates trigger the invites badge refresh.
        /// </summary>
        IModel mModel;

        private bool navMonthChecked;
        private bool navWeekChecked;
        private bool navDayChecked;
        private bool navYearChecked;
        private bool navListChecked;
        private bool navSearchChecked;
        private bool navInvitesChecked;
        private string navInvitesBadgeCount;
        private string navMessagesBadgeCount;

        /// <summary>
        /// The selected flags come from the persisted last view type before any view is shown. The
        /// invites count is first computed in the background, while the messages count is read at
        /// once. The filter toggle is loaded into the field directly, so its setter does not write
        /// it back.
        /// </summary>
        public MenuVM(MainVM mainVM, ContentViewType lastContentViewType) : base()
        {
            this.mainVM = mainVM;
            SetSelectedViewType(lastContentViewType);
            mModel = CalendarApplication.Instance.GetModel();
            mModel.ModelUpdated += mModel_ModelUpdated;

            ApplicationMessages.Instance.PropertyChanged += ApplicationMessages_PropertyChanged;
            UpdateMessagesBadgeCount();
            ApplicationResponsiveness.RunInBackgroundNoWait(() => { UpdateInvitesBadgeCount(); });

            filterChecked = ApplicationSettings.Instance.GetSetting<bool>("FilterChecked", false);
        }

        /// <summary>
        /// Only MessagesCount changes update the badge; errors go to HandleUnexpectedError rather
        /// than the fatal variant used by the commands.
        /// </summary>
        private void ApplicationMessages_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(ApplicationMessages.MessagesCount))
                {
                    UpdateMessagesBadgeCount();
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        /// <summary>
        /// Zero gives an empty badge text; e.g. 0 gives "" and 3 gives "3".
        /// </summary>
        private void UpdateMessagesBadgeCount()
        {
            int messagesCount = ApplicationMessages.Instance.MessagesCount;
            NavMessagesBadgeCount = messagesCount == 0 ? "" : messagesCount.ToString();
        }

        /// <summary>
        /// Recounts unanswered invites on every model update, on the thread that raised the event.
        /// </summary>
        private void mModel_ModelUpdated(object sender, Model.Updates.ModelUpdateEventArgs e)
        {
            UpdateInvitesBadgeCount();
        }

        /// <summary>
        /// Same empty-for-zero rule as the messages badge.
        /// </summary>
        private void UpdateInvitesBadgeCount()
        {
            int count = mModel.GetInvitesUnansweredCount();
            NavInvitesBadgeCount = count == 0 ? "" : count.ToString();
        }

        /// <summary>
        /// Raised by Reset after the filter items are refreshed.
        /// </summary>
        public event System.EventHandler Resetted;
        public bool NavMonthChecked
        {
            get
            {
                return navMonthChecked;
            }
            set
            {
                SetProperty(ref navMonthChecked, value);
            }
        }

        public bool NavWeekChecked
        {
            get
            {
                return navWeekChecked;
            }
            set
            {
                SetProperty(ref navWeekChecked, value);
            }
        }

        public bool NavDayChecked
        {
            get
            {
                return navDayChecked;
            }
            set
            {
                SetProperty(ref navDayChecked, value);
            }
        }

        public bool NavYearChecked
        {
            get
            {
                return navYearChecked;
            }
            set
            {
                SetProperty(ref navYearChecked, value);
            }
        }

        public bool NavListChecked
        {
            get
            {
                return navListChecked;
            }
            set
            {
                SetProperty(ref navListChecked, value);
            }
        }

        public bool NavSearchChecked
        {
            get
            {
                return navSearchChecked;
            }
            set
            {
                SetProperty(ref navSearchChecked, value);
            }
        }

        public bool NavInvitesChecked
        {
            get
            {
                return navInvitesChecked;
            }
            set
            {
                SetProperty(ref navInvitesChecked, value);
            }
        }

        public string NavInvitesBadgeCount
        {
            get
            {
                return navInvitesBadgeCount;
            }
            set
            {
                SetProperty(ref navInvitesBadgeCount, value);
            }
        }

        public string NavMessagesBadgeCount
        {
            get
            {
                return navMessagesBadgeCount;
            }
            set
            {
                SetProperty(ref navMessagesBadgeCount, value);
            }
        }

        /// <summary>
        /// At most one flag becomes true; a type with no matching flag leaves all seven false.
        /// </summary>
        public void SetSelectedViewType(ContentViewType contentViewType)
        {
            NavMonthChecked = contentViewType == ContentViewType.Month;
            NavWeekChecked = contentViewType == ContentViewType.Week;
            NavDayChecked = contentViewType == ContentViewType.Day;
            NavYearChecked = contentViewType == ContentViewType.Year;
            NavListChecked = contentViewType == ContentViewType.List;
            NavInvitesChecked = contentViewType == ContentViewType.Invites;
            NavSearchChecked = contentViewType == ContentViewType.Search;
        }

        /// <summary>
        /// Each view command builds a new view model through MainVM, which also updates these flags
        /// and the stored last view type.
        /// </summary>
        public void OnShowMonthViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.Month);
            mainVM.ShowContentView(newVM);
        }

        public void OnShowWeekViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.Week);
            mainVM.ShowContentView(newVM);
        }

        public void OnShowDayViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.Day);
            mainVM.ShowContentView(newVM);
        }

        public void OnShowYearViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.Year);
            mainVM.ShowContentView(newVM);
        }

        public void OnShowListViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.List);
            mainVM.ShowContentView(newVM);
        }

        /// <summary>
        /// Search needs the premium license; without it the purchase dialog opens and the current
        /// view stays.
        /// </summary>
        public void OnShowSearchViewCommand()
        {
            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
            {
                Show(new PurchasePremiumDialogVM());
            }
            else
            {
                IMainContentView newVM = mainVM.BuildView(ContentViewType.Search);
                mainVM.ShowContentView(newVM);
            }
        }

        public void OnShowInvitesViewCommand()
        {
            IMainContentView newVM = mainVM.BuildView(ContentViewType.Invites);
            mainVM.ShowContentView(newVM);
        }

        /// <summary>
        /// As async void, failures can't reach a caller, so they are caught here and sent to the
        /// fatal handler.
        /// </summary>
        public async void OnShowMessagesCommand()
        {
            try
            {
                await ApplicationMessagesDialogVM.Show();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public void OnSyncCommand()
        {
            // Tagged with SyncReason.UserCommand; the result arrives through MainVM's SyncFinished
            // handler.
            CalendarApplication.Instance.SyncManager.StartSync(new Model.SyncParam(SyncReason.UserCommand));
        }

        public void OnAccountsCommand()
        {
            Show(new AccountSettingsDialogVM());
        }

        public void OnSettingsCommand()
        {
            Show(new OptionsSettingsDialogVM());
        }

        public void OnInfoCommand()
        {
            Show(new InfoDialogVM());
        }

        private FilterVM filter;
        /// <summary>
        /// Created on first read and then kept.
        /// </summary>
        public FilterVM Filter
        {
            get
            {
                if (filter == null)
                {
                    filter = new FilterVM();
                }
                return filter;
            }
        }

        private bool filterChecked;
        public bool FilterChecked
        {
            get
            {
                return filterChecked;
            }
            set
            {
                // Persists on every set, even when the value is unchanged.
                SetProperty(ref filterChecked, value);
                ApplicationSettings.Instance.SetSetting<bool>("FilterChecked", FilterChecked);
            }
        }

        public void OnToggleFilterCommand()
        {
            FilterChecked = !FilterChecked;
        }

        public void Reset()
        {
            // The null check skips the refresh when Filter was never read.
            filter?.UpdateItems();
            Resetted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Static and read from the theme on each access, so it raises no change notification when
        /// the signal colour changes.
        /// </summary>
        public static XColor BadgeColor { get { return ThemeController.Instance.GetSignalColor(); } }
    }
}
