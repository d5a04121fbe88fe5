/*
 * Backs the dialog that shows, adds or edits a single appointment, splitting the form between an
 * AppointmentDetailsVM and an AppointmentPeopleVM that is built on top of it. The constructor
 * derives the title and the button visibility and enabled flags from the appointment's
 * SupportedAndEnabled value. It then subscribes to Details property changes and participant
 * collection changes to keep the background color and the people tab title current. Save, share,
 * delete and copy commands send their work through Mediator commands or AppointmentDataHelper, and
 * most paths end in CloseDialog. After a save, delete or back, CloseDialog may also run a periodic
 * app-review prompt.
 */
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Info;
using PrideTia.Apps.ViewModels.Dialogs.Startup;
using PrideTia.Apps.ViewModels.Settings;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Dialogs.Debug;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class AppointmentVM : PrideTia.Apps.ViewModels.Dialogs.DialogVMBase
    {
        /// <summary>
        /// The appointment passed to the constructor. Edits never replace it: Save builds fresh
        /// data from Details, while delete, browser, copy, debug and the share fallback all read
        /// this instance.
        /// </summary>
        private IAppointment originalAppointment;

        private Color appointmentBackgroundColor;
        public Color AppointmentBackgroundColor
        {
            get => appointmentBackgroundColor;
            set => SetProperty(ref appointmentBackgroundColor, value);
        }

        public string DetailsTabTitle => Localizer.GetString("btnDetails");
        private string peopleTabTitle;
        public string PeopleTabTitle
        {
            get => peopleTabTitle;
            set => SetProperty(ref peopleTabTitle, value);
        }

        public AppointmentDetailsVM Details { get; }
        public AppointmentPeopleVM People { get; }

        private bool copyButtonVisible;
        public bool CopyButtonVisible
        {
            get => copyButtonVisible;
            set => SetProperty(ref copyButtonVisible, value);
        }

        private bool saveButtonVisible;
        public bool SaveButtonVisible
        {
            get => saveButtonVisible;
            set => SetProperty(ref saveButtonVisible, value);
        }

        private bool deleteButtonVisible;
        public bool DeleteButtonVisible
        {
            get => deleteButtonVisible;
            set => SetProperty(ref deleteButtonVisible, value);
        }

        private bool openInBrowserButtonVisible;
        public bool OpenInBrowserButtonVisible
        {
            get => openInBrowserButtonVisible;
            set => SetProperty(ref openInBrowserButtonVisible, value);
        }

        private bool shareButtonVisible;
        public bool ShareButtonVisible
        {
            get => shareButtonVisible;
            set => SetProperty(ref shareButtonVisible, value);
        }

        private bool debugButtonVisible;
        public bool DebugButtonVisible
        {
            get => debugButtonVisible;
            set => SetProperty(ref debugButtonVisible, value);
        }

        public bool isCopyEnabled;
        public bool IsCopyEnabled
        {
            get => isCopyEnabled;
            set => SetProperty(ref isCopyEnabled, value);
        }

        public bool isSaveEnabled;
        public bool IsSaveEnabled
        {
            get => isSaveEnabled;
            set => SetProperty(ref isSaveEnabled, value);
        }

        public bool isDeleteEnabled;
        public bool IsDeleteEnabled
        {
            get => isDeleteEnabled;
            set => SetProperty(ref isDeleteEnabled, value);
        }

        /// <summary>
        /// Copy needs edit permission and also an existing appointment that is not an occurrence.
        /// Each button's visibility mirrors its enabled flag, except browser (shown only when
        /// Details.Url is non-empty), share (always shown) and debug (shown only when the debug
        /// setting is on and the appointment is not new).
        /// </summary>
        public void SetSupportedAndEnabled(SupportedAndEnabled supportedAndEnabled)
        {
            IsCopyEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Edit) && !Details.IsNew && !Details.IsOccurrence;
            IsSaveEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Edit);
            IsDeleteEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Delete);

            CopyButtonVisible = IsCopyEnabled;
            SaveButtonVisible = IsSaveEnabled;
            DeleteButtonVisible = IsDeleteEnabled;
            OpenInBrowserButtonVisible = !string.IsNullOrEmpty(Details.Url);
            ShareButtonVisible = true;
            DebugButtonVisible = XDependencyService.Get<DebugSettings>().DebugIsOn
                && !Details.IsNew;
        }

        /// <summary>
        /// A snapshot taken from Details in the constructor; nothing in this class updates it
        /// afterwards.
        /// </summary>
        public RsvpType RsvpStatus { get; private set; }

        internal AppointmentVM(IAppointment appointment)
        {
            originalAppointment = appointment;

            // People takes Details, and SetSupportedAndEnabled reads Details.IsNew, IsOccurrence
            // and Url, so Details has to be created first.
            Details = new AppointmentDetailsVM(appointment);
            People = new AppointmentPeopleVM(Details, appointment);
            SetPeopleTabTitle();

            SetSupportedAndEnabled(Details.SupportedAndEnabled);

            // The title is chosen by the first check that holds: edit permission, then response by
            // URL, then response, otherwise view. A new appointment always gets the add title.
            if (!Details.IsNew)
            {
                if (Details.SupportedAndEnabled.IsEnabled(AppointmentSupportedType.Edit))
                    Title = Localizer.GetString("titleEditAppointment");

                else if (Details.ResponseByUrlButtonVisible)
                    Title = Localizer.GetString("titleEvent");

                else if (Details.ResponseButtonVisible)
                    Title = Localizer.GetString("titleMeeting");

                else
                    Title = Localizer.GetString("titleViewAppointment");
            }
            else
                Title = Localizer.GetString("titleAddAppointment");

            // The handlers are attached after the initial title, flags and color are computed, so
            // those first values raise no handler calls.
            Details.PropertyChanged += Details_PropertyChanged;
            People.Participants.CollectionChanged += Participants_CollectionChanged;

            RsvpStatus = Details.RsvpStatus;
            AppointmentBackgroundColor = Details.AppointmentBackgroundColor;
        }

        /// <summary>
        /// With three participants the title is the localized btnPeople text followed by " (3)";
        /// with zero it is the bare text.
        /// </summary>
        private void SetPeopleTabTitle()
        {
            string title = Localizer.GetString("btnPeople");

            if (People.Participants.Count > 0)
                title += $" ({People.Participants.Count})";

            PeopleTabTitle = title;
        }

        /// <summary>
        /// A calendar switch also re-reads Details.AppointmentBackgroundColor, so the dialog color
        /// follows whatever Details now reports.
        /// </summary>
        private void Details_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(AppointmentDetailsVM.AppointmentBackgroundColor):
                case nameof(AppointmentDetailsVM.SelectedCalendar):
                    AppointmentBackgroundColor = Details.AppointmentBackgroundColor;
                    break;
            }
        }

        private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetPeopleTabTitle();
        }

        /// <summary>
        /// This is async void, so no caller can observe a failure; any exception is caught here and
        /// passed to the fatal handler.
        /// </summary>
        public async void OnSaveCommand()
        {
            try
            {
                await SaveAndClose();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, "OnSaveCommand");
            }
        }

        /// <summary>
        /// When saving is disabled or validation yields null, the method returns without closing,
        /// so the dialog stays open with the user's input.
        /// </summary>
        private async Task SaveAndClose()
        {
            if (!IsSaveEnabled)
                return;

            SaveAppointmentData appointmentData = await Save();
            if (appointmentData == null)
                return;

            await CloseDialog(true);
        }

        /// <summary>
        /// Details validates the form and builds the data, with null meaning invalid. People then
        /// adds participants, the category filter is adjusted, and the save command's returned
        /// UniqueModelID is stored on the data before it is returned.
        /// </summary>
        private async Task<SaveAppointmentData> Save()
        {
            var appointmentData = await Details.CreateAndValidateAppointmentData();
            if (appointmentData == null)
                return null;

            People.AddAppointmentData(appointmentData);

            TurnOffCategoryFilter(appointmentData);

            appointmentData.UniqueModelID = Mediator.Send<SaveAppointmentCommand, UniqueModelID>(new SaveAppointmentCommand { Appointment = appointmentData });
            return appointmentData;
        }

        /// <summary>
        /// delayMs is awaited after the dialog closes and before the .ics data is built; 0 skips
        /// the wait.
        /// </summary>
        public async void OnShareCommand(int delayMs)
        {
            try
            {
                // If we cannot save, they will get the share of the original item
                IAppointmentFields appointmentData;
                string uid;
                // When saving is allowed the edits are saved first so the shared file matches
                // them. A validation failure returns before CloseDialog, leaving the dialog open
                // and sharing nothing.
                if (IsSaveEnabled)
                {
                    SaveAppointmentData newAppointmentData = await Save();
                    if (newAppointmentData == null)
                        return;

                    uid = newAppointmentData.UniqueModelID.ToString();
                    appointmentData = newAppointmentData;
                }
                else
                {
                    uid = originalAppointment.UniqueModelID.ToString();
                    appointmentData = originalAppointment;
                }

                // Closing passes false, so sharing never counts toward the review prompt.
                await CloseDialog(false);

                if (delayMs != 0)
                    await Task.Delay(delayMs);

                byte[] data = XDependencyService.Get<AppointmentDataHelper>().GetIcsData(uid, appointmentData);

                // Every character other than ASCII letters, digits, space and hyphen is removed:
                // "Lunch: Q&A" becomes "Lunch QA.ics". A subject made only of removed characters
                // becomes "appointment.ics".
                string fileName = new Regex("[^a-zA-Z0-9 -]").Replace(appointmentData.Subject, "");
                if (string.IsNullOrEmpty(fileName))
                    fileName = "appointment";
                fileName += ".ics";

                await XDependencyService.Get<IAppLauncher>().ShareIcs(fileName, data);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, "OnShareCommand");
            }
        }

        /// <summary>
        /// The appointment's own category ID wins; when it is null the ID falls back to the
        /// calendar's category. SetState is called only when that category is currently unchecked.
        /// </summary>
        private static void TurnOffCategoryFilter(SaveAppointmentData appointmentData)
        {
            // If the appointment is the wrong color due to being hidden by the category filter turn off the filter for the category of the appointment.
            int categoryID = appointmentData.AppointmentCategoryID ?? appointmentData.Calendar.CategoryID;
            ViewSettings viewSettings = XDependencyService.Get<ViewSettings>();
            bool isChecked = viewSettings.IsChecked(categoryID);
            if (!isChecked)
                viewSettings.SetState(categoryID, true);
        }

        /// <summary>
        /// Answering No returns with the dialog still open. IsBusy is cleared in the finally block
        /// even if Delete throws, and the exception then reaches the outer catch without closing
        /// the dialog.
        /// </summary>
        public async void OnDeleteCommand()
        {
            try
            {
                if (!await Alert.ShowQuestionYesNo(Localizer.GetString("DeleteAppointmentMessage"), Localizer.GetString("DeleteAppointmentTitle")))
                    return;

                try
                {
                    IsBusy = true;

                    Delete();
                }
                finally
                {
                    IsBusy = false;
                }

                await CloseDialog(true);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, "OnDeleteCommand");
            }
        }

        /// <summary>
        /// The delete targets the appointment the dialog opened with, not data built from the
        /// edited form.
        /// </summary>
        private void Delete()
        {
            Mediator.Send<DeleteAppointmentCommand>(new DeleteAppointmentCommand { Appointment = originalAppointment });
        }

        /// <summary>
        /// The URL comes from the original appointment, while the button's visibility is decided
        /// from Details.Url.
        /// </summary>
        public void OnOpenInBrowserCommand()
        {
            OpenUrl(originalAppointment.Url);
        }

        /// <summary>
        /// The copy is built from originalAppointment, so unsaved edits are not carried into it;
        /// hence the prompt. The current dialog closes without the review check and a new
        /// AppointmentVM opens on the copy. Unlike the other commands, errors here go to the
        /// non-fatal handler.
        /// </summary>
        public async void OnCopyCommand()
        {
            try
            {
                if (IsSaveEnabled)
                {
                    // If anything has been changes give them a chance to return to the dialog and save the changes
                    if (HasChanges())
                    {
                        bool copyAnyway = await Alert.ShowQuestionYesNo(Localizer.GetString("msgCopyAppointmentLoseChanges"), Localizer.GetString("titleCopyAppointment"));
                        if (!copyAnyway)
                            return;

                    }
                }

                IAppointment copy = XDependencyService.Get<AppointmentDataHelper>().CopyAppointment(originalAppointment);
                await CloseDialog(false);
                Show(new AppointmentVM(copy));
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex, "OnCopyCommand");
            }
        }

        /// <summary>
        /// The debug dialog receives the account ID, calendar ID and unique model ID of the
        /// appointment the dialog opened with.
        /// </summary>
        public void OnDebugAppointmentCommand()
        {
            if (originalAppointment != null)
                Show(new DebugAppointmentDialogVM(
                    originalAppointment.AccountID,
                    originalAppointment.Calendar.CalendarID,
                    originalAppointment.UniqueModelID));
        }

        /// <summary>
        /// True when either the details form or the participant list reports a change.
        /// </summary>
        private bool HasChanges()
        {
            return Details.HasChanges() || People.HasChanges();
        }

        /// <summary>
        /// Cancel (null) keeps the dialog open. Yes saves and closes, or stays open if validation
        /// fails. No, or no pending changes, closes with the review check.
        /// </summary>
        public override async void OnBackCommand()
        {
            if (IsSaveEnabled && HasChanges())
            {
                bool? saveChangesFirst = await Alert.ShowQuestionYesNoCancel(Localizer.GetString("SaveAppointmentChangesMessage"), Localizer.GetString("SaveAppointmentChangesTitle"));
                if (saveChangesFirst == null)
                    return;

                if (saveChangesFirst == true)
                {
                    await SaveAndClose();
                    return;
                }
            }

            await CloseDialog(true);
        }

        /// <summary>
        /// The base CloseDialog runs first, then the review check runs only when the flag is true.
        /// Callers pass true after save, delete and back, and false for share and copy.
        /// </summary>
        public async Task CloseDialog(bool checkReviewDialog)
        {
            CloseDialog();

            if (checkReviewDialog)
                await CheckReviewAppDialog();
        }

        /// <summary>
        /// The counter persists in ApplicationSettings and stops advancing once a rating has been
        /// requested. Count 12 prompts, counts 13 to 23 do not, and count 24 prompts again. A Yes
        /// to the first question opens the review dialog. A No asks about feedback, which opens the
        /// contact dialog. Two Nos do nothing.
        /// </summary>
        private async Task CheckReviewAppDialog()
        {
            // Using a second for this and not the same as the calendar open count for calendar not to occur on the same open (calendar review also becuase of 12s)
            if (!XDependencyService.Get<ReviewAppSettings>().ApplicationRateAndReviewRequested)
            {
                int appointmentOpenCount = ApplicationSettings.Instance.AppointmentOpenCount + 1;
                ApplicationSettings.Instance.AppointmentOpenCount = appointmentOpenCount;

                // Every 12 - 12 is used becuase it is evenly divisible by 2, 3, 4, and 6 - so we will hit opens after 12 on all and avoid cross over with calendar.
                if ((appointmentOpenCount % 12) == 0)
                {
                    if (await Alert.ShowQuestionYesNo(Localizer.GetString("msgLikeApp"), "DallaLin"))
                    {
                        var vm = new ReviewAppDialogVM();
                        await Navigator.ShowAndWait(vm);
                        return;
                    }
                    else if (await Alert.ShowQuestionYesNo(Localizer.GetString("msgFeedback"), "DallaLin"))
                    {
                        var vm = new ContactUsDialogVM();
                        await Navigator.ShowAndWait(vm);
                        return;
                    }
                }
            }
        }

    }
}
