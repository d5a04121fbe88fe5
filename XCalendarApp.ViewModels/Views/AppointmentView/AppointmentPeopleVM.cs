/*
 * Holds the organizer and participant list shown on an appointment editor page, plus the
 * visibility flags and message text that page binds to. The constructor chooses a new-appointment
 * path or an edit path that fills Participants from the appointment's invitees. Both paths then
 * run InitializeControl and InitializeEditState, which read the parent details view model's
 * selected calendar to decide whether people can be added and which message to show. Typed text
 * goes through OnSearchTextChangedCommand, which builds Suggestions from the text plus a contact
 * search sent through Mediator. A chosen suggestion or picked address is added through
 * OnSuggestionChosenCommand, rows carry delete actions that set the flag HasChanges reports, and
 * AddAppointmentData copies the final list into the save data.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Types;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.Common.Mailing;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class AppointmentPeopleVM : VMBase
    {
        /// <summary>
        /// Parent details view model, read for SelectedCalendar, IsInviteesEnabled and IsNew; on
        /// the add path its CalendarChanged event reruns the setup steps.
        /// </summary>
        private AppointmentDetailsVM appointment;

        // Messages and UI state
        private bool hasChanges;  // readable value only. HasChanges() emmited by value

        private string messageText;
        public string MessageText
        {
            get => messageText;
            set { SetProperty(ref messageText, value); }
        }

        private bool messageLiveTextBlockVisibility;
        public bool MessageTextBlockVisibility
        {
            get => messageLiveTextBlockVisibility;
            set { SetProperty(ref messageLiveTextBlockVisibility, value); }
        }

        /// <summary>
        /// Plain auto property with no change notification, so it is only assigned while the object
        /// is being constructed.
        /// </summary>
        public bool OrganizerVisibility { get; set; }

        private bool participantsLabelVisibility = false;
        public bool ParticipantsLabelVisibility
        {
            get => participantsLabelVisibility;
            set { SetProperty(ref participantsLabelVisibility, value, nameof(ParticipantsLabelVisibility)); }
        }

        public bool addControlVisibility;

        public bool AddControlVisibility
        {
            get { return addControlVisibility; }
            set { SetProperty(ref addControlVisibility, value); }
        }

        // observable VMs
        public ContactControlVM Organizer { get; set; }

        public ObservableCollection<ContactControlVM> Participants { get; set; }

        /// <summary>
        /// Replaced with a new list on each search rather than mutated, so SetProperty sees a
        /// different reference and notifies the suggestion box every time.
        /// </summary>
        private List<ContactControlVM> suggestions = new List<ContactControlVM>();
        public List<ContactControlVM> Suggestions
        {
            get => suggestions;
            set => SetProperty(ref suggestions, value);
        }

        public static Color ColorAccepted = Color.FromArgb(255, 144, 238, 144);
        public static Color ColorDeclined = Color.FromArgb(255, 255, 82, 82);

        /// <summary>
        /// One person row; whether a delete action is supplied decides if the row can be removed.
        /// </summary>
        public class ContactControlVM : BindableBase
        {
            private Action<ContactControlVM>? deleteAction;

            public string Title { get; private set; }
            public string SubTitle { get; private set; }

            public string DisplayName { get; set; }

            public string EmailAddress { get; set; }
            public bool IsValidEMailAddress { get; set; }

            public RsvpType Response { get; set; }

            public ContactControlVM(string displayName, string emailAddress,
                                    RsvpType response, Action<ContactControlVM>? deleteAction)
            {
                DisplayName = displayName;
                EmailAddress = emailAddress;
                if (String.IsNullOrEmpty(displayName))
                {
                    Title = EmailAddress;
                }
                else
                {
                    Title = DisplayName;
                    SubTitle = EmailAddress;
                }
                Response = response;
                // Always true for this constructor; only the single-address constructor below can
                // make it false.
                IsValidEMailAddress = true;
                this.deleteAction = deleteAction;
            }

            /// <summary>
            /// Builds the entry for raw typed text: the trimmed address is stored, the title is
            /// replaced by localized add-by-address text, and the format check decides
            /// IsValidEMailAddress.
            /// </summary>
            public ContactControlVM(string emailAddress)
                : this("", emailAddress.Trim(), RsvpType.NotReplied, null)
            {
                Title = Localizer.GetString("AddByEmailAddress", emailAddress);
                IsValidEMailAddress = EMail.IsValidEMail(emailAddress.Trim());
            }

            // control visibility
            public bool DeleteButtonVisibility => deleteAction != null;


            public void OnDeleteCommand()
            {
                // Rows built without an action do nothing when delete is invoked.
                deleteAction?.Invoke(this);
            }
        }

        // construction
        public AppointmentPeopleVM(AppointmentDetailsVM appointmentVM)
        {
            AddAppointment(appointmentVM);
        }

        public AppointmentPeopleVM(AppointmentDetailsVM appointmentVM, IAppointment appointment)
        {
            // A missing UniqueModelID marks an appointment that has never been saved, so it takes
            // the same path as a brand-new one.
            if (appointment.UniqueModelID == null)            // create new
            {
                AddAppointment(appointmentVM);
            }
            else
            {
                EditAppointment(appointmentVM, appointment); // edit existing
            }
        }

        private void AddAppointment(AppointmentDetailsVM appointmentVM)
        {
            appointment = appointmentVM;
            appointment.CalendarChanged += Appointment_CalendarChanged;
            this.OrganizerVisibility = false;
            // Empty placeholder so bindings to Organizer always have an object.
            Organizer = new ContactControlVM("", "", RsvpType.None, null);
            Participants = new ObservableCollection<ContactControlVM>();
            Participants.CollectionChanged += Participants_CollectionChanged;

            InitializeControl();
            // False so setup never clears the participant list; clearing is only done after a
            // calendar change.
            InitializeEditState(false);
        }

        private void EditAppointment(AppointmentDetailsVM appointmentVM, IAppointment a)
        {
            appointment = appointmentVM;
            if (a.Organizer != null)
            {
                // Unlike AddAppointment, this path attaches no CalendarChanged handler.
                Organizer = a.Organizer != null
                            ? new ContactControlVM(a.Organizer.DisplayName, a.Organizer.EmailAddress, RsvpType.None, null)
                            : new ContactControlVM("", "", RsvpType.None, null);
            }

            // The organizer row is shown only for a meeting the user did not organize and whose
            // organizer is known.
            OrganizerVisibility = a.IsMeeting && !a.IsUserOrganizer && a.Organizer != null;
            // Initial value only; InitializeEditState overrides it whenever a calendar is
            // selected.
            AddControlVisibility = appointmentVM.IsNew;

            Participants = new ObservableCollection<ContactControlVM>();
            Participants.CollectionChanged += Participants_CollectionChanged;
            if (a.IsMeeting && a.Invitees != null)
            {
                foreach (MeetingPerson invitee in a.Invitees)
                {
                    // Invitee rows get a delete action only when the user organizes the meeting
                    // and the calendar supports invitees; otherwise they are read-only.
                    bool editable = a.IsUserOrganizer && a.Calendar.Supported.IsSet(AppointmentSupportedType.Invitees);
                    Action<ContactControlVM>? deleteAction = editable ? c => OnDeleteParticipantCommand(c) : null;
                    Participants.Add(new ContactControlVM(invitee.DisplayName, invitee.EmailAddress, invitee.Response, deleteAction));
                }
            }

            InitializeControl();
            InitializeEditState(false);
        }

        private void InitializeControl()
        {
            participantsLabelVisibility = this.Participants.Count > 0;

            // With no calendar the explanatory message is shown; with one, the not-supported text
            // is prepared but stays hidden unless InitializeEditState finds invitees unsupported.
            if (appointment.SelectedCalendar == null)
            {
                MessageTextBlockVisibility = true;
                MessageText = Localizer.GetString("InvitesNoCalendarMessage");
            }
            else
            {
                MessageTextBlockVisibility = false;
                MessageText = FormatInvitesNotSupported(appointment.SelectedCalendar);
            }
        }

        private void InitializeEditState(bool calendarChanged)
        {
            if (appointment.SelectedCalendar != null)
            {
                // Three outcomes: supported and enabled shows the add control; supported but not
                // enabled hides it; unsupported hides it and shows the message. The last two clear
                // participants only after a calendar change, and with no calendar nothing here
                // changes.
                if (appointment.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.Invitees))
                {

                    if (appointment.IsInviteesEnabled)
                    {
                        this.AddControlVisibility = true;
                    }
                    else
                    {
                        // organizer changed to supported appoitment
                        if (calendarChanged)
                        {
                            this.Participants.Clear();
                        }
                        this.AddControlVisibility = false;
                    }
                }
                else
                {
                    this.AddControlVisibility = false;
                    // organizer changed to not supported appoitment
                    if (calendarChanged)
                    {
                        this.Participants.Clear();
                    }

                    MessageTextBlockVisibility = true;
                    MessageText = FormatInvitesNotSupported(appointment.SelectedCalendar);
                }
            }
        }

        private string FormatInvitesNotSupported(CalendarVM calendar)
        {
            // One account type has a dedicated message; every other type uses the generic text
            // filled with its account type title.
            if (calendar.AccountType == AccountType.iCloud)
            {
                return Localizer.GetString("InvitesNotSupportediCloud");
            }
            return Localizer.GetString("InvitesNotSupported", AccountTypeFormatter.AccountTypeTitle(calendar.AccountType));
        }

        internal void AddAppointmentData(SaveAppointmentData appointmentData)
        {
            // Replaces Invitees with new MeetingPerson objects in list order, which puts the most
            // recently added people first because additions insert at index 0.
            appointmentData.Invitees = Participants.Select(p => new MeetingPerson
            {
                DisplayName = p.DisplayName,
                EmailAddress = p.EmailAddress,
                Response = p.Response
            }).ToList();
        }

        public bool HasChanges()
        {
            return hasChanges;
        }

        // events
        private void Appointment_CalendarChanged()
        {
            // InitializeControl runs first to reset the message, then InitializeEditState(true)
            // may show it again and clear participants for the new calendar.
            InitializeControl();
            InitializeEditState(true);
        }

        private void Participants_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.ParticipantsLabelVisibility = this.Participants.Count > 0;
        }


        //commands

        // Create text suggestions for the AutoSuggestBox
        public async void OnSearchTextChangedCommand(string searchText)
        {
            // The method is async void, so callers cannot observe failures; every exception is
            // caught here and sent to the fatal handler.
            try
            {
                var autoSuggestBoxItems = new List<ContactControlVM>();
                // Empty or whitespace text clears the suggestions without querying contacts.
                if (String.IsNullOrWhiteSpace(searchText))
                {
                    this.Suggestions = autoSuggestBoxItems;
                    return;
                }

                // suggest new participant
                if (appointment.SelectedCalendar != null)
                {
                    // The typed text itself is always the first suggestion, e.g. typing "ann"
                    // gives that entry plus whatever contacts the search returns.
                    autoSuggestBoxItems.Add(new ContactControlVM(searchText));
                    // The query asks for at most six contacts from the selected calendar, so
                    // normally up to seven suggestions appear.
                    var query = new SearchMeetingContactsQuery
                    {
                        PreferredCalendarID = appointment.SelectedCalendar.CalendarID,
                        SearchText = searchText,
                        MaxResults = 6
                    };

                    List<MeetingPerson> contacts = await Mediator.SendAsync<SearchMeetingContactsQuery, List<MeetingPerson>>(query);
                    foreach (var member in contacts)
                    {
                        autoSuggestBoxItems.Add(new ContactControlVM(member.DisplayName, member.EmailAddress, RsvpType.NotReplied, null));
                    }
                }
                // When no calendar is selected this assigns the empty list, so nothing is
                // suggested.
                this.Suggestions = autoSuggestBoxItems;
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        public void AddPickedEMail(string displayName, string email)
        {
            // An empty address is ignored; otherwise it goes through the same path as a chosen
            // suggestion, and since the main constructor marks it valid, only the duplicate check
            // applies.
            if (!String.IsNullOrEmpty(email))
            {
                ContactControlVM item = new ContactControlVM(displayName, email, RsvpType.NotReplied, null);
                OnSuggestionChosenCommand(item);
            }
        }

        public async void OnSuggestionChosenCommand(ContactControlVM contact)
        {
            try
            {
                // Invalid typed addresses get a warning instead of being added.
                if (contact.IsValidEMailAddress)
                {
                    if (this.Participants.Any(p => p.EmailAddress.ToLower() == contact.EmailAddress.ToLower()) == false)
                    {
                        Action<ContactControlVM> deleteAction = c => OnDeleteParticipantCommand(c);
                        // A fresh row with its own delete action and NotReplied status is built
                        // rather than reusing the suggestion object.
                        var participantControl = new ContactControlVM(contact.DisplayName, contact.EmailAddress, RsvpType.NotReplied, deleteAction);
                        this.Participants.Insert(0, participantControl);
                        this.hasChanges = true;
                    }
                }
                else
                {
                    await Alert.ShowWarning(Localizer.GetString("msgEMailNotValid", contact.EmailAddress));
                }
            }
            catch (Exception e)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            }
        }

        private void OnDeleteParticipantCommand(ContactControlVM participant)
        {
            // The change flag is set even when the row was not in the list.
            if (this.Participants.Contains(participant))
            {
                Participants.Remove(participant);
            }
            this.hasChanges = true;
        }
    }
}
