/*
 * View model for the dialog that creates a new calendar appointment or edits an existing one. The
 * constructor chooses the add or edit path by whether the appointment has a unique model ID. Each
 * path fills, in a fixed order, the time zones, calendar list, reminder options, dates, text
 * fields and the supported/enabled flags that decide which controls are shown and editable.
 * Property setters are chained: moving the start shifts the end and refreshes the local-time
 * labels, and switching the calendar resets the category and recomputes flags and colours.
 * CreateAndValidateAppointmentData turns the fields into save data, HasChanges compares them with
 * the original appointment, and the command handlers open pickers, time-zone dialogs, purchase
 * prompts or URLs, or send an RSVP reply.
 */
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Licenses;
using NeoSmart.Unicode;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.License;
using PrideTia.Apps.ViewModels.Extensions;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.Queries.Suggestions;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Themes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    /// <summary>
    /// Holds the state of one dialog instance. Only the edit path sets the original appointment,
    /// and that difference is what separates the add and edit cases later on.
    /// </summary>
    public class AppointmentDetailsVM : DialogVMBase
    {
        /// <summary>
        /// Set only by EditAppointment and stays null for new appointments. HasChanges uses this to
        /// choose its comparison, save data takes its UniqueModelID from it, and the respond
        /// methods read its ID and Url.
        /// </summary>
        private IAppointment                originalAppointment;
        /// <summary>
        /// Both suggestion lists start empty rather than null, so bindings have a list before the
        /// first suggestion query returns.
        /// </summary>
        private List <string>               subjectSuggestions            = new List <string> ();
        private List <string>               locationSuggestions           = new List <string> ();

        /// <summary>
        /// Raised with the new start after the start value is stored and the end has been shifted
        /// by the same amount.
        /// </summary>
        public  event System.Action<System.DateTime> StartDateChanged;

        /// <summary>
        /// Raised last in the SelectedCalendar setter, and only when SetProperty reports that the
        /// calendar really changed.
        /// </summary>
        public  event System.Action CalendarChanged;

        /// <summary>
        /// Computed once in the constructor before either fill path runs. The SupportedAndEnabled
        /// setter reads it so that only a new appointment can change its calendar.
        /// </summary>
        public  bool                                    IsNew                 { get; private set; } = false;
        /// <summary>
        /// For a new appointment this holds every displayed calendar that allows adding. For an
        /// existing one it holds only the appointment's own calendar.
        /// </summary>
        public  List <CalendarVM>                       Calendars             { get; private set; }
        private CalendarVM                              selectedCalendar;
        /// <summary>
        /// On a real change the setter clears the category, which makes the background fall back to
        /// the calendar colour. It then applies the new-appointment flag mask for this calendar,
        /// refreshes colour and time-zone buttons, and raises CalendarChanged. On the edit path the
        /// flags and category set here are overwritten later in EditAppointment.
        /// </summary>
        public  CalendarVM                              SelectedCalendar         { get => selectedCalendar; set { if (SetProperty (ref selectedCalendar     , value     )) { this.AppointmentCategoryID = null; SetNewAppointmentEnabledSupported (value); SetAppointmentBackgroundColor (); SetShowTimezoneButtonsVisibility (); CalendarChanged?.Invoke (); } } }

        private string                                  subjectEmoji;
        /// <summary>
        /// Set by the emoji picker callback, or by the Subject setter when it splits a leading
        /// emoji off the text.
        /// </summary>
        public  string                                  SubjectEmoji          { get => subjectEmoji         ; set => SetProperty (ref subjectEmoji         , value); }
        /// <summary>
        /// Puts the emoji and the text back together with one space, but only while the picker is
        /// visible. For example, emoji "🎉" and subject "Party" give "🎉 Party". Save data and
        /// HasChanges use this value rather than Subject.
        /// </summary>
        public  string                                  FullSubject                                         { get { if (!string.IsNullOrEmpty (SubjectEmoji) && EmojiPickerVisible) { return subjectEmoji + " " + Subject; } else { return Subject; } } }

        private string                                  _subject;
        public  string                                  Subject               { get => _subject             ;
                                                                                         // A null subject is stored as an empty string. When
                                                                                         // emojis are enabled in settings and the picker is
                                                                                         // visible, the text is split at its first space. If
                                                                                         // the first token passes NeoSmart's IsEmoji check
                                                                                         // (called with a count of 1), that token goes to
                                                                                         // SubjectEmoji and the rest becomes the subject. "🎉
                                                                                         // Party time" yields emoji "🎉" and subject "Party
                                                                                         // time", while "Party time" stays whole. Without a
                                                                                         // split, an emoji already stored is kept.
                                                                                         private set {   value = value ?? "";
                                                                                                         // This depends on EmojiPickerVisible, which the
                                                                                                         // SupportedAndEnabled setter sets. That is why both
                                                                                                         // fill paths assign Subject only after the flags.
                                                                                                         if (XCalendarApp.Common.Settings.ApplicationSettings.Instance.EnableEmojis && EmojiPickerVisible) {
                                                                                                             int pos = value.IndexOf (" ", System.StringComparison.Ordinal);
                                                                                                             if (pos >= 0) {
                                                                                                                 var start = value.Substring (0, pos);
                                                                                                                 var rest  = value.Substring (pos + 1);
                                                                                                                 if (NeoSmart.Unicode.Emoji.IsEmoji (start, 1)) { this.SubjectEmoji = start; this._subject = rest; return; }
                                                                                                             }
                                                                                                         }
                                                                                                         this._subject = value; } }

        public  List <string>                           SubjectSuggestions    { get => subjectSuggestions   ; private set => SetProperty (ref subjectSuggestions   , value); }
        /// <summary>
        /// Async void, so any exception is caught here and passed to the global handler rather than
        /// lost. Empty text, or suggestions turned off in settings, clears the list. Otherwise a
        /// SubjectSuggestionsQuery built from the full typed text and 4 is sent through the
        /// mediator, and its result replaces the list. The subject itself is updated before the
        /// query, through the emoji-splitting setter.
        /// </summary>
        public  async void SetSubject (string newText) { try { this.Subject = newText; if (newText.Length == 0 || !XCalendarApp.Common.Settings.ApplicationSettings.Instance.Suggestions) { this.SubjectSuggestions = new List <string> (); } else { var suggestions = await Mediator.SendAsync <SubjectSuggestionsQuery, List <string>> (new SubjectSuggestionsQuery (newText, 4)); this.SubjectSuggestions = suggestions; } } catch (System.Exception e) { GlobalExceptionHandler.HandleUnexpectedError(e); } }

        /// <summary>
        /// Plain auto-property. HasChanges compares it with line endings normalised, and only while
        /// the description is editable.
        /// </summary>
        public  string                                  Description           { get; set; }

        private string                                  location;
        public  string                                  Location              { get => location             ;
                                                                                         // Also controls the location button. Null, empty or
                                                                                         // whitespace-only text hides it.
                                                                                         private set {   location = value;
                                                                                                         this.ButtonLocationVisible = !string.IsNullOrWhiteSpace(value); } }

        private string                                  meetingUrl;
        public  string                                  MeetingUrl            { get => meetingUrl           ;
                                                                                         // Also controls the meeting-URL button in the same
                                                                                         // way. The field stays read-only, since
                                                                                         // IsMeetingUrlEnabled is always set to false.
                                                                                         private set {   meetingUrl = value;
                                                                                                         this.ButtonMeetingUrlVisible = !string.IsNullOrWhiteSpace(value); } }

        public  List <string>                           LocationSuggestions   { get => locationSuggestions  ; private set => SetProperty (ref locationSuggestions  , value); }
        /// <summary>
        /// Same flow as SetSubject, using a LocationSuggestionsQuery and the location list.
        /// Exceptions go to the global handler because the method is async void.
        /// </summary>
        public  async void SetLocation (string newText) { try { this.Location = newText; if (newText.Length == 0 || !XCalendarApp.Common.Settings.ApplicationSettings.Instance.Suggestions) { this.LocationSuggestions = new List <string> (); } else { var suggestions = await Mediator.SendAsync <LocationSuggestionsQuery, List <string>> (new LocationSuggestionsQuery (newText, 4)); this.LocationSuggestions = suggestions; } } catch (System.Exception e) { GlobalExceptionHandler.HandleUnexpectedError(e); } }

        /// <summary>
        /// Null for new appointments and copied from the appointment on edit. It is passed through
        /// into the save data unchanged.
        /// </summary>
        public  string                                  Url                   { get; set; }
        /// <summary>
        /// RsvpType.None for new appointments, otherwise copied from the appointment being edited.
        /// </summary>
        public  RsvpType                                RsvpStatus            { get; private set; }

        private System.DateTime                         appointmentStartDateTimeVM;
        /// <summary>
        /// The difference is taken before the new value is stored, and the end is moved by the same
        /// amount so the duration is kept. Example: start 09:00 and end 10:00, with the start set
        /// to 11:30, gives a difference of +2:30 and an end of 12:30. The event fires even when the
        /// value did not change, with a zero difference. Reading StartDateTime for the labels needs
        /// StartTimeZone set unless the appointment is all-day.
        /// </summary>
        public  System.DateTime                         AppointmentStartDateTimeVM { get => appointmentStartDateTimeVM; set { var diff = value - appointmentStartDateTimeVM; SetProperty (ref appointmentStartDateTimeVM, value); SetLocalStartDateTime (); AppointmentEndDateTimeVM = AppointmentEndDateTimeVM + diff; this.StartDateChanged?.Invoke (value); } }

        private System.DateTime                         appointmentEndDateTimeVM;
        /// <summary>
        /// Stores the end and refreshes the end labels without checking it against the start. End
        /// before start is caught only by CreateAndValidateAppointmentData.
        /// </summary>
        public  System.DateTime                         AppointmentEndDateTimeVM { get => appointmentEndDateTimeVM; set { SetProperty (ref appointmentEndDateTimeVM, value); SetLocalEndDateTime (); } }

        private TimeZoneVM                              startTimeZone;
        /// <summary>
        /// Only the start labels are refreshed here. The end zone follows the start only through
        /// the dialog callback in OnSelectStartTimeZoneCommand.
        /// </summary>
        public  TimeZoneVM                              StartTimeZone         { get => startTimeZone        ; set { SetProperty (ref startTimeZone        , value     ); SetLocalStartDateTime (); } }
        
        private TimeZoneVM                              endTimeZone;
        /// <summary>
        /// Only the end labels are refreshed. Start and end zones may differ.
        /// </summary>
        public  TimeZoneVM                              EndTimeZone           { get => endTimeZone          ; set { SetProperty (ref endTimeZone          , value     ); SetLocalEndDateTime (); } }

        private string                                  localStartDate;
        public  string                                  LocalStartDate        { get => localStartDate       ; private set => SetProperty (ref localStartDate,         value); }

        private string                                  localStartTime;
        public  string                                  LocalStartTime        { get => localStartTime       ; private set => SetProperty (ref localStartTime,         value); }

        private string                                  localEndDate;
        public  string                                  LocalEndDate          { get => localEndDate         ; private set => SetProperty (ref localEndDate   ,        value); }

        private string                                  localEndTime;
        public  string                                  LocalEndTime          { get => localEndTime         ; private set => SetProperty (ref localEndTime   ,        value); }

        /// <summary>
        /// Both label pairs are rebuilt from the TZDateTime that StartDateTime or EndDateTime
        /// builds, so they reflect the all-day rule and the selected zone.
        /// </summary>
        private void                                    SetLocalStartDateTime ()                            { this.LocalStartDate = SetLocalDate (this.StartDateTime);  this.LocalStartTime = SetLocalTime (this.StartDateTime); }
        private void                                    SetLocalEndDateTime   ()                            { this.LocalEndDate   = SetLocalDate (this.EndDateTime  );  this.LocalEndTime   = SetLocalTime (this.EndDateTime  ); }

        /// <summary>
        /// Always starts from the localised "lblLocalTime" text. The converted date in "MMM d" form
        /// is appended only when the converted day of month differs from the entered one, for
        /// example when 23:30 in the entered zone falls on the next day in app time. An invalid
        /// time or unknown zone gives the bare label.
        /// </summary>
        private string                                  SetLocalDate          (TZDateTime tzDateTime)       { var LocalDateLbl = Localizer.GetString ("lblLocalTime");                                                                     if (tzDateTime.IsValidTime () && !tzDateTime.IsUnknownTimeZone ()) { var localDt = tzDateTime.ToAppDateTime ();  if (localDt.Day != tzDateTime.Day) LocalDateLbl += $" ({localDt.ToString ("MMM d")})"; } return LocalDateLbl; }
        /// <summary>
        /// Shows "-" for an invalid time or unknown zone. Otherwise it shows the entered time
        /// converted to the app's time zone, in the app's time format.
        /// </summary>
        private string                                  SetLocalTime          (TZDateTime tzDateTime)       { return !tzDateTime.IsValidTime () || tzDateTime.IsUnknownTimeZone () ? "-" : tzDateTime.ToAppDateTime ().DateTime.ToTimeFormat (); }

        /// <summary>
        /// When all-day, this is midnight of the entered day with time-zone id 0, the same id that
        /// GetTimeZoneVM maps to the app's current zone; 14:00 on a day becomes 00:00 that day.
        /// Otherwise it is the entered wall time tagged with the start zone's id.
        /// </summary>
        public  TZDateTime                              StartDateTime         { get => IsAllDay ? new TZDateTime (appointmentStartDateTimeVM.Year, appointmentStartDateTimeVM.Month, appointmentStartDateTimeVM.Day, 0, 0, 0, Convert.ToInt16 (0)) : new TZDateTime (appointmentStartDateTimeVM, StartTimeZone.TimeZone.DallaLinId); }
        /// <summary>
        /// When all-day, the end is midnight after the entered last day, so the end is exclusive;
        /// an event whose last day is day D ends at D+1 00:00. The fill paths undo this with
        /// AddDays(-1) when loading. A timed end uses the end zone's id.
        /// </summary>
        public  TZDateTime                              EndDateTime           { get {  if (IsAllDay) { TZDateTime dt = new TZDateTime (appointmentEndDateTimeVM.Year, appointmentEndDateTimeVM.Month, appointmentEndDateTimeVM.Day, 0, 0, 0, Convert.ToInt16 (0)); return dt.AddDays (1); }
                                                                         else        {                 return new TZDateTime (appointmentEndDateTimeVM,   EndTimeZone.TimeZone.DallaLinId); } } }

        private bool                                    isAllDay;
        /// <summary>
        /// Switching all-day resets the reminder to the matching default. A default that is not
        /// among the options is added first. Time fields and timezone buttons are hidden
        /// for all-day.
        /// </summary>
        public  bool                                    IsAllDay              { get => isAllDay             ; set { SetProperty               (ref isAllDay         , value); var reminderDefault = GetReminderDefault (value); if (!this.ReminderOptions.Any (ro => ro.Minutes == reminderDefault)) { this.ReminderOptions.Add (new TimeSettingVM (reminderDefault)); this.ReminderOptions.Sort (); } ReminderSelected = this.ReminderOptions.Single (ro => ro.Minutes == reminderDefault);  IsTimeVisible = !value;  SetShowTimezoneButtonsVisibility (); if (!value && appointmentStartDateTimeVM.Date == appointmentStartDateTimeVM && appointmentStartDateTimeVM == appointmentEndDateTimeVM) {
                                                                                                                               // Runs when all-day is turned off and both start and
                                                                                                                               // end sit at the same midnight. Example: start and
                                                                                                                               // end at D 00:00. Setting the start to 12:00 shifts
                                                                                                                               // the end to 12:00 through the start setter, and the
                                                                                                                               // next line makes the end 13:00, giving a one-hour
                                                                                                                               // slot at noon. Everything in this setter after
                                                                                                                               // SetProperty runs even when the value did not
                                                                                                                               // change.
                                                                                                                               this.AppointmentStartDateTimeVM = this.appointmentStartDateTimeVM.AddHours (12);
                                                                                                                               this.AppointmentEndDateTimeVM   = this.appointmentEndDateTimeVM  .AddHours ( 1); } } }

        private int?                                    appointmentCategoryID;
        /// <summary>
        /// A null ID gives a white category colour, and the background then falls back to the
        /// calendar or theme colour. Any other ID takes its colour from CategoryColors.
        /// </summary>
        public  int?                                    AppointmentCategoryID { get => appointmentCategoryID; set { SetProperty (ref appointmentCategoryID, value);  AppointmentCategoryColor = value == null ? Color.White : CategoryColors.GetColor (value.Value);  SetAppointmentBackgroundColor ();  } }

        private Color                                   appointmentBackgroundColor;
        public  Color                                   AppointmentBackgroundColor       { get => appointmentBackgroundColor      ; set => SetProperty (ref appointmentBackgroundColor      , value); }

        public  Color                                   appointmentCategoryColor = Color.White;
        public  Color                                   AppointmentCategoryColor         { get => appointmentCategoryColor        ; protected set => SetProperty (ref appointmentCategoryColor      , value); }

        /// <summary>
        /// Created in the constructor before either fill path. Any reminder default or appointment
        /// reminder that is not yet an option is added and the list is re-sorted by TimeSettingVM's
        /// ordering, so the Single lookups find exactly one match.
        /// </summary>
        public  List<TimeSettingVM>                     ReminderOptions       { get; private set; }

        private TimeSettingVM                           reminderSelected;
        /// <summary>
        /// Minutes is an int? and takes part in the Single lookups like any other value. The
        /// SupportedAndEnabled setter counts a null Minutes as no reminder set.
        /// </summary>
        public  TimeSettingVM                           ReminderSelected      { get => reminderSelected     ; set => SetProperty (ref reminderSelected    , value); }

        /// <summary>
        /// Order of precedence: category colour first, then the selected calendar's colour, then
        /// the theme's primary colour for a new appointment with no calendar.
        /// </summary>
        private void                                    SetAppointmentBackgroundColor ()
        {
            if (this.AppointmentCategoryID != null)
            {
                AppointmentBackgroundColor = CategoryColors.GetColor (this.AppointmentCategoryID.Value);
            }
            else if (SelectedCalendar != null)
            {
                this.AppointmentBackgroundColor = SelectedCalendar.CalendarColor;
            }
            else
            {
                this.AppointmentBackgroundColor = GetNewAppointmentBackgroundColor ();
            }
        }

        private Color                                   GetNewAppointmentBackgroundColor ()
        {
            // Explicit Light and Dark themes pick the matching primary colour. Any other theme
            // type follows the current system theme.
            switch (ThemeController.Instance.ApplicationThemeType)
            {
                case ApplicationThemeType.Light: return XDependencyService.Get<IApplicationInfo> ().PrimaryAppColor;
                case ApplicationThemeType.Dark: return XDependencyService.Get<IApplicationInfo> ().PrimaryAppColorDarkMode;
                default: return XDependencyService.Get<IApplicationThemes> ().GetCurrentSystemTheme () == ApplicationThemeType.Dark ? XDependencyService.Get<IApplicationInfo> ().PrimaryAppColorDarkMode : XDependencyService.Get<IApplicationInfo> ().PrimaryAppColor;
            }
        }

        /// <summary>
        /// False for new appointments. On edit it is true only when the recurrence type is
        /// Occurence.
        /// </summary>
        public  bool                                    IsOccurrence          { get; private set; }

        /// <summary>
        /// Built at the end of each fill path with a reference back to this view model. A new
        /// appointment is given the source appointment only when that appointment is a series.
        /// Validation and save data read it.
        /// </summary>
        public  AppointmentRecurrencyVM Recurrency { get; set; }

        private bool readOnlyReasonVisible;
        public bool ReadOnlyReasonVisible { get => readOnlyReasonVisible; set => SetProperty(ref readOnlyReasonVisible, value); }


        /// <summary>
        /// These visibility flags are recomputed together whenever SupportedAndEnabled is assigned.
        /// The two button flags further down follow Location and MeetingUrl instead.
        /// </summary>
        private bool                                    emojiPickerVisible;
        public  bool                                    EmojiPickerVisible    { get => emojiPickerVisible   ; set => SetProperty (ref emojiPickerVisible    , value); }

        private bool                                    subjectVisible;
        public  bool                                    SubjectVisible        { get => subjectVisible       ; set => SetProperty (ref subjectVisible      , value); }

        private bool                                    allDayVisible;
        public  bool                                    AllDayVisible         { get => allDayVisible        ; set => SetProperty (ref allDayVisible       , value); }

        private bool                                    categoryColorVisible;
        public  bool                                    CategoryColorVisible  { get => categoryColorVisible ; set => SetProperty (ref categoryColorVisible, value); }

        private bool                                    startEndDateTimeVisible;
        public  bool                                    StartEndDateTimeVisible { get => startEndDateTimeVisible; set => SetProperty (ref startEndDateTimeVisible, value); }

        private bool                                    locationVisible;
        public  bool                                    LocationVisible       { get => locationVisible      ; set => SetProperty (ref locationVisible     , value); }

        private bool                                    meetingUrlVisible;
        public  bool                                    MeetingUrlVisible     { get => meetingUrlVisible    ; set => SetProperty (ref meetingUrlVisible   , value); }

        private bool                                    reminderVisible;
        public  bool                                    ReminderVisible       { get => reminderVisible      ; set => SetProperty (ref reminderVisible     , value); }

        private bool                                    descriptionVisible;
        public  bool                                    DescriptionVisible    { get => descriptionVisible   ; set => SetProperty (ref descriptionVisible  , value); }

        private bool                                    responseButtonVisible;
        public  bool                                    ResponseButtonVisible { get => responseButtonVisible; set => SetProperty (ref responseButtonVisible, value); }

        private bool                                    responseByUrlButtonVisible;
        public  bool                                    ResponseByUrlButtonVisible { get => responseByUrlButtonVisible; set => SetProperty (ref responseByUrlButtonVisible, value); }

        private bool                                    buttonLocationVisible;
        public  bool                                    ButtonLocationVisible { get => buttonLocationVisible; set => SetProperty (ref buttonLocationVisible, value); }

        private bool                                    buttonMeetingUrlVisible;
        public  bool                                    ButtonMeetingUrlVisible { get => buttonMeetingUrlVisible; set => SetProperty (ref buttonMeetingUrlVisible, value); }

        /// <summary>
        /// Each enabled flag is refreshed from the Enabled part of SupportedAndEnabled, except the
        /// calendar flag, which follows IsNew, and the meeting-URL flag, which is always false.
        /// </summary>
        public  bool                                    isSubjectEnabled;
        public  bool                                    IsSubjectEnabled      { get => isSubjectEnabled; set => SetProperty (ref isSubjectEnabled, value); }

        public  bool                                    isCalendarEnabled;
        public  bool                                    IsCalendarEnabled     { get => isCalendarEnabled; set => SetProperty (ref isCalendarEnabled, value); }

        public  bool                                    isAllDayEnabled;
        public  bool                                    IsAllDayEnabled       { get => isAllDayEnabled; set => SetProperty (ref isAllDayEnabled, value); }

        public  bool                                    isCategoryColorEnabled;
        public  bool                                    IsCategoryColorEnabled { get => isCategoryColorEnabled; set => SetProperty (ref isCategoryColorEnabled, value); }

        public  bool                                    isStartEndDateTimeEnabled;
        public  bool                                    IsStartEndDateTimeEnabled { get => isStartEndDateTimeEnabled; set => SetProperty (ref isStartEndDateTimeEnabled, value); }

        public  bool                                    isRecurrencyEnabled;
        public  bool                                    IsRecurrencyEnabled   { get => isRecurrencyEnabled; set => SetProperty (ref isRecurrencyEnabled, value); }

        public  bool                                    isLocationEnabled;
        public  bool                                    IsLocationEnabled     { get => isLocationEnabled; set => SetProperty (ref isLocationEnabled, value); }

        public  bool                                    isMeetingUrlEnabled;
        public  bool                                    IsMeetingUrlEnabled   { get => isMeetingUrlEnabled; set => SetProperty (ref isMeetingUrlEnabled, value); }

        public  bool                                    isReminderEnabled;
        public  bool                                    IsReminderEnabled     { get => isReminderEnabled; set => SetProperty (ref isReminderEnabled, value); }

        public  bool                                    isDescriptionEnabled;
        public  bool                                    IsDescriptionEnabled  { get => isDescriptionEnabled; set => SetProperty (ref isDescriptionEnabled, value); }

        public  bool                                    isInviteesEnabled;
        public  bool                                    IsInviteesEnabled     { get => isInviteesEnabled; set => SetProperty (ref isInviteesEnabled, value); }

        public  bool                                    isResponseEnabled;
        public  bool                                    IsResponseEnabled     { get => isResponseEnabled; set => SetProperty (ref isResponseEnabled, value); }

        public  bool                                    isResponseByUrlEnabled;
        public  bool                                    IsResponseByUrlEnabled { get => isResponseByUrlEnabled; set => SetProperty (ref isResponseByUrlEnabled, value); }

        private SupportedAndEnabled                     supportedAndEnabled;

        /// <summary>
        /// Pairs the calendar's own Supported flags with a fixed enabled mask of what a new
        /// appointment may edit. The mask leaves out Respond and RespondByUrl. It is called from
        /// the SelectedCalendar setter on every real calendar change, including on the edit path,
        /// where EditAppointment overrides it.
        /// </summary>
        private void                                    SetNewAppointmentEnabledSupported (CalendarVM calendar)
        {
            AppointmentSupportedType   enabled   = AppointmentSupportedType.Edit |
                                                   AppointmentSupportedType.Subject |
                                                   AppointmentSupportedType.StartEndDateTime |
                                                   AppointmentSupportedType.WholeDay |
                                                   AppointmentSupportedType.CategoryColor |
                                                   AppointmentSupportedType.RecurrencePattern |
                                                   AppointmentSupportedType.Location |
                                                   AppointmentSupportedType.Reminder |
                                                   AppointmentSupportedType.Description |
                                                   AppointmentSupportedType.Invitees |
                                                   AppointmentSupportedType.Emoji;

            // The calendar must be non-null, because its Calendar.Supported is read directly.
            SetSupportedAndEnabled (calendar.Calendar.Supported, enabled);

        }

        private void                                    SetSupportedAndEnabled (AppointmentSupportedType supported, AppointmentSupportedType enabled)
        {
            // Goes through the property rather than the field so that the setter recomputes every
            // derived flag.
            var supportedAndEnabled = new SupportedAndEnabled (supported, enabled);
            this.SupportedAndEnabled = supportedAndEnabled;
        }

        /// <summary>
        /// Every enabled and visibility flag is recomputed on each assignment. Location,
        /// description and reminder are shown when supported and either editable or already holding
        /// a value, so read-only appointments still show their data. The setter reads the current
        /// Location, MeetingUrl, ReminderSelected, Description and SelectedCalendar, so those must
        /// be assigned before it.
        /// </summary>
        public SupportedAndEnabled                      SupportedAndEnabled   { get => supportedAndEnabled; set { SetProperty (ref supportedAndEnabled, value);
                                                                                                                  IsSubjectEnabled = value.IsEnabled (AppointmentSupportedType.Subject);
                                                                                                                  IsCalendarEnabled = IsNew;
                                                                                                                  IsAllDayEnabled = value.IsEnabled (AppointmentSupportedType.WholeDay);
                                                                                                                  IsCategoryColorEnabled = value.IsEnabled (AppointmentSupportedType.CategoryColor);
                                                                                                                  IsStartEndDateTimeEnabled = value.IsEnabled (AppointmentSupportedType.StartEndDateTime);
                                                                                                                  IsRecurrencyEnabled = value.IsEnabled (AppointmentSupportedType.RecurrencePattern);
                                                                                                                  IsLocationEnabled = value.IsEnabled (AppointmentSupportedType.Location);
                                                                                                                  IsMeetingUrlEnabled = false;
                                                                                                                  IsReminderEnabled = value.IsEnabled (AppointmentSupportedType.Reminder);
                                                                                                                  IsDescriptionEnabled = value.IsEnabled (AppointmentSupportedType.Description);
                                                                                                                  IsInviteesEnabled = value.IsEnabled (AppointmentSupportedType.Invitees);
                                                                                                                  IsResponseEnabled = value.IsEnabled (AppointmentSupportedType.Respond);
                                                                                                                  IsResponseByUrlEnabled = value.IsEnabled (AppointmentSupportedType.RespondByUrl);

                                                                                                                  // Needs both the Emoji flag and the app-wide emoji
                                                                                                                  // setting. The Subject setter only splits off an
                                                                                                                  // emoji while this is true.
                                                                                                                  EmojiPickerVisible = value.IsEnabled (AppointmentSupportedType.Emoji) && XCalendarApp.Common.Settings.ApplicationSettings.Instance.EnableEmojis;
                                                                                                                  SubjectVisible = value.IsSupported (AppointmentSupportedType.Subject);
                                                                                                                  // All-day is shown only when it is both supported
                                                                                                                  // and enabled, so an all-day flag that cannot be
                                                                                                                  // changed is hidden.
                                                                                                                  AllDayVisible = value.IsSupported (AppointmentSupportedType.WholeDay) && value.IsEnabled (AppointmentSupportedType.WholeDay);
                                                                                                                  // Tied to having a calendar, since the colour picker
                                                                                                                  // command reads the selected calendar's colour and
                                                                                                                  // account type.
                                                                                                                  CategoryColorVisible = SelectedCalendar != null;
                                                                                                                  StartEndDateTimeVisible = value.IsSupported (AppointmentSupportedType.StartEndDateTime);
                                                                                                                  LocationVisible = value.IsSupported (AppointmentSupportedType.Location) && (value.IsEnabled (AppointmentSupportedType.Location) || !string.IsNullOrEmpty (this.Location));
                                                                                                                  MeetingUrlVisible = !string.IsNullOrEmpty(this.MeetingUrl);
                                                                                                                  // A selected reminder option with null minutes
                                                                                                                  // counts as no reminder when deciding whether a
                                                                                                                  // non-editable reminder is still shown.
                                                                                                                  ReminderVisible = value.IsSupported (AppointmentSupportedType.Reminder) && (value.IsEnabled (AppointmentSupportedType.Reminder) || ReminderSelected?.Minutes != null);
                                                                                                                  DescriptionVisible = value.IsSupported (AppointmentSupportedType.Description) && (value.IsEnabled (AppointmentSupportedType.Description) || !string.IsNullOrEmpty (this.Description));
                                                                                                                  // The response buttons simply mirror the two
                                                                                                                  // response enabled flags computed above.
                                                                                                                  ResponseButtonVisible = IsResponseEnabled;
                                                                                                                  ResponseByUrlButtonVisible = IsResponseByUrlEnabled;
                                                                                                                }}

        private bool                                    isTimeVisible;
        public  bool                                    IsTimeVisible         { get => isTimeVisible; set => SetProperty (ref isTimeVisible, value); }

        private bool                                    isShowTimeZoneButtonVisible;
        public  bool                                    IsShowTimeZoneButtonVisible { get => isShowTimeZoneButtonVisible; set => SetProperty (ref isShowTimeZoneButtonVisible, value); }

        private bool                                    isSelectTimeZoneButtonVisible;
        public  bool                                    IsSelectTimeZoneButtonVisible { get => isSelectTimeZoneButtonVisible; set => SetProperty (ref isSelectTimeZoneButtonVisible, value); }

        public AppointmentDetailsVM (IAppointment appointment)
        {
            // A null UniqueModelID marks an appointment that has not been saved yet. IsNew is
            // fixed here and never changes afterwards.
            IsNew = appointment.UniqueModelID == null;
            // Must exist before either path runs, because the IsAllDay setter and the reminder
            // lookups search this list.
            ReminderOptions = TimeSettingVM.GetAppointmentReminderOptions ();
            if (IsNew)
            {
                AddAppointment (appointment);
            }
            else
            {
                EditAppointment (appointment);
            }
        }

        public void AddAppointment (IAppointment a)
        {
            // Time zones come first because later setters (SelectedCalendar, IsAllDay, start and
            // end) rebuild labels and time-zone buttons that read them.
            StartTimeZone = GetTimeZoneVM (a.StartDateTime.TimeZoneId);
            EndTimeZone = GetTimeZoneVM (a.EndDateTime.TimeZoneId);
            Calendars = GetAddNewCalendars ();

            // Starts with no category. The calendar assignment below would also clear it.
            this.AppointmentCategoryID = null;

            if (a.Calendar != null)
            {
                // The source appointment's calendar is kept only if it is among the addable
                // calendars. The category is copied after it because selecting a calendar clears
                // the category.
                SelectedCalendar = Calendars.SingleOrDefault (c => c.CalendarID == a.Calendar.CalendarID);
                this.AppointmentCategoryID = a.AppointmentCategoryID;
            }
            // With no usable calendar: with several calendars, the default-calendar setting is
            // matched by ProviderCalendarID and may still find nothing; with exactly one, that one
            // is used; with none, the calendar stays null and the fallback masks below apply.
            if (SelectedCalendar == null)
            {
                // if more than dallalin
                if (Calendars.Count > 1)
                {
                    // then use default calendar if set
                    var defaultCalendar = ApplicationSettings.Instance.DefaultCalendarID;
                    if (!string.IsNullOrEmpty(defaultCalendar))
                    {
                        SelectedCalendar = Calendars.FirstOrDefault(c => c.Calendar.ProviderCalendarID == defaultCalendar);
                    }
                }
                else if (Calendars.Count == 1)
                {
                    SelectedCalendar = Calendars.First ();
                }
            }

            // The default depends on the source appointment's all-day state and is added to the
            // options first, so the Single lookup below finds it.
            int? reminderMinutesBeforeStart = GetReminderDefault (a.IsAllDay);
            if (!ReminderOptions.Any (ro => ro.Minutes == reminderMinutesBeforeStart))
            {
                ReminderOptions.Add (new TimeSettingVM (reminderMinutesBeforeStart));
                ReminderOptions.Sort ();
            }

            // Set before the dates. Its setter also picks the default reminder and may nudge the
            // still-empty dates, and the assignments that follow overwrite both.
            IsAllDay = a.IsAllDay;
            AppointmentStartDateTimeVM = a.StartDateTime.UnspecifiedDateTime;
            // An all-day end is stored exclusive, so one day is taken off for display. A stored
            // end of D+1 00:00 shows day D, and EndDateTime adds the day back.
            AppointmentEndDateTimeVM = (IsAllDay ? a.EndDateTime.AddDays (-1) : a.EndDateTime).UnspecifiedDateTime;
            Location = a.Location;
            MeetingUrl = a.MeetingUrl;
            ReminderSelected = ReminderOptions.Single(ro => ro.Minutes == reminderMinutesBeforeStart);
            Description = a.Description;
            Url = null;
            RsvpStatus = RsvpType.None;


            // With a calendar, its flags are used. Without one, fixed masks allow the basic fields
            // so the dialog stays usable until a calendar is picked.
            if (SelectedCalendar != null)
            {

                SetNewAppointmentEnabledSupported (SelectedCalendar);
            }
            else
            {
                // The supported mask leaves out CategoryColor and RecurrencePattern. The enabled
                // mask includes CategoryColor but leaves out Emoji, which is added in the call
                // below.
                AppointmentSupportedType AddNewAppointmentSupported = AppointmentSupportedType.Edit |
                                                                      AppointmentSupportedType.Subject |
                                                                      AppointmentSupportedType.StartEndDateTime |
                                                                      AppointmentSupportedType.WholeDay |
                                                                      AppointmentSupportedType.Location |
                                                                      AppointmentSupportedType.Reminder |
                                                                      AppointmentSupportedType.Description |
                                                                      AppointmentSupportedType.Emoji;

                AppointmentSupportedType AddNewAppointmentEnabled   = AppointmentSupportedType.Edit |
                                                                      AppointmentSupportedType.Subject |
                                                                      AppointmentSupportedType.CategoryColor |
                                                                      AppointmentSupportedType.StartEndDateTime |
                                                                      AppointmentSupportedType.WholeDay |
                                                                      AppointmentSupportedType.Location |
                                                                      AppointmentSupportedType.Reminder |
                                                                      AppointmentSupportedType.Description;


                SetSupportedAndEnabled (AddNewAppointmentSupported, AddNewAppointmentEnabled | AppointmentSupportedType.Emoji);
            }

            // Assigned after the flags so that the emoji split sees the final EmojiPickerVisible
            // value.
            Subject = a.Subject;

            IsOccurrence = false;

            // Only a series passes its recurrence data on. Any other type starts with a blank
            // recurrence.
            if (a.RecurrenceType == RecurrenceType.Series)
            {
                Recurrency = new AppointmentRecurrencyVM(this, a);
            }
            else
            {
                Recurrency = new AppointmentRecurrencyVM(this);
            }

            // Rerun once every field is set, because earlier calls ran with partly filled state.
            SetShowTimezoneButtonsVisibility();
        }

        public void EditAppointment (IAppointment a)
        {
            // Stored first so that HasChanges and the respond methods can compare with it and use
            // its ID and Url.
            originalAppointment = a;

            StartTimeZone = GetTimeZoneVM (a.StartDateTime.TimeZoneId);
            EndTimeZone = GetTimeZoneVM (a.EndDateTime.TimeZoneId);
            // Restricted to the appointment's own calendar, so the picker cannot move it. First
            // expects that calendar to be among the accounts' calendars.
            Calendars = GetCalendars ().Where (c => c.CalendarID.Equals(a.Calendar.CalendarID)).ToList();
            SelectedCalendar = Calendars.First ();

            // The appointment's own reminder value is added if it is not a standard option, so an
            // unusual reminder survives editing.
            if (!ReminderOptions.Any (ro => ro.Minutes == a.ReminderMinutesBeforeStart))
            {
                ReminderOptions.Add (new TimeSettingVM (a.ReminderMinutesBeforeStart));
                ReminderOptions.Sort ();
            }

            // The IsAllDay setter selects the default reminder and may move the dates. The
            // reminder and date assignments below replace those values.
            IsAllDay = a.IsAllDay;
            AppointmentStartDateTimeVM = a.StartDateTime.UnspecifiedDateTime;
            AppointmentEndDateTimeVM = (IsAllDay ? a.EndDateTime.AddDays (-1) : a.EndDateTime).UnspecifiedDateTime;
            Location = a.Location;
            MeetingUrl = a.MeetingUrl;
            ReminderSelected = ReminderOptions.Single (ro => ro.Minutes == a.ReminderMinutesBeforeStart);
            Description = a.Description;
            Url = a.Url;
            RsvpStatus = a.RsvpStatus;

            // Set after SelectedCalendar, whose setter cleared the category.
            this.AppointmentCategoryID = a.AppointmentCategoryID;

            // The appointment's own enabled flags replace the new-appointment mask that selecting
            // the calendar applied.
            SetSupportedAndEnabled (a.Calendar.Supported, a.Enabled);
            Subject = a.Subject;

            IsOccurrence = a.RecurrenceType == RecurrenceType.Occurence;

            // Editing always builds the recurrence from the appointment, whatever its recurrence
            // type.
            Recurrency = new AppointmentRecurrencyVM (this, a);

            SetShowTimezoneButtonsVisibility ();
        }

        private TimeZoneVM                              GetTimeZoneVM (short id)
        {
            // An id of 0 maps to the app's current time zone. Any other id is looked up through
            // TimeZoneHelper.
            return id == 0 ? new TimeZoneVM (AppTimeZone.Instance.Current, null) : new TimeZoneVM (TimeZoneHelper.Instance.GetTimeZone (id), null);
        }

        public void OnSelectCategoryColorCommand ()
        {
            // premium feature for category colors
            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
            {
                VMBase.Show(new PurchasePremiumDialogVM());
            }
            else
            {
                // The picker receives the calendar colour, account type and current category. Its
                // callback assigns AppointmentCategoryID, whose setter recolours the background.
                VMBase.Show(new AppointmentColorPickerVM(SelectedCalendar.CalendarColor, SelectedCalendar.AccountType, AppointmentCategoryID, c => this.AppointmentCategoryID = c));
            }
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failure shows a localised warning and returns
        /// null, so callers must treat null as "do not save". The subject check uses Subject, not
        /// FullSubject, so an emoji alone does not count as a subject.
        /// </summary>
        public async Task<SaveAppointmentData> CreateAndValidateAppointmentData ()
        {
            if (SelectedCalendar == null)
            {
                await Alert.ShowWarning (Localizer.GetString ("NoCalendar"));                   return null;
            }
            else if (string.IsNullOrWhiteSpace (Subject))
            {
                await Alert.ShowWarning (Localizer.GetString ("InvalidSubject"));               return null;
            }
            else if (StartDateTime.IsAmbiguousTime ())
            {
                await Alert.ShowWarning (Localizer.GetString ("AmbiguousStartTime"));           return null;
            }
            else if (EndDateTime.IsAmbiguousTime ())
            {
                await Alert.ShowWarning (Localizer.GetString ("AmbiguousEndTime"));             return null;
            }
            else if (StartDateTime.IsInvalidTime ())
            {
                await Alert.ShowWarning (Localizer.GetString ("InvalidStartTime"));            return null;
            }
            else if (EndDateTime.IsInvalidTime ())
            {
                await Alert.ShowWarning (Localizer.GetString ("InvalidEndTime"));              return null;
            }
            else if (StartDateTime.IsUnknownTimeZone ())
            {
                await Alert.ShowWarning (Localizer.GetString ("UnknownTimezone"));              return null;
            }
            else if ((EndDateTime - StartDateTime) <= new TimeSpan (0))
            {
                await Alert.ShowWarning (Localizer.GetString ("InvalidEndDateTime"));           return null;
            }
            else if (IsNew && Recurrency.IsRecurrencyChecked)
            {
                // Every recurrence rule is checked and the failures are collected in one flag, so
                // a single warning covers them all.
                bool valid = true;

                if (Recurrency.TimeSpanNumber < 1)
                {
                    valid = false;
                }

                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Weeks)
                {
                    if (!Recurrency.DayCheckBoxes.Any(cb => cb.IsChecked))
                    {
                        valid = false;
                    }
                }

                // Monthly and yearly patterns need an ordinal-day choice.
                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Months || Recurrency.TimeSpanSelectedItem == TimespanModel.Years)
                {
                    if (Recurrency.OrdinalDayComboSelectedItem == null)
                    {
                        valid = false;
                    }
                }

                if (Recurrency.RecurrencyEndSelectedItem == RecurrencyEndModel.AfterXInstances && Recurrency.NumberOfRepititions < 1)
                {
                    valid = false;
                }

                if (!valid)
                {
                    await Alert.ShowWarning(Localizer.GetString("InvalidRecurrenceData"));
                    return null;
                }

                // A yearly pattern with an interval other than 1 needs the calendar to support
                // RecurrencePatternMultipleYears.
                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Years && Recurrency.TimeSpanNumber != 1 && !SelectedCalendar.Calendar.Supported.HasFlag (AppointmentSupportedType.RecurrencePatternMultipleYears))
                {
                    await Alert.ShowWarning(Localizer.GetString("InvalidYearPatternExchange"));
                    return null;
                }
            }
             
            // UniqueModelID is null for new appointments. The subject is FullSubject, so the emoji
            // prefix is saved.
            var saveAppointmentData = new SaveAppointmentData ()
                                      {
                                          UniqueModelID             = originalAppointment?.UniqueModelID,
                                          Calendar                  = SelectedCalendar.Calendar,
                                          Subject                   = FullSubject,
                                          StartDateTime             = StartDateTime,
                                          EndDateTime               = EndDateTime,
                                          IsAllDay                  = IsAllDay,
                                          Location                  = Location,
                                          Description               = Description,
                                          ReminderMinutesBeforeStart= ReminderSelected.Minutes,
                                          AppointmentCategoryID     = AppointmentCategoryID,
                                          Url                       = Url,
                                      };

            // Recurrency fills in the recurrence part. The correction below must follow because it
            // reads RecurrenceInfo.
            Recurrency.SetRecurrenceData (saveAppointmentData);
            CorrectPatternStartDateTime (saveAppointmentData);

            if (Recurrency.IsRecurrencyChecked && Recurrency.RecurrencyEndSelectedItem == RecurrencyEndModel.OnDate)
            {
                // The recurrence end date is read in the start's time zone. By this point a new
                // appointment's start may already have been moved to the pattern start.
                var recurEndDt = new TZDateTime (Recurrency.EndDate, saveAppointmentData.StartDateTime.TimeZoneId);
                if (saveAppointmentData.StartDateTime > recurEndDt)
                {
                    await Alert.ShowWarning(Localizer.GetString("InvalidRecurrenceData"));
                    return null;
                }
            }

            return saveAppointmentData;
        }

        /// <summary>
        /// Applies only to new recurring appointments. When the pattern's start differs from the
        /// entered start, the view model's start is moved, and its setter shifts the end by the
        /// same amount. If the pattern reports a start two days later, both start and end move two
        /// days.
        /// </summary>
        private void                                    CorrectPatternStartDateTime (SaveAppointmentData saveAppointmentData)
        {
            if (IsNew && saveAppointmentData.RecurrenceInfo != null)
            {
                var patternStart = saveAppointmentData.RecurrenceInfo.Pattern.GetPatternStartDateTime (this.StartDateTime);
                if (saveAppointmentData.StartDateTime != patternStart)
                {
                    this.AppointmentStartDateTimeVM     = patternStart.UnspecifiedDateTime;
                    // Reread from the recomputed properties so the save data matches the moved
                    // start and end.
                    saveAppointmentData.StartDateTime   = StartDateTime;
                    saveAppointmentData.EndDateTime     = EndDateTime;
                }
            }
        }

        private static List<CalendarVM> GetCalendars()
        {
            var query = new GetCalendarAccountsQuery ();
            // Synchronous mediator query. Each account's calendars are then flattened into
            // CalendarVMs paired with their account.
            var calendarAccounts = Mediator.Send<GetCalendarAccountsQuery, List<ICalendarAccount>> (query);
            return calendarAccounts.SelectMany (a => a.GetCalendars (), (a, c) => new CalendarVM (a, c)).ToList ();
        }

        public bool HasChanges ()
        {
            if (originalAppointment == null) // new appointment -> changed if subject is nonempty
            {
                // A new appointment counts as changed once it has a non-empty subject, the emoji
                // included.
                return !string.IsNullOrEmpty (this.FullSubject);
            }

            // Each field is compared with the original. The description counts only while it is
            // editable, because && binds tighter than ||.
            return  originalAppointment.AppointmentCategoryID   != this.AppointmentCategoryID ||
                    originalAppointment.IsAllDay                != this.IsAllDay ||
                    originalAppointment.StartDateTime           != this.StartDateTime ||
                    originalAppointment.EndDateTime             != this.EndDateTime ||
                    originalAppointment.Location                != this.Location ||
                    HasChangedMultiLine(originalAppointment.Description, this.Description) && this.IsDescriptionEnabled ||
                    originalAppointment.ReminderMinutesBeforeStart != this.ReminderSelected.Minutes ||
                    originalAppointment.Subject                 != this.FullSubject;

        }

        private bool HasChangedMultiLine(string strA, string strB)
        {
            // Only CRLF is turned into LF, so "a\r\nb" and "a\nb" are equal. Null stays null, so
            // null and "" still differ.
            strA = strA?.Replace("\r\n", "\n");
            strB = strB?.Replace("\r\n", "\n");
            return strA != strB;
        }

        public static List <CalendarVM> GetAddNewCalendars(bool excludeFiltered = true)
        {
            // Keeps only calendars that allow adding and are displayed.
            return GetCalendars ().Where (c => c.Calendar.IsAddAllowed && c.Calendar.Display).ToList ();
        }

        private int?                                    GetReminderDefault(bool isWholeDay)
        {
            if (isWholeDay)
            {
                // Both defaults come from application settings and may be null.
                return ApplicationSettings.Instance.DefaultWholeDayAppointmentReminderInMinutes;
            }
            else
            {
                return ApplicationSettings.Instance.DefaultAppointmentReminderInMinutes;
            }
        }

        public void OnRespondCommand(RsvpType rsvpType)
        {
            // Only Accept, Tentative and Decline go through. Any other value is ignored.
            if (rsvpType == RsvpType.Accept || rsvpType == RsvpType.Tentative || rsvpType == RsvpType.Decline)
            {
                RespondToInvitation(rsvpType);
            }
        }

        private void RespondToInvitation(RsvpType response)
        {
            // A URL response takes precedence when both kinds are enabled. When neither is enabled
            // nothing happens and the dialog stays open.
            if (IsResponseByUrlEnabled)
            {
                RespondByUrl();
            }
            else if (IsResponseEnabled)
            {
                // Sends the reply for the original appointment's ID and then closes the dialog.
                Mediator.Send(new SetAppointmentReplyStatusCommand()
                {
                    UniqueModelID = originalAppointment.UniqueModelID,
                    RsvpType = response
                });
                CloseDialog();
            }
        }

        private async void RespondByUrl()
        {
            try
            {
                // The dialog closes only after the info message is dismissed and the URL is
                // opened. Async void, so failures go to the fatal handler.
                await Alert.ShowInfo(Localizer.GetString("msgRespondByUrl"));
                OpenUrl(originalAppointment.Url);
                CloseDialog();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Button 1 offers to reveal the time-zone selectors and button 2 is the selectors
        /// themselves. They are never shown together. All-day hides both. Once button 2 is visible
        /// it stays until all-day is turned on.
        /// </summary>
        private void SetShowTimezoneButtonsVisibility()
        {
            bool isButton2Visible = false;
            bool isButton1Visible = false;
            if (!this.IsAllDay)
            {
                if (this.IsSelectTimeZoneButtonVisible)
                {
                    isButton2Visible = true;
                }
                else
                {
                    // The selectors appear when either zone differs from the app's current zone or
                    // its default zone. Example: current and default are both zone A; start and
                    // end in A show button 1 only, and an end in zone B shows the selectors.
                    if (this.StartTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.CurrentId   ||
                        this.StartTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.DefaultTimeZone.DallaLinId ||
                        this.EndTimeZone.TimeZone.DallaLinId   != AppTimeZone.Instance.CurrentId   ||
                        this.EndTimeZone.TimeZone.DallaLinId   != AppTimeZone.Instance.DefaultTimeZone.DallaLinId)
                    {
                        isButton2Visible = true;
                    }
                    else
                    {
                        isButton2Visible = false;
                    }
                    
                    // Button 1 also needs start and end to be editable.
                    isButton1Visible = IsStartEndDateTimeEnabled && !isButton2Visible;
                }
            }

            this.IsShowTimeZoneButtonVisible    = isButton1Visible;
            this.IsSelectTimeZoneButtonVisible  = isButton2Visible;
        }

        public void OnEmojiCommand()
        {
             // The callback only replaces SubjectEmoji. The subject text is left as it is.
             VMBase.Show (new FavoriteEmojiPickerVM(newValue => this.SubjectEmoji = newValue));
        }

        public void OnSelectStartTimeZoneCommand()
        {
            VMBase.Show (new SelectTimeZoneDialogVM (StartTimeZone, tz => {
                // Whether the zones matched is checked before the start is replaced, so an end
                // that matched follows the new start and an end that differed is kept.
                var isSame = StartTimeZone.TimeZone.DallaLinId == EndTimeZone.TimeZone.DallaLinId;
                StartTimeZone = tz;
                if (isSame)
                {
                    EndTimeZone = tz;
                }
            }));
        }

        public void OnSelectEndTimeZoneCommand()
        {
            VMBase.Show (new SelectTimeZoneDialogVM (EndTimeZone, tz => {
                EndTimeZone = tz;
            }));
        }

        public void OnTimezoneButtonCommand()
        {
            // Set first so the recalculation keeps the selectors and hides button 1.
            this.IsSelectTimeZoneButtonVisible = true;
            SetShowTimezoneButtonsVisibility();
        }

        public void OnLocationCommand()
        {
            if (string.IsNullOrWhiteSpace(Location))
                return;
            // A blank location does nothing. Any other location needs the premium licence and
            // otherwise opens the purchase dialog.
            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
            {
                VMBase.Show(new PurchasePremiumDialogVM());
                return;
            }
            if (Uri.IsWellFormedUriString(Location, UriKind.Absolute))
            {
                var newLocation = Location;

                // The lower-cased copy is used only to test the prefix. Each rewrite replaces the
                // leading letters of the original Location, and the later check writes last; a
                // location beginning "HTTP:" becomes "http:".
                var lowerCaseLocation = Location.ToLower();
                if (lowerCaseLocation.StartsWith("https"))
                {
                    newLocation = "https" + Location.Substring("https".Length);
                }
                if (lowerCaseLocation.StartsWith("http"))
                {
                    newLocation = "http" + Location.Substring("http".Length);
                }

                OpenUrl(newLocation);
            }
            else
            {
                // Text that is not an absolute URI is shown in LocationVM instead of being opened.
                VMBase.Show(new LocationVM(this.Location));
            }
        }

        public void OnMeetingUrlCommand()
        {
            if (string.IsNullOrWhiteSpace(MeetingUrl))
                return;
            // Opens the meeting URL as stored, without the premium check that the location command
            // applies.
            OpenUrl(MeetingUrl);
        }
    }
}
