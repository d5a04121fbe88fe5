/*
 * Lets the user review a connected account: which calendars are displayed and whether contact
 * birthdays are synced. The dialog copies these values into its own properties, compares them with
 * the account to detect changes, and writes back only what differs. New accounts are edited in
 * memory and then added, tracked, synced and followed by a confirmation dialog. Changes to
 * existing accounts go through the application's setters, and a sync starts only if something
 * changed. Back asks for confirmation when there are changes, and removal asks before the account
 * is deleted.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class SetupAccountDialogVM : DialogVMBase
    {
        /// <summary>
        /// The account being set up; the VM's values are compared against it and written back into
        /// it.
        /// </summary>
        ICalendarAccount account;
        /// <summary>
        /// Decides the flow throughout: in-memory edits and adding for new accounts, application
        /// setters and resync for existing ones.
        /// </summary>
        bool isNewAccount;

        /// <summary>
        /// Holds the user's choice for dallalin; it is matched back to the account's calendar
        /// by provider calendar ID.
        /// </summary>
        public class CalendarSetupVM : BindableBase
        {
            public CalendarSetupVM(ICalendar calendar)
            {
                // The provider calendar ID, not the internal CalendarID, is the key used to find
                // the matching account calendar in HasChanges and Persist.
                this.CalendarID = calendar.ProviderCalendarID;
                this.Display = calendar.Display;
                this.Name = calendar.Name;
            }

            public string CalendarID { get; set; }
            /// <summary>
            /// This is a plain auto-property, so toggling it raises no PropertyChanged; the value
            /// is only read back when comparing and saving.
            /// </summary>
            public bool Display { get; set; }
            public string Name { get; private set; }
        }

        public string ButtonDoneText { get; private set; }
        public bool ButtonRemoveVisible { get; private set; }
        public AccountType AccountType { get; private set; }
        public string AccountTitle { get; private set; }
        public string AccountDescription { get; private set; }
        public bool BirthdaysFromContacts { get; private set; }
        /// <summary>
        /// Public setter so the UI can change it; HasChanges and Persist compare it with the
        /// account's current value.
        /// </summary>
        public bool SyncContactsBirthdays { get; set; }
        public bool FacebookBirthdays { get; private set; }
        public bool TimezoneMismatch { get; private set; }
        public List<CalendarSetupVM> Calendars { get; private set; }

        public SetupAccountDialogVM(ICalendarAccount account, bool isNewAccount)
        {
            this.account = account;
            this.isNewAccount = isNewAccount;
            Title = Localizer.GetString("SetupAccountDialogTitle");
            FillVM(account);
            ButtonDoneText = Localizer.GetString("btnDone");
            // Removal is offered only for accounts that already exist.
            if (isNewAccount)
            {
                ButtonRemoveVisible = false;
            }
            else
            {
                ButtonRemoveVisible = true;
            }
        }

        private void FillVM(ICalendarAccount account)
        {
            // With a null account, nothing is filled and Calendars stays null.
            if (account != null)
            {
                AccountType = account.AccountType;
                AccountTitle = account.AccountDescription;
                AccountDescription = account.ProviderAccountEMail;
                BirthdaysFromContacts = account.SupportedFeatures.BirthdaysFromContacts;
                // True only for accounts of type AccountType.Facebook.
                FacebookBirthdays = account.AccountType == AccountType.Facebook;
                SyncContactsBirthdays = account.SyncContactsBirthdays;

                this.Calendars = new List<CalendarSetupVM>();
                foreach (ICalendar c in account.Calendars)
                {
                    this.Calendars.Add(new CalendarSetupVM(c));
                }
            }
        }

        public void OnCancelCommand()
        {
            try
            {

                CloseDialog();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// This is async void, so failures in saving or processing are caught here and treated as
        /// fatal.
        /// </summary>
        public async void OnFinishCommand()
        {
            try
            {
                await FinishAccountEdit();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public async void OnRemoveAccountCommand()
        {
            try
            {
                var confirm = await Alert.ShowQuestionYesNo(Localizer.GetString("AccountSettingsConfirmationText"), Localizer.GetString("btnRemoveAccount"));
                if (confirm)
                {
                    // The busy flag covers the removal call. After removal, every dialog is
                    // closed, since this account's dialogs no longer apply.
                    IsBusy = true;
                    await ApplicationControl.CalendarApplication.Instance.RemoveAccount(account);
                    IsBusy = false;
                    CloseAllDialogs();
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public async override void OnBackCommand()
        {
            // New accounts always count as changed, so backing out of a new setup always asks for
            // confirmation.
            if (HasChanges())
            {
                var confirm = await Alert.ShowQuestionYesNo(Localizer.GetString("CloseSetupAccountDialogMessage"), Localizer.GetString("CloseSetupAccountDialogTitle"));
                if (confirm == false)
                {
                    return;
                }
            }

            // A new account is abandoned by closing the whole dialog stack; an existing one
            // returns only to the previous dialog.
            if (isNewAccount)
            {
                CloseAllDialogs();
            }
            else
            {
                CloseDialog();
            }
        }

        async System.Threading.Tasks.Task FinishAccountEdit()
        {
            // Persist runs first because its result decides whether an existing account is
            // resynced. For a new account, the in-memory edits must be in place before it is
            // added.
            var changed = await Persist();

            if (isNewAccount)
            {
                ProcessNewAccount();
            }
            else
            {
                ProcessExistingAccount(changed);
            }
        }

        bool HasChanges()
        {
            if (isNewAccount)
            {
                return true;
            }

            if (account.SyncContactsBirthdays != SyncContactsBirthdays)
            {
                return true;
            }

            foreach (var vmCalendar in this.Calendars)
            {
                // Each VM calendar is found in the account by provider calendar ID, and any
                // differing Display flag counts as a change.
                var calendar = account.Calendars.Find(cs => cs.ProviderCalendarID == vmCalendar.CalendarID);

                if (calendar.Display != vmCalendar.Display)
                {
                    return true;
                }
            }
            return false;
        }

        async System.Threading.Tasks.Task<bool> Persist()
        {
            var changed = false;
            if (account.SyncContactsBirthdays != SyncContactsBirthdays)
            {
                // A new account is not yet known to the application, so the value is set on the
                // object itself; existing accounts are updated through the application by
                // AccountID.
                if (isNewAccount)
                {
                    account.SyncContactsBirthdays = SyncContactsBirthdays;
                }
                else
                {
                    await ApplicationControl.CalendarApplication.Instance.SetSyncBirthdays(account.AccountID, SyncContactsBirthdays);
                }

                changed = true;
            }


            foreach (var vmCalendar in this.Calendars)
            {
                var calendar = account.Calendars.Find(cs => cs.ProviderCalendarID == vmCalendar.CalendarID);

                if (calendar.Display != vmCalendar.Display)
                {
                    // Uses the same split as birthdays: direct assignment for a new account, the
                    // application's SetCalendarDisplay by internal CalendarID for an existing one.
                    if (isNewAccount)
                    {
                        calendar.Display = vmCalendar.Display;
                    }
                    else
                    {
                        await ApplicationControl.CalendarApplication.Instance.SetCalendarDisplay(calendar.CalendarID, vmCalendar.Display);
                    }
                    changed = true;
                }
            }
            // True if either the birthday flag or any calendar's Display flag differed.
            return changed;
        }

        private void ProcessNewAccount()
        {
            try
            {
                // If adding fails, the error is logged and shown, all dialogs close, and tracking,
                // syncing and the confirmation dialog are skipped.
                ApplicationControl.CalendarApplication.Instance.AddNewAccount(this.account);
            }
            catch (Exception exc)
            {
                XCalendarApp.Common.Logging.Logger.LogError(exc);
                Alert.ShowError(exc.Message);
                CloseAllDialogs();
                return;
            }

            // Builds the analytics label from the account type's title. For ICloud and Google
            // accounts, the text after the last '@' of the e-mail is appended, so "name@host"
            // gives title + "-host". An e-mail without '@' appends the whole string. Any exception
            // here is swallowed so tracking still happens with the plain title.
            string traceAccName = AccountTypeFormatter.AccountTypeTitle(account.AccountType);
            try
            {
                if (account.AccountType == AccountType.ICloud || account.AccountType == AccountType.Google)
                {
                    String domain = account.ProviderAccountEMail;
                    string[] splits = domain.Split('@');
                    domain = splits[splits.Length - 1];
                    traceAccName = traceAccName + "-" + domain;
                }
            }
            catch (Exception)
            {
                //do nothing
            }

            XCalendarApp.Common.Analytics.DallaLinAnalytics.TrackEvent(XCalendarApp.Common.Analytics.AnalyticsEventCategory.Account, XCalendarApp.Common.Analytics.AnalyticsEventAction.Add, traceAccName);
            // Starts a sync limited to the new account, then shows the account-added dialog on top
            // instead of closing.
            ApplicationControl.CalendarApplication.Instance.SyncManager.StartSync(new Model.SyncParam(Model.SyncReason.AccountConnected) { AccountToSync = this.account });
            Show(new AccountAddedDialogVM(account));
        }

        private void ProcessExistingAccount(bool changed)
        {
            // An unchanged existing account is closed without resyncing.
            if (changed)
            {
                ApplicationControl.CalendarApplication.Instance.SyncManager.StartSync(new Model.SyncParam(Model.SyncReason.AccountConnected) { AccountToSync = this.account });
            }
            CloseAllDialogs();
        }

        public void OnHowToAddFacebookBirthdaysCommand()
        {
            try
            {
                // Opens a help page in the browser. A failure is reported as non-fatal, so the
                // dialog stays usable.
                XCalendarApp.Common.Web.WebBrowser.OpenUrl("https://www.planner-help.example/support/faq/facebook_birthdays");
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
