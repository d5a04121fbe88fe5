/*
 * Backs the dialog that shows, creates or edits one appointment. It splits the appointment into a
 * details part and a people part, then sets the toolbar buttons from what the appointment's
 * calendar allows. Its commands are save, share as ICS, delete, copy, open in browser, debug and
 * back, and each one ends by closing the dialog through CloseDialog(bool). When that call is asked
 * to check, it counts the close in the persisted settings and, every twelfth time, asks the user
 * for a rating or feedback.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Collections.Specialized;

using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Web;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.XGui;
using System.Text.RegularExpressions;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class AppointmentVM : DialogVMBase
    {
        /// <summary>
        /// The appointment passed to the constructor, kept unchanged. Delete, copy, open in
        /// browser, debug and share-without-save all act on this object, not on the edited Details,
        /// so they never see unsaved edits.
        /// </summary>
        private IAppointment originalAppointment;

        private XColor appointmentBackgroundColor;
        /// <summary>
        /// Starts from Details and is kept in step with it by Details_PropertyChanged.
        /// </summary>
        public XColor AppointmentBackgroundColor { get { return appointmentBackgroundColor; } set { SetProperty(ref appointmentBackgroundColor, value); } }

        public string DetailsTabTitle => Common.Localization.Localizer.GetString("btnDetails");

        private string peopleTabTitle;
        /// <summary>
        /// Localized "People" label with the participant count appended when there are any, for
        /// example "People (3)"; SetPeopleTabTitle rebuilds it whenever the participant collection
        /// changes.
        /// </summary>
        public string PeopleTabTitle { get { return peopleTabTitle; } set { SetProperty(ref peopleTabTitle, value); } }

        public AppointmentDetailsVM Details { get; }
        public AppointmentPeopleVM People { get; }

        private bool copyButtonVisible;
        public bool CopyButtonVisible { get { return copyButtonVisible; } set { SetProperty(ref copyButtonVisible, value); } }

        private bool saveButtonVisible;
        public bool SaveButtonVisible { get { return saveButtonVisible; } set { SetProperty(ref saveButtonVisible, value); } }

        private bool deleteButtonVisible;
        public bool DeleteButtonVisible { get { return deleteButtonVisible; } set { SetProperty(ref deleteButtonVisible, value); } }

        private bool openInBrowserButtonVisible;
        public bool OpenInBrowserButtonVisible { get { return openInBrowserButtonVisible; } set { SetProperty(ref openInBrowserButtonVisible, value); } }

        private bool shareButtonVisible;
        public bool ShareButtonVisible { get { return shareButtonVisible; } set { SetProperty(ref shareButtonVisible, value); } }

        private bool debugButtonVisible;
        public bool DebugButtonVisible { get { return debugButtonVisible; } set { SetProperty(ref debugButtonVisible, value); } }

        public bool isCopyEnabled;
        public bool IsCopyEnabled { get { return isCopyEnabled; } set { SetProperty(ref isCopyEnabled, value); } }

        public bool isSaveEnabled;
        public bool IsSaveEnabled { get { return isSaveEnabled; } set { SetProperty(ref isSaveEnabled, value); } }

        public bool isDeleteEnabled;
        public bool IsDeleteEnabled { get { return isDeleteEnabled; } set { SetProperty(ref isDeleteEnabled, value); } }

        public void SetSupportedAndEnabled(SupportedAndEnabled supportedAndEnabled)
        {
            // A copy needs the Update right, and the appointment must already exist and not be a
            // single occurrence of a series. Save needs only Update, while Delete is gated by the
            // Write right instead.
            IsCopyEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Update) && !Details.IsNew && !Details.IsOccurrence;
            IsSaveEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Update);
            IsDeleteEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Write);

            // Each of these buttons is shown exactly when its action is enabled, so a disabled
            // button is hidden rather than greyed out.
            CopyButtonVisible = IsCopyEnabled;
            SaveButtonVisible = IsSaveEnabled;
            DeleteButtonVisible = IsDeleteEnabled;
            // Shown only when the appointment has a non-empty Url, which is what
            // OnOpenInBrowserCommand opens.
            OpenInBrowserButtonVisible = !string.IsNullOrEmpty(Details.Url);
            ShareButtonVisible = true;
            // Needs both the global debug setting and an appointment that is already stored,
            // because the debug dialog looks it up by its saved IDs.
            DebugButtonVisible = ApplicationSettings.Instance.DebugIsOn && !Details.IsNew;
        }

        /// <summary>
        /// Copied once from Details at construction and not refreshed afterwards.
        /// </summary>
        public RsvpType RsvpStatus { get; private set; }

        internal AppointmentVM(IAppointment appointment)
        {
            originalAppointment = appointment;

            // Details must be built before People, since People takes it as an argument, and both
            // must exist before the tab title and button flags below read them.
            Details = new AppointmentDetailsVM(appointment);
            People = new AppointmentPeopleVM(Details, appointment);

            SetPeopleTabTitle();

            SetSupportedAndEnabled(Details.SupportedAndEnabled);

            // Title choice: a new appointment gets the "add" title. An existing one gets the
            // "edit" title if it can be updated, otherwise "event" if a response goes by URL,
            // "meeting" if a direct response is possible, and "view" as the fallback.
            if (!Details.IsNew)
            {
                if (Details.SupportedAndEnabled.IsEnabled(AppointmentSupportedType.Update))
                {
                    Title = Localizer.GetString("titleEditAppointment");
                }
                else if (Details.ResponseByUrlButtonVisible)
                {
                    Title = Localizer.GetString("titleEvent");
                }
                else if (Details.ResponseButtonVisible)
                {
                    Title = Localizer.GetString("titleMeeting");
                }
                else
                {
                    Title = Localizer.GetString("titleViewAppointment");
                }
            }
            else
            {
                Title = Localizer.GetString("titleAddAppointment");
            }

            // The handlers are attached only after the initial title, flags and color are set, so
            // later changes keep those values in step.
            Details.PropertyChanged += Details_PropertyChanged;
            People.Participants.CollectionChanged += Participants_CollectionChanged;

            RsvpStatus = Details.RsvpStatus;

            AppointmentBackgroundColor = Details.AppointmentBackgroundColor;
        }

        private void SetPeopleTabTitle()
        {
            string title = Localizer.GetString("btnPeople");
            if (People.Participants.Count > 0)
            {
                title += String.Format(" ({0})", People.Participants.Count);
            }
            PeopleTabTitle = title;
        }

        /// <summary>
        /// Mirrors the details color whenever Details reports a change to either its color or its
        /// selected calendar; other property names are ignored.
        /// </summary>
        private void Details_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "AppointmentBackgroundColor":
                case "SelectedCalendar":
                    AppointmentBackgroundColor = Details.AppointmentBackgroundColor;
                    break;
            }
        }

        private void Participants_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            SetPeopleTabTitle();
        }

        /// <summary>
        /// This is an async void handler, so any exception has to be caught here; otherwise it
        /// would escape to the synchronization context. Failures go to the fatal error handler.
        /// </summary>
        public async void OnSaveCommand()
        {
            try
            {
                await SaveAndClose();
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        private async Task SaveAndClose()
        {
            // When saving is not allowed this does nothing and the dialog stays open.
            if (IsSaveEnabled)
            {
                var saveAppointmentData = await Save();

                // A null result means validation failed, so the dialog stays open for the user to
                // correct the input.
                if (saveAppointmentData == null) return;
                await CloseDialog(true);
            }
        }

        /// <summary>
        /// Returns null when validation fails. Otherwise it returns the saved data with
        /// UniqueModelID set to the ID returned by SaveAppointment.
        /// </summary>
        private async Task<SaveAppointmentData> Save()
        {
            // Validation must come first: people data and the category filter are applied only to
            // data that passed validation.
            var appointmentData = await Details.CreateAndValidateAppointmentData();

            if (appointmentData == null) return null;

            People.AddAppointmentData(appointmentData);

            // Runs before the save so the appointment's category is visible in the calendar views
            // once the save completes.
            TurnOffCategoryFilter(appointmentData);

            appointmentData.UniqueModelID = CalendarApplication.Instance.SaveAppointment(appointmentData);

            return appointmentData;
        }

        /// <summary>
        /// If the appointment can be saved, the current edits are saved first and the saved data is
        /// shared; a failed validation stops the share. Otherwise the original appointment is
        /// shared unchanged. The dialog closes without the review prompt.
        /// </summary>
        public async void OnShareCommand(int delayMs)
        {
            try
            {
                IAppointmentFields appointmentData;
                string uid;
                if (IsSaveEnabled)
                {
                    var data = await Save();
                    if (data == null) return;
                    uid = data.UniqueModelID.ToString();
                    appointmentData = data;
                }
                else
                {
                    uid = originalAppointment.UniqueModelID.ToString();
                    appointmentData = originalAppointment;
                }

                await CloseDialog(false);

                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Application, Common.Analytics.AnalyticsEventAction.AppointmentShareIcs);

                // An optional pause, in milliseconds, after the dialog closes and before the ICS
                // data is built; 0 skips it.
                if (delayMs != 0)
                {
                    await Task.Delay(delayMs);
                }

                var icsData = CalendarApplication.Instance.GetIcsData(uid, appointmentData);

                // Keeps only ASCII letters, digits, spaces and hyphens, so "Q3: Plan/Review!"
                // becomes "Q3 PlanReview.ics". A subject with no such characters falls back to
                // "appointment.ics".
                Regex rgx = new Regex("[^a-zA-Z0-9 -]");
                string fileName = rgx.Replace(appointmentData.Subject, "");
                if (String.IsNullOrEmpty(fileName)) fileName = "appointment";
                fileName += ".ics";

                await XDependencyService.Get<IXAppLauncher>().ShareIcs(fileName, icsData);
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        /// <summary>
        /// Takes the appointment's own category if one is set, or else its calendar's category, and
        /// switches it on in the view settings if it is off. A category that is already on is left
        /// alone.
        /// </summary>
        private static void TurnOffCategoryFilter(SaveAppointmentData appointmentData)
        {
            var categoryID = appointmentData.AppointmentCategoryID ?? appointmentData.Calendar.CategoryID;
            var viewSettings = CalendarApplication.Instance.GetViewSettings();
            if (!viewSettings.IsChecked(categoryID))
            {
                viewSettings.SetState(categoryID, true);
            }
        }

        /// <summary>
        /// Asks the user to confirm first; answering no leaves the dialog open and changes nothing.
        /// </summary>
        public async void OnDeleteCommand()
        {
            try
            {
                var doDelete = await Alert.ShowQuestionYesNo(Localizer.GetString("DeleteAppointmentMessage"), Localizer.GetString("DeleteAppointmentTitle"));
                if (doDelete)
                {
                    try
                    {
                        // The finally block clears IsBusy even if Delete throws; in that case
                        // CloseDialog is skipped and the exception reaches the outer catch.
                        IsBusy = true;
                        Delete();
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                    await CloseDialog(true);
                }
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        /// <summary>
        /// Deletes the original appointment and records an analytics event for the single delete.
        /// </summary>
        private void Delete()
        {
            CalendarApplication.Instance.DeleteAppointment(originalAppointment);
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Application, AnalyticsEventAction.AppointmentDeleteSingle);
        }

        public void OnOpenInBrowserCommand()
        {
            WebBrowser.OpenUrl(originalAppointment.Url);
        }

        public async void OnCopyCommand()
        {
            try
            {
                // Unsaved edits matter only when saving is possible. The copy is made from the
                // original appointment, so those edits would be lost, and the user may cancel
                // here.
                if (IsSaveEnabled && HasChanges())
                {
                    if (!await Alert.ShowQuestionYesNo(Localizer.GetString("msgCopyAppointmentLoseChanges"), Localizer.GetString("titleCopyAppointment")))
                    {
                        return;
                    }
                }

                // The dialog closes without the review prompt, and then a new dialog opens on the
                // copy. Unlike the other commands, errors here go to the non-fatal handler.
                var copy = CalendarApplication.Instance.CopyAppointment(originalAppointment);

                await CloseDialog(false);

                Show(new AppointmentVM(copy));
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedError(e);
            }
        }

        /// <summary>
        /// Does nothing when there is no original appointment. Otherwise it opens the debug dialog
        /// with the account, calendar and model IDs of that appointment.
        /// </summary>
        public void OnDebugAppointmentCommand()
        {
            if (originalAppointment != null)
            {
                Show(new Dialogs.Debug.DebugAppointmentDialogVM(originalAppointment.AccountID, originalAppointment.Calendar.CalendarID, originalAppointment.UniqueModelID));
            }
        }

        private bool HasChanges()
        {
            return Details.HasChanges() || People.HasChanges();
        }

        public override async void OnBackCommand()
        {
            if (IsSaveEnabled && HasChanges())
            {
                // The three answers: null means cancel, so the dialog stays open; true means save
                // and close, where a failed validation keeps it open; false falls through to close
                // and discard the edits.
                var answer = await Alert.ShowQuestionYesNoCancel(Localizer.GetString("SaveAppointmentChangesMessage"), Localizer.GetString("SaveAppointmentChangesTitle"));
                if (answer == null) return;
                if (answer.Value)
                {
                    await SaveAndClose(); 
                    return;
                }
            }

            await CloseDialog(true);
        }

        /// <summary>
        /// Closes the dialog first and only then, if asked, runs the review check, so any prompt
        /// appears after the dialog is gone.
        /// </summary>
        public async Task CloseDialog(bool checkReviewDialog)
        {
            CloseDialog();

            if (checkReviewDialog)
            {
                await CheckReviewAppDialog();
            }
        }

        private async Task CheckReviewAppDialog()
        {
            var nativeSettings = ApplicationSettings.Instance;
            // Once a rating has been requested, the counter is no longer increased and no prompt
            // is shown.
            if (!nativeSettings.ApplicationRateAndReviewRequested)
            {
                // The counter is persisted on every checked close and the prompt appears only on
                // multiples of 12, for example on the 12th and 24th closes. A "yes" opens the
                // review dialog; a "no" leads to a second question that can open the contact
                // dialog.
                var openCount = nativeSettings.AppointmentOpenCount + 1;
                nativeSettings.AppointmentOpenCount = openCount;
                if (openCount%12 == 0)
                {
                    if (await Alert.ShowQuestionYesNo(Localizer.GetString("msgLikeApp"), "DallaLin"))
                    {
                        var dialog = new ReviewAppDialogVM();
                        await Navigator.ShowAndWait(dialog);
                    }
                    else if (await Alert.ShowQuestionYesNo(Localizer.GetString("msgFeedback"), "DallaLin"))
                    {
                        var dialog = new ContactUsDialogVM();
                        await Navigator.ShowAndWait(dialog);
                    }
                }
            }
        }
    }
}
