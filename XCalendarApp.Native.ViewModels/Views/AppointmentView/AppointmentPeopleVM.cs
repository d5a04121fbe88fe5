/*
 * Manages the people of an appointment being created or edited: the organizer, the participants
 * list, contact suggestions and a message about invitation support. The two-argument constructor
 * takes the new path when the model's UniqueModelID is null and the edit path otherwise. Both
 * paths build Participants, then run InitializeControl and InitializeEditState(false) to set the
 * message and the add control from the selected calendar. Only the new path subscribes to
 * CalendarChanged, which reruns both methods with true and may clear participants. Searches fill
 * Suggestions, chosen contacts are inserted at the front, and additions and removals set the flag
 * that HasChanges returns, while AddAppointmentData copies participants into the save data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Mailing;
using XCalendarApp.Common.Resources;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Views.CalendarView;
using XCalendarApp.ViewModels.Controls;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class AppointmentPeopleVM : VMBase
    {
        #region Fields
        /// <summary>
        /// Supplies SelectedCalendar, IsInviteesEnabled and Description, and is read throughout;
        /// Description may be written when the first participant is added.
        /// </summary>
        private AppointmentDetailsVM appointment;
        /// <summary>
        /// Set to true only when a participant is added or removed here; nothing in this class
        /// resets it.
        /// </summary>
        private bool hasChanges = false;

        /// <summary>
        /// Starts as an empty list so bindings never see null before the first search.
        /// </summary>
        private List<ContactControlVM> suggestions = new List<ContactControlVM>();
        private string messageText;
        private bool messageLiveTextBlockVisibility;
        /// <summary>
        /// InitializeControl assigns this field directly, so no property change is raised there;
        /// Participants_CollectionChanged updates it through the property.
        /// </summary>
        private bool participantsLabelVisibility;

        #endregion Fields


        #region Resources

        /// <summary>
        /// Public static fields without readonly, so they are shared by every instance and can be
        /// reassigned from anywhere.
        /// </summary>
        public static XColor ColorAccepted = new XColor(
            0xFF,
            0x90,
            0xEE,
            0x90
            );
        public static XColor ColorDeclined = new XColor(
            0xFF,
            0xFF,
            0x52,
            0x52
            );
        #endregion Resources
        #region Constructor and Closing
        /// <summary>
        /// Always takes the new-appointment path.
        /// </summary>
        public AppointmentPeopleVM(AppointmentDetailsVM appointmentVM)
        {
            this.AddAppointment(appointmentVM);
        }
        public AppointmentPeopleVM(AppointmentDetailsVM appointmentVM, IAppointment appointment)
        {
            if (appointment.UniqueModelID == null)      // Appointment is new
            {
                this.AddAppointment(appointmentVM);
                return;
            }
            else                                        // Appointment is from database and may be edited
            {
                this.EditAppointment(appointmentVM, appointment);
                return;
            }
        }
        private void AddAppointment(AppointmentDetailsVM appointmentVM)
        {
            appointment = appointmentVM;
            // Lets the view model re-evaluate invite support whenever another calendar is
            // selected.
            appointment.CalendarChanged += Appointment_CalendarChanged;

            OrganizerVisibility = false;
            // An empty placeholder, so bindings have an object even though the organizer is
            // hidden.
            Organizer = new ContactControlVM("", "", RsvpType.Accepted, null);
            Participants = new ObservableCollection<ContactControlVM>();
            Participants.CollectionChanged += Participants_CollectionChanged;

            this.InitializeControl();
            this.InitializeEditState(false);
        }
        private void EditAppointment(AppointmentDetailsVM appointmentVM, IAppointment a)
        {
            appointment = appointmentVM;

            // When the model has no organizer, Organizer stays null on this path.
            if (a.Organizer != null)
            {
                this.Organizer = a.Organizer != null ? new ContactControlVM(a.Organizer.DisplayName, a.Organizer.EmailAddress, RsvpType.Accepted, null) : new ContactControlVM("", "", RsvpType.Accepted, null);
            }
            // The organizer is shown only for meetings that someone other than the user organizes.
            OrganizerVisibility = a.IsMeeting && !a.IsUserOrganizer && a.Organizer != null;

            // This value survives only when SelectedCalendar is null, because InitializeEditState
            // sets AddControlVisibility in every branch where a calendar exists.
            this.AddControlVisibility = appointmentVM.IsNew;
            Participants = new ObservableCollection<ContactControlVM>();
            Participants.CollectionChanged += Participants_CollectionChanged;
            if (a.IsMeeting && a.Invitees != null)
            {
                foreach (var invitee in a.Invitees)
                {
                    // A null action hides the delete button through DeleteButtonVisibility and
                    // makes OnDeleteCommand do nothing.
                    Action<ContactControlVM> deleteAnction = null;
                    if (a.IsUserOrganizer && a.Calendar.Supported.IsSet(AppointmentSupportedType.Invite))            // remove only for owner with invites supported
                    {
                        deleteAnction = (c) => { this.OnDeleteParticipantCommand(c); };
                    }
                    // Keeps each invitee's stored response, so AddAppointmentData writes it back
                    // unchanged.
                    Participants.Add(new ContactControlVM(invitee.DisplayName, invitee.EmailAddress, invitee.Response, deleteAnction));
                }
            }

            this.InitializeControl();
            this.InitializeEditState(false);
        }
        private void InitializeControl()
        {
            participantsLabelVisibility = Participants.Count > 0;
            // Relies on appointment having been assigned first, which both setup paths do before
            // calling this.
            if (appointment.SelectedCalendar == null)
            {
                MessageTextBlockVisibility = true;
                MessageText = Localizer.GetString("InvitesNoCalendarMessage");
            }
            else
            {
                MessageTextBlockVisibility = false;
                // The text is prepared but hidden; InitializeEditState shows it when the calendar
                // lacks invite support.
                MessageText = FormatInvitesNotSupported(appointment.SelectedCalendar);
            }
        }

        /// <summary>
        /// calendarChanged is true only from the CalendarChanged handler, so invitees loaded at
        /// setup are kept even if the calendar cannot take more. Example: the calendar supports
        /// invites, IsInviteesEnabled is false and calendarChanged is true, so participants are
        /// cleared, the add control is hidden and the message stays hidden.
        /// </summary>
        private void InitializeEditState(bool calendarChanged)
        {
            // With no calendar, nothing here changes and the earlier add-control value stays.
            if (appointment.SelectedCalendar != null)
            {
                if (appointment.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.Invite))
                {
                    if (appointment.IsInviteesEnabled)              // Invitees are aloowed for calendars with MeetingOwner = true
                    {
                        this.AddControlVisibility = true;
                    }
                    else
                    {
                        if (calendarChanged)
                        {
                            if (Participants != null)
                            {
                                // Clear raises CollectionChanged, which hides the participants
                                // label; it does not set hasChanges.
                                Participants.Clear();
                            }
                        }
                        this.AddControlVisibility = false;
                    }
                }
                else
                {
                    this.AddControlVisibility = false;
                    if (calendarChanged)
                    {
                        if (Participants != null)
                        {
                            Participants.Clear();
                        }
                    }
                    // Shows the message again after InitializeControl hid it for a selected
                    // calendar.
                    MessageTextBlockVisibility = true;
                    MessageText = FormatInvitesNotSupported(appointment.SelectedCalendar);
                }
            }
        }
        /// <summary>
        /// iCloud accounts get their own text; any other account type gets the generic text with
        /// the account title inserted.
        /// </summary>
        private string FormatInvitesNotSupported(XCalendarApp.Native.ViewModels.Common.CalendarVM calendar)
        {
            if (calendar.AccountType == AccountType.iCloud)
            {
                return Localizer.GetString("InvitesNotSupportediCloud");
            }
            else
            {
                return Localizer.GetString("InvitesNotSupported", AccountTypeFormatter.AccountTypeTitle(calendar.AccountType));
            }
        }

        #endregion  Constructor and Closing

        #region Bound Properties

        public bool OrganizerVisibility { get; set; }

        public bool MessageTextBlockVisibility
        {
                get { return messageLiveTextBlockVisibility; }
                set { this.SetProperty(ref messageLiveTextBlockVisibility, value); }
        }
        public string MessageText
        {
            get { return messageText; }
            set { this.SetProperty(ref messageText, value); }
        }

        public bool ParticipantsLabelVisibility
        {
            get { return participantsLabelVisibility; }
            set { this.SetProperty(ref participantsLabelVisibility, value); }
        }

        public bool AddControlVisibility
        {
            get { return addControlVisibility; }
            set { this.SetProperty(ref addControlVisibility, value); }
        }
        public bool addControlVisibility;

        public ContactControlVM Organizer { get; set; }

        public ObservableCollection<ContactControlVM> Participants { get; set; }

        public List<ContactControlVM> Suggestions
        {
            get { return suggestions; }
            set { this.SetProperty(ref suggestions, value); }
        }

        #endregion Bound Properties

        #region internal methods

        /// <summary>
        /// Builds new MeetingPerson objects in Participants order, which puts the newest first
        /// because additions insert at index 0; an empty collection yields an empty list.
        /// </summary>
        internal void AddAppointmentData(SaveAppointmentData appointmentData)
        {
            appointmentData.Invitees = Participants.Select(p => new MeetingPerson()
                {
                    DisplayName = p.DisplayName,
                    EmailAddress = p.EmailAddress,
                    Response = p.Response
                }).ToList();
        }
        public bool HasChanges()
        {
            return this.hasChanges;
        }
        #endregion internal methods

        #region private Functions
        
        /// <summary>
        /// InitializeControl must run first: it hides the message for a selected calendar, and
        /// InitializeEditState may then show it again.
        /// </summary>
        private void Appointment_CalendarChanged()
        {
            this.InitializeControl();
            this.InitializeEditState(true);
        }
        private void Participants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ParticipantsLabelVisibility = Participants.Count > 0;
        }
        #endregion private Functions

        #region Functions

        /// <summary>
        /// Being async void, nothing reaches a caller, so failures are handled here. Result: the
        /// typed text as an add-by-address entry, then the contacts returned by the search with 6
        /// passed as the limit. Blank text or no calendar assigns an empty list, clearing earlier
        /// suggestions. Each search assigns Suggestions when its await completes.
        /// </summary>
        public async void OnSearchTextChangedCommand(string searchText)
        {
            try
            {
                var autoSuggestBoxItems = new List<ContactControlVM>();

                if (string.IsNullOrWhiteSpace(searchText) == false)
                {
                    if (appointment.SelectedCalendar != null)
                    {
                        // This entry is validated as an address by the single-argument
                        // constructor; search results are marked valid by the four-argument one.
                        autoSuggestBoxItems.Add(new ContactControlVM(searchText));
                        var result = await CalendarApplication.Instance.SearchMeetingContacts(appointment.SelectedCalendar.CalendarID, searchText, 6);
                        foreach (var i in result)
                        {
                            autoSuggestBoxItems.Add(new ContactControlVM(i.DisplayName, i.EmailAddress, RsvpType.None, null));
                        }
                    }
                }

                Suggestions = autoSuggestBoxItems;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Null or empty addresses are ignored; an empty display name makes the address the title.
        /// </summary>
        public void AddPickedEMail(string displayName, string email)
        {
            if (string.IsNullOrEmpty(email) == false)
            {
                var c = new ContactControlVM(displayName, email, RsvpType.None, null);
                this.OnSuggestionChosenCommand(c);
            }
        }

        /// <summary>
        /// Invalid addresses produce a warning and are not added.
        /// </summary>
        public async void OnSuggestionChosenCommand(ContactControlVM contact)
        {
            try
            {
                if (contact.IsValidEMailAddress)
                {
                    if (Participants.Any(p => p.EmailAddress.ToLower() == contact.EmailAddress.ToLower()) == false)       // Only if item is not yet selected
                    {
                        // The analytics event and default description apply only to the first
                        // participant. The inner try reports failures there as non-fatal, so the
                        // participant is still added.
                        if (Participants.Count == 0)      // Send invitation for the first participants
                        {
                            try
                            {
                                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Event, AnalyticsEventAction.SendInvitation);
                                if(string.IsNullOrEmpty(appointment.Description))
                                {
                                    appointment.Description = Localizer.GetString("InviteSendFrom");
                                }
                            }
                            catch (Exception ex)
                            {
                                GlobalExceptionHandler.HandleUnexpectedError(ex);
                            }
                        }

                        // A new object is built, so the participant gets RsvpType.None and a
                        // delete callback whatever the chosen contact carried.
                        var p = new ContactControlVM(contact.DisplayName, contact.EmailAddress, RsvpType.None, (c) => { this.OnDeleteParticipantCommand(c); });
                        // Inserting at index 0 keeps the newest participant at the top.
                        Participants.Insert(0, p);

                        this.hasChanges = true;
                    }
                }
                else
                {
                    await VMBase.Alert.ShowWarning(Localizer.GetString("msgEMailNotValid", contact.EmailAddress));
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        /// <summary>
        /// Reached through each participant's delete callback; hasChanges is set even when the
        /// participant was not in the list.
        /// </summary>
        private void OnDeleteParticipantCommand(ContactControlVM participant)
        {
            if (Participants.Contains(participant))
            {
                Participants.Remove(participant);
            }
            this.hasChanges = true;
        }

        #endregion Functions

        #region Subclass
        /// <summary>
        /// Used both for suggestion entries and for participants, the organizer included.
        /// </summary>
        public class ContactControlVM : BindableBase
        {

            #region Constructor
            /// <summary>
            /// For Participants List
            /// </summary>
            public ContactControlVM(string displayName, string emailAddress, RsvpType response, Action<ContactControlVM> deleteAction)
            {
                DisplayName = displayName;
                EmailAddress = emailAddress;
                // With a name, the name becomes Title and the address SubTitle; without one, the
                // address becomes Title and SubTitle stays null.
                if (string.IsNullOrEmpty(displayName))
                {
                    Title = EmailAddress;
                }
                else
                {
                    Title = DisplayName;
                    SubTitle = EmailAddress;
                }
                Response = response;
                // This constructor treats every address as valid; only the single-argument
                // constructor checks the address.
                IsValidEMailAddress = true;
                this.deleteAction = deleteAction;
            }

            /// <summary>
            /// emailAddress must not be null because it is trimmed; Title is then replaced by
            /// localized text built from the untrimmed input.
            /// </summary>
            public ContactControlVM(string emailAddress)
                : this("", emailAddress.Trim(), RsvpType.None, null)
            {
                Title = Localizer.GetString("AddByEmailAddress", emailAddress);
                IsValidEMailAddress = EMail.IsValidEMail(emailAddress.Trim());
            }
            #endregion Constructor

            #region Properties

            public string Title { get; private set; }
            public string SubTitle { get; private set; }
            public string DisplayName { get; set; }
            public string EmailAddress { get; set; }
            public bool IsValidEMailAddress { get; set; }
            public RsvpType Response { get; set; }
            /// <summary>
            /// True only when a delete callback was supplied.
            /// </summary>
            public bool DeleteButtonVisibility
            {
                get { return deleteAction != null; }
            }

            #endregion Properties

            #region Functions

            public void OnDeleteCommand()
            {
                deleteAction?.Invoke(this);
            }

            #endregion Functions

            #region private fields

            private System.Action<ContactControlVM> deleteAction;

            #endregion private fields
        }
        #endregion Subclass
    }

}
