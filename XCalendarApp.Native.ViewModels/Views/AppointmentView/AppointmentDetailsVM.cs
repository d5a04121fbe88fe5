/*
 * View model behind the add and edit appointment dialog. The constructor checks whether the
 * appointment has a model ID, then AddAppointment or EditAppointment copies its fields into
 * bindable properties and works out which fields are enabled and visible from the calendar's
 * supported flags. Property setters cascade: choosing a calendar resets the category and
 * recomputes flags, colors and time zone buttons, and moving the start shifts the end so the
 * duration stays the same. Before saving, CreateAndValidateAppointmentData checks the input and
 * warns on the first problem, or else builds a SaveAppointmentData and aligns a new recurring
 * appointment's start to its pattern. Commands open pickers, a location or meeting link, and send
 * invitation responses.
 */
using BraneLin.Licenses;
using NeoSmart.Unicode;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.ApplicationThemes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.Themes;
using XWebBrowser = XCalendarApp.Common.Web.WebBrowser;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class AppointmentDetailsVM : DialogVMBase
    {
        /// <summary>
        /// True when the appointment given to the constructor had no UniqueModelID. It decides
        /// whether the calendar can be changed, whether recurrence form checks run, and whether the
        /// start is corrected to the recurrence pattern.
        /// </summary>
        public bool IsNew { get; private set; }

        #region Calendar
        public List<CalendarVM> Calendars { get; private set; }
        /// <summary>
        /// Set only by EditAppointment, so it stays null for a new appointment. HasChanges, the
        /// response commands and the UniqueModelID written on save all read it.
        /// </summary>
        private IAppointment originalAppointment;

        /// <summary>
        /// Raised with the new start on every assignment of AppointmentStartDateTimeVM, even when
        /// the value is unchanged, and only after the end has been shifted.
        /// </summary>
        public event Action<DateTime> StartDateChanged;
        /// <summary>
        /// Raised only when SelectedCalendar really changes, after the category, flags, colors and
        /// time zone buttons have been updated.
        /// </summary>
        public event Action CalendarChanged;

        private CalendarVM selectedCalendar;
        public CalendarVM SelectedCalendar
        {
            get => selectedCalendar;
            set
            {
                // The cascade runs only when SetProperty reports a change. The category is cleared
                // on every change, so a caller that wants to keep one must assign it after the
                // calendar, as AddAppointment and EditAppointment do.
                // SetShowTimezoneButtonsVisibility reads both time zones, so they must be set
                // before a calendar is chosen.
                if (this.SetProperty(ref selectedCalendar, value))
                {
                    this.AppointmentCategoryID = null;
                    this.SetNewAppointmentEnabledSupported(value);
                    this.SetAppointmentBackgroundColor();
                    this.SetShowTimezoneButtonsVisibility();
                    this.CalendarChanged?.Invoke();
                }
            }
        }

        #endregion

        #region Subject

        /// <summary>
        /// Leading emoji of the subject, held apart from Subject and joined back to it only by
        /// FullSubject.
        /// </summary>
        private string subjectEmoji;
        public string SubjectEmoji
        {
            get => subjectEmoji;
            set => this.SetProperty(ref subjectEmoji, value);
        }

        /// <summary>
        /// Text that is saved and compared. When an emoji is set and the picker is visible, this is
        /// the emoji, a space and the subject; otherwise it is the subject alone. For example, an
        /// emoji plus "Lunch" gives the emoji, one space, then "Lunch".
        /// </summary>
        public string FullSubject
        {
            get
            {
                if (!string.IsNullOrEmpty(SubjectEmoji) && EmojiPickerVisible)
                {
                    return subjectEmoji + " " + Subject;
                }
                return Subject;
            }
        }

        private string _subject;
        public string Subject
        {
            get => _subject;
            private set
            {
                // Null becomes an empty string, so Subject is never null once it has been
                // assigned.
                value = value ?? "";

                // The split happens only with emojis enabled and the picker visible. If the text
                // before the first space passes Emoji.IsEmoji, that part goes to SubjectEmoji and
                // the rest to the subject, so an emoji, a space and "Lunch" store "Lunch". In
                // every other case the whole text is stored and SubjectEmoji keeps its earlier
                // value.
                if (ApplicationSettings.Instance.EnableEmojis && EmojiPickerVisible)
                {
                    // Only the first space counts. "Team sync" is kept whole because "Team" is not
                    // an emoji, and at most one leading token is split off.
                    var idx = value.IndexOf(" ");
                    if (idx >= 0)
                    {
                        var emoji = value.Substring(0, idx);
                        var newValue = value.Substring(idx + 1);
                        if (Emoji.IsEmoji(emoji, 1))
                        {
                            SubjectEmoji = emoji;
                            _subject = newValue;
                            return;
                        }
                    }
                }
                _subject = value;
            }
        }

        private List<string> subjectSuggestions = new List<string>();

        public List<string> SubjectSuggestions
        {
            get => subjectSuggestions;
            private set => this.SetProperty(ref subjectSuggestions, value);
        }

        /// <summary>
        /// Nothing can await an async void method. Every exception, including one from the
        /// suggestion lookup, therefore goes to the global handler here instead of reaching the
        /// caller. The subject is stored before the lookup, so it is already current while
        /// suggestions are pending.
        /// </summary>
        public async void SetSubject(string newText)
        {
            try
            {
                Subject = newText;
                // Empty text, or suggestions switched off in settings, clears the list without any
                // lookup.
                if (newText.Length == 0 || !ApplicationSettings.Instance.Suggestions)
                {
                    SubjectSuggestions = new List<string>();
                    return;
                }
                SubjectSuggestions = await CalendarApplication.Instance.GetSubjectSuggestions(newText);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        #endregion

        public string Description { get; set; }

        #region Location

        private string location;
        public string Location
        {
            get => location;
            // Setting the location also controls the button that opens it. ButtonLocationVisible
            // is true only when the text has at least one non-whitespace character.
            private set
            {
                location = value;
                this.ButtonLocationVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        private string meetingUrl;
        public string MeetingUrl
        {
            get => meetingUrl;
            // Same rule as Location: the meeting link button shows only for non-blank text.
            private set
            {
                meetingUrl = value;
                this.ButtonMeetingUrlVisible = !string.IsNullOrWhiteSpace(value);
            }
        }

        private List<string> locationSuggestions = new List<string>();

        public List<string> LocationSuggestions
        {
            get => locationSuggestions;
            private set => this.SetProperty(ref locationSuggestions, value);
        }

        /// <summary>
        /// Same flow as SetSubject, but for the location field and with its own suggestion source.
        /// </summary>
        public async void SetLocation(string newText)
        {
            try
            {
                Location = newText;
                if (newText.Length == 0 || !ApplicationSettings.Instance.Suggestions)
                {
                    LocationSuggestions = new List<string>();
                    return;
                }
                LocationSuggestions = await CalendarApplication.Instance.GetLocationSuggestions(newText);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
        #endregion

        #region response
        public string Url { get; set; }

        /// <summary>
        /// Unknown for new appointments; copied from the appointment when editing.
        /// </summary>
        public RsvpType RsvpStatus { get; private set; }

        #endregion

        #region StartEndDateTime

        private DateTime appointmentStartDateTimeVM;
        public DateTime AppointmentStartDateTimeVM
        {
            get => appointmentStartDateTimeVM;
            set
            {
                // The difference is taken before the field is overwritten, and the end is moved by
                // it so the duration is kept. Example: start 09:00 and end 10:00, then start set
                // to 11:00, gives a difference of 2 hours and an end of 12:00. A caller that sets
                // both values must set the start first, or the end it set would be shifted.
                var diffrence = value - appointmentStartDateTimeVM;
                this.SetProperty(ref appointmentStartDateTimeVM, value, nameof(AppointmentStartDateTimeVM));
                // Refreshes the start's local labels. The end's labels are refreshed by the end
                // setter on the next line.
                SetLocalStartDateTime();
                // On the very first assignment both fields still hold DateTime.MinValue. The
                // difference then equals the new value, so the end becomes equal to the start
                // until it is set on its own.
                AppointmentEndDateTimeVM = AppointmentEndDateTimeVM + diffrence;
                this.StartDateChanged?.Invoke(value);

            }
        }

        private DateTime appointmentEndDateTimeVM;
        public DateTime AppointmentEndDateTimeVM
        {
            get => appointmentEndDateTimeVM;
            set
            {
                // Setting the end changes nothing except its local labels. An end before the start
                // is therefore accepted here and only rejected when the data is validated on save.
                this.SetProperty(ref appointmentEndDateTimeVM, value, nameof(AppointmentEndDateTimeVM));
                SetLocalEndDateTime();
            }
        }


        private TimeZoneVM startTimeZone;
        public TimeZoneVM StartTimeZone
        {
            get => startTimeZone;
            set
            {
                // Changing a zone only refreshes that side's local labels. The date and time shown
                // in the editor stay the same, so the same clock time now means a different
                // instant.
                this.SetProperty(ref startTimeZone, value);
                SetLocalStartDateTime();
            }
        }
        private TimeZoneVM endTimeZone;
        public TimeZoneVM EndTimeZone
        {
            get => endTimeZone;
            set
            {
                this.SetProperty(ref endTimeZone, value);
                SetLocalEndDateTime();
            }
        }

        #region LocalStart/EndDatetime

        private string localStartDate;
        public string LocalStartDate
        {
            get => localStartDate;
            private set => this.SetProperty(ref localStartDate, value);
        }

        private string localStartTime;
        public string LocalStartTime
        {
            get => localStartTime;
            private set => this.SetProperty(ref localStartTime, value);
        }

        private string localEndDate;
        public string LocalEndDate
        {
            get => localEndDate;
            private set => this.SetProperty(ref localEndDate, value);
        }

        private string localEndTime;
        public string LocalEndTime
        {
            get => localEndTime;
            private set => this.SetProperty(ref localEndTime, value);
        }

        /// <summary>
        /// Rebuilds the start's local date label and time text from StartDateTime, which already
        /// applies the all-day rule and the selected zone.
        /// </summary>
        private void SetLocalStartDateTime()
        {
            LocalStartDate = SetLocalDate(StartDateTime);
            LocalStartTime = SetLocalTime(StartDateTime);
        }

        private void SetLocalEndDateTime()
        {
            LocalEndDate = SetLocalDate(EndDateTime);
            LocalEndTime = SetLocalTime(EndDateTime);
        }

        /// <summary>
        /// Returns the localized local-time label. The converted date in "MMM d" form is appended
        /// in parentheses only when converting to the app's zone lands on another day. For example,
        /// 01:00 in a zone ahead of the app's zone can convert to the previous day, which is then
        /// added. Invalid times and unknown zones get the plain label.
        /// </summary>
        private string SetLocalDate(TZDateTime tzDateTime)
        {
            var currentDate = Localizer.GetString("lblLocalTime");
            if (tzDateTime.IsValidTime() && !tzDateTime.IsUnknownTimeZone())
            {
                var localDateTime = tzDateTime.ToAppDateTime();
                if (localDateTime.Day != tzDateTime.Day)
                {
                    currentDate += " (" + localDateTime.ToString("MMM d") + ")";
                }
            }
            return currentDate;
        }

        /// <summary>
        /// Returns "-" when the time can't be placed in the app's zone. Otherwise it converts to
        /// the app's zone and formats only the time of day.
        /// </summary>
        private string SetLocalTime(TZDateTime tzDateTime)
        {
            if (!tzDateTime.IsValidTime() || tzDateTime.IsUnknownTimeZone())
            {
                return "-";
            }
            return tzDateTime.ToAppDateTime().DateTime.ToTimeFormat();
        }


        #endregion

        /// <summary>
        /// Resulting startdatetime when appointments created (not informative)
        /// </summary>
        public TZDateTime StartDateTime
        {
            // For all-day, the time of day and the selected zone are ignored: the start date is
            // used at midnight, with 0 as the last constructor argument. Otherwise the editor's
            // clock value is paired with the start zone's id.
            get
            {
                if (IsAllDay)
                {
                    return new TZDateTime(
                        appointmentStartDateTimeVM.Year,
                        appointmentStartDateTimeVM.Month,
                        appointmentStartDateTimeVM.Day,
                        0, 0, 0,
                        0);
                }
                else
                    return new TZDateTime(
                        appointmentStartDateTimeVM,
                        StartTimeZone.TimeZone.DallaLinId);
            }
        }

        /// <summary>
        /// Resulting enddatetime when appointments created (not informative)
        /// </summary>
        public TZDateTime EndDateTime
        {
            get
            {
                // The all-day end is exclusive. It is the last day shown in the editor plus one
                // day, so a one-day event ends at the following midnight. AddAppointment and
                // EditAppointment take the day off again when loading.
                if (IsAllDay)
                {
                    var start = new TZDateTime(
                        appointmentEndDateTimeVM.Year,
                        appointmentEndDateTimeVM.Month,
                        appointmentEndDateTimeVM.Day,
                        0, 0, 0,
                        0);
                    return start.AddDays(1); // add one day to define End of one day
                }
                else
                    return new TZDateTime(
                        appointmentEndDateTimeVM,
                        EndTimeZone.TimeZone.DallaLinId);
            }
        }

        public bool IsAllDay
        {
            get => isAllDay;
            // The whole body runs on every assignment, even when the value is unchanged. It hides
            // the time pickers for all-day and recomputes the time zone buttons.
            set
            {
                this.SetProperty(ref isAllDay, value, nameof(IsAllDay));
                // If no reminder option has the default minutes for the new all-day value, the
                // current selection is kept. Otherwise it overwrites any reminder the user picked earlier.
                ReminderSelected = ReminderOptions.FirstOrDefault(ro => ro.Minutes == GetReminderDefault(value)) ?? ReminderSelected;
                IsTimeVisible = !value;
                this.SetShowTimezoneButtonsVisibility();
                // Switching to timed while start and end are the same midnight gives a midday
                // slot. Moving the start by 12 hours also moves the end to 12:00 through the start
                // setter, and the end then gets one more hour, so the result is 12:00 to 13:00.
                if (!value && appointmentStartDateTimeVM.Date == appointmentStartDateTimeVM && appointmentStartDateTimeVM == appointmentEndDateTimeVM)
                {
                    AppointmentStartDateTimeVM = appointmentStartDateTimeVM.AddHours(12);
                    AppointmentEndDateTimeVM = appointmentEndDateTimeVM.AddHours(1);
                }
            }
        }


        #endregion

        #region Category
        public int? AppointmentCategoryID
        {
            get => appointmentCategoryID;
            set
            {
                this.SetProperty(ref appointmentCategoryID, value, nameof(AppointmentCategoryID));
                // With no category, the category color is white, while the background falls back
                // to the calendar's color or the theme color.
                AppointmentCategoryColor = value.HasValue
                    ? CategoryColors.GetColor(value.Value)
                    : XColors.White;
                this.SetAppointmentBackgroundColor();
            }
        }

        public XColor AppointmentBackgroundColor
        {
            get => appointmentBackgroundColor;
            set => this.SetProperty(ref appointmentBackgroundColor, value);
        }
        public XColor AppointmentCategoryColor
        {
            get => appointmentCategoryColor;
            protected set => this.SetProperty(ref appointmentCategoryColor, value);
        }


        #endregion

        /// <summary>
        /// Reminder choices for the picker. AddAppointment and EditAppointment add any missing
        /// value and sort the list, so the reminder they select is always present.
        /// </summary>
        public List<TimeSettingVM> ReminderOptions { get; private set; }

        private TimeSettingVM reminderSelected;
        public TimeSettingVM ReminderSelected
        {
            get => reminderSelected;
            set => this.SetProperty(ref reminderSelected, value);
        }

        #region appointment background color

        /// <summary>
        /// Background color priority: the category color first, then the selected calendar's color,
        /// then a theme default when neither exists.
        /// </summary>
        private void SetAppointmentBackgroundColor()
        {
            var categoryId = this.AppointmentCategoryID;
            if (categoryId != null)
            {
                AppointmentBackgroundColor = CategoryColors.GetColor((int)categoryId);
            }
            else if (SelectedCalendar != null)
            {
                AppointmentBackgroundColor = SelectedCalendar.CalendarColor;
            }
            else
            {
                AppointmentBackgroundColor = GetNewAppointmentBackgroundColor();
            }
        }

        /// <summary>
        /// BackgroundColor for appointment dialog page (add new and edit appointment).
        /// </summary>
        /// <returns></returns>
        private XColor GetNewAppointmentBackgroundColor()
        {
            // Light and Dark pick their color directly. System, or any other theme value, asks the
            // platform service for the current system theme, and anything other than Dark gives
            // the light-theme color.
            switch (ThemeController.Instance.ApplicationThemeType)
            {
                case ApplicationThemeType.Light:
                    return XColors.DallaLinBlue;
                case ApplicationThemeType.Dark:
                    return XColors.DallaLinBlueForDarkMode;
                case ApplicationThemeType.System:
                default:
                    var systemTheme = XDependencyService.Get<IXApplicationThemes>()
                        .GetCurrentSystemTheme();
                    if (systemTheme == ApplicationThemeType.Dark)
                        return XColors.DallaLinBlueForDarkMode;
                    else
                        return XColors.DallaLinBlue;
            }
        }

        #endregion

        /// <summary>
        /// True only when editing an appointment whose recurrence type is Occurrence. New
        /// appointments are never occurrences.
        /// </summary>
        public bool IsOccurrence { get; private set; }

        #region Recurrence

        /// <summary>
        /// Created by AddAppointment or EditAppointment. CreateAndValidateAppointmentData reads its
        /// fields and has it write the recurrence data into the save record.
        /// </summary>
        public AppointmentRecurrencyVM Recurrency { get; set; }
        #endregion

        #region Visibility Elements
        /// <summary>
        /// Visibility flags for the view. Apart from the button and time flags, they are recomputed
        /// together in the SupportedAndEnabled setter.
        /// </summary>
        public bool ReadOnlyReasonVisible
        {
            get => readOnlyReasonVisible;
            set => this.SetProperty(ref readOnlyReasonVisible, value);
        }
        private bool readOnlyReasonVisible;

        public bool EmojiPickerVisible
        {
            get => emojiPickerVisible;
            set => this.SetProperty(ref emojiPickerVisible, value);
        }
        private bool emojiPickerVisible;

        public bool SubjectVisible
        {
            get => subjectVisible;
            set => this.SetProperty(ref subjectVisible, value);
        }
        private bool subjectVisible;

        public bool AllDayVisible
        {
            get => allDayVisible;
            set => this.SetProperty(ref allDayVisible, value);
        }
        private bool allDayVisible;

        public bool CategoryColorVisible
        {
            get => categoryColorVisible;
            set => this.SetProperty(ref categoryColorVisible, value);
        }
        private bool categoryColorVisible;

        public bool StartEndDateTimeVisible
        {
            get => startEndDateTimeVisible;
            set => this.SetProperty(ref startEndDateTimeVisible, value);
        }
        private bool startEndDateTimeVisible;

        public bool LocationVisible
        {
            get => locationVisible;
            set => this.SetProperty(ref locationVisible, value);
        }
        private bool locationVisible;

        public bool MeetingUrlVisible
        {
            get => meetingUrlVisible;
            set => this.SetProperty(ref meetingUrlVisible, value);
        }
        private bool meetingUrlVisible;

        public bool ReminderVisible
        {
            get => reminderVisible;
            set => this.SetProperty(ref reminderVisible, value);
        }
        private bool reminderVisible;

        public bool DescriptionVisible
        {
            get => descriptionVisible;
            set => this.SetProperty(ref descriptionVisible, value);
        }
        private bool descriptionVisible;

        public bool ResponseButtonVisible
        {
            get => responseButtonVisible;
            set => this.SetProperty(ref responseButtonVisible, value);
        }
        private bool responseButtonVisible;

        public bool ResponseByUrlButtonVisible
        {
            get => responseByUrlButtonVisible;
            set => this.SetProperty(ref responseByUrlButtonVisible, value);
        }
        private bool responseByUrlButtonVisible;

        public bool ButtonLocationVisible
        {
            get => buttonLocationVisible;
            set => this.SetProperty(ref buttonLocationVisible, value);
        }
        private bool buttonLocationVisible;

        public bool ButtonMeetingUrlVisible
        {
            get => buttonMeetingUrlVisible;
            set => this.SetProperty(ref buttonMeetingUrlVisible, value);
        }
        private bool buttonMeetingUrlVisible;

        public bool IsTimeVisible
        {
            get => isTimeVisible;
            set => this.SetProperty(ref isTimeVisible, value);
        }
        private bool isTimeVisible;

        #endregion

        #region Properties Enable

        /// <summary>
        /// Enabled flags for the editable fields, all recomputed in the SupportedAndEnabled setter.
        /// </summary>
        public bool isSubjectEnabled;
        public bool IsSubjectEnabled
        {
            get => isSubjectEnabled;
            set => this.SetProperty(ref isSubjectEnabled, value);
        }

        public bool isCalendarEnabled;
        public bool IsCalendarEnabled
        {
            get => isCalendarEnabled;
            set => this.SetProperty(ref isCalendarEnabled, value);
        }

        public bool isAllDayEnabled;
        public bool IsAllDayEnabled
        {
            get => isAllDayEnabled;
            set => this.SetProperty(ref isAllDayEnabled, value);
        }

        public bool isCategoryColorEnabled;
        public bool IsCategoryColorEnabled
        {
            get => isCategoryColorEnabled;
            set => this.SetProperty(ref isCategoryColorEnabled, value);
        }

        public bool isStartEndDateTimeEnabled;
        public bool IsStartEndDateTimeEnabled
        {
            get => isStartEndDateTimeEnabled;
            set => this.SetProperty(ref isStartEndDateTimeEnabled, value);
        }

        public bool isRecurrencyEnabled;
        public bool IsRecurrencyEnabled
        {
            get => isRecurrencyEnabled;
            set => this.SetProperty(ref isRecurrencyEnabled, value);
        }

        public bool isLocationEnabled;
        public bool IsLocationEnabled
        {
            get => isLocationEnabled;
            set => this.SetProperty(ref isLocationEnabled, value);
        }

        public bool isMeetingUrlEnabled;
        public bool IsMeetingUrlEnabled
        {
            get => isMeetingUrlEnabled;
            set => this.SetProperty(ref isMeetingUrlEnabled, value);
        }

        public bool isReminderEnabled;
        public bool IsReminderEnabled
        {
            get => isReminderEnabled;
            set => this.SetProperty(ref isReminderEnabled, value);
        }

        public bool isDescriptionEnabled;
        public bool IsDescriptionEnabled
        {
            get => isDescriptionEnabled;
            set => this.SetProperty(ref isDescriptionEnabled, value);
        }

        public bool isInviteesEnabled;
        public bool IsInviteesEnabled
        {
            get => isInviteesEnabled;
            set => this.SetProperty(ref isInviteesEnabled, value);
        }

        public bool isResponseEnabled;
        public bool IsResponseEnabled
        {
            get => isResponseEnabled;
            set => this.SetProperty(ref isResponseEnabled, value);
        }

        public bool isResponseByUrlEnabled;
        public bool IsResponseByUrlEnabled
        {
            get => isResponseByUrlEnabled;
            set => this.SetProperty(ref isResponseByUrlEnabled, value);
        }

        /// <summary>
        /// Supported features come from the chosen calendar. The enabled set is the mask for new
        /// appointments plus category color, recurrence, invitees and the emoji picker.
        /// EditAppointment later replaces this with the appointment's own enabled flags.
        /// </summary>
        private void SetNewAppointmentEnabledSupported(CalendarVM calendar)
        {
            AppointmentSupportedType enabled = AppointmentSupportedType.AllForNewAppointments
                | AppointmentSupportedType.CategoryColor
                | AppointmentSupportedType.Recurrence
                | AppointmentSupportedType.Invitees
                | AppointmentSupportedType.EmojiPicker;
            SetSupportedAndEnabled(calendar.Calendar.Supported, enabled);
        }

        /// <summary>
        /// Wraps both masks and assigns them through the property, so every enabled and visible
        /// flag is recomputed in one step.
        /// </summary>
        private void SetSupportedAndEnabled(AppointmentSupportedType supported, AppointmentSupportedType enabled)
        {
            var supportedAndEnabled = new SupportedAndEnabled(supported, enabled);
            this.SupportedAndEnabled = supportedAndEnabled;
        }

        private SupportedAndEnabled supportedAndEnabled;
        public SupportedAndEnabled SupportedAndEnabled
        {
            get => supportedAndEnabled;
            set
            {
                // The flags below are recomputed even when SetProperty finds the value unchanged.
                this.SetProperty(ref supportedAndEnabled, value);

                // Left appointment element enabled
                IsSubjectEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Subject);
                // Whether the calendar can be changed depends only on IsNew, not on the masks, so
                // an existing appointment stays in its calendar.
                IsCalendarEnabled = IsNew;
                IsAllDayEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.AllDay);
                IsCategoryColorEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.CategoryColor);
                IsStartEndDateTimeEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.StartEndDateTime);
                IsRecurrencyEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Recurrence);
                IsLocationEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Location);
                // The meeting URL is never editable here; it can only be opened.
                IsMeetingUrlEnabled = false;
                IsReminderEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Reminder);
                IsDescriptionEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Description);
                IsInviteesEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Invitees);
                IsResponseEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.Response);
                IsResponseByUrlEnabled = supportedAndEnabled.IsEnabled(AppointmentSupportedType.ResponseByUrl);

                // Right appointment element visibility
                EmojiPickerVisible = supportedAndEnabled.IsEnabled(AppointmentSupportedType.EmojiPicker) && ApplicationSettings.Instance.EnableEmojis;
                SubjectVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.Subject);
                AllDayVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.AllDay) && supportedAndEnabled.IsEnabled(AppointmentSupportedType.AllDay);
                // The category color row depends only on a calendar being selected, not on the
                // masks.
                CategoryColorVisible = SelectedCalendar != null;
                StartEndDateTimeVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.StartEndDateTime);
                // A field that is supported but disabled is still shown when it already holds a
                // value, so read-only data stays visible; an unsupported field is hidden. These
                // checks read Location, ReminderSelected and Description, which is why the load
                // methods assign those before calling SetSupportedAndEnabled.
                LocationVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.Location) && (supportedAndEnabled.IsEnabled(AppointmentSupportedType.Location) || !string.IsNullOrEmpty(this.Location));
                MeetingUrlVisible = !string.IsNullOrEmpty(this.MeetingUrl);
                ReminderVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.Reminder) && (supportedAndEnabled.IsEnabled(AppointmentSupportedType.Reminder) || this.ReminderSelected?.Minutes != null);
                DescriptionVisible = supportedAndEnabled.IsSupported(AppointmentSupportedType.Description) && (supportedAndEnabled.IsEnabled(AppointmentSupportedType.Description) || !string.IsNullOrEmpty(this.Description));
                ResponseButtonVisible = IsResponseEnabled;
                ResponseByUrlButtonVisible = IsResponseByUrlEnabled;
            }
        }

        #endregion

        public AppointmentDetailsVM(IAppointment appointment)
        {
            // A null UniqueModelID marks a new appointment.
            IsNew = appointment.UniqueModelID == null;
            // Built before loading, because both load paths may add the appointment's reminder
            // value to this list.
            ReminderOptions = TimeSettingVM.GetAppointmentReminderOptions();

            if (IsNew)
            {
                AddAppointment(appointment);
            }
            else
            {
                EditAppointment(appointment);
            }
        }

        public void AddAppointment(IAppointment a)
        {
            // Zones come first because the calendar setter reads them when it recomputes the time
            // zone buttons.
            StartTimeZone = this.GetTimeZoneVM(a.StartDateTime.TimeZoneId);
            EndTimeZone = this.GetTimeZoneVM(a.EndDateTime.TimeZoneId);
            // Only calendars that allow adding and are displayed can be picked.
            Calendars = GetAddNewCalendars();
            this.AppointmentCategoryID = null;
            if (a.Calendar != null)
            {
                // SingleOrDefault returns null when the appointment's calendar is not in the list,
                // which leads to the default choice below. It throws if two entries share the ID.
                SelectedCalendar = Calendars.SingleOrDefault(c => c.CalendarID == a.Calendar.CalendarID);
                // Assigned after the calendar, because the calendar setter clears the category.
                AppointmentCategoryID = a.AppointmentCategoryID;
            }
            if (SelectedCalendar == null)
            {
                // The default calendar setting is only consulted when there is a choice. If it
                // matches nothing, no calendar is selected. With exactly dallalin, that
                // calendar is taken.
                if (Calendars.Count > 1)
                {
                    var defaultCalendar = ApplicationSettings.Instance.DefaultCalendarID;
                    if (!string.IsNullOrEmpty(defaultCalendar))
                    {
                        SelectedCalendar = Calendars.FirstOrDefault(c => c.Calendar.ProviderCalendarID == defaultCalendar);
                    }
                }
                else if (Calendars.Count == 1)
                {
                    SelectedCalendar = Calendars.First();
                }
            }

            // The default reminder depends on the incoming all-day flag. If the list lacks that
            // value, it is added and the list is sorted, so the Single lookup further down finds a
            // match.
            int? reminderMinutesBeforeStart = GetReminderDefault(a.IsAllDay);
            if (!ReminderOptions.Any(ro => ro.Minutes == reminderMinutesBeforeStart))
            {
                ReminderOptions.Add(new TimeSettingVM(reminderMinutesBeforeStart));
                ReminderOptions.Sort();
            }

            // All-day is set before the dates. The reminder, and any 12:00 shift its setter makes
            // to the still-empty dates, are overwritten by the assignments that follow.
            this.IsAllDay = a.IsAllDay;
            // The start is set before the end because the start setter shifts the end.
            AppointmentStartDateTimeVM = a.StartDateTime.UnspecifiedDateTime;
            if (!IsAllDay)
            {
                AppointmentEndDateTimeVM = a.EndDateTime.UnspecifiedDateTime;
            }
            else
            {
                // Stored all-day ends are exclusive, so one day is taken off and the editor shows
                // the last day itself.
                AppointmentEndDateTimeVM = a.EndDateTime.AddDays(-1).UnspecifiedDateTime;
            }
            Location = a.Location;
            MeetingUrl = a.MeetingUrl;
            ReminderSelected = ReminderOptions.Single(ro => ro.Minutes == reminderMinutesBeforeStart);
            this.Description = a.Description;
            this.Url = null;
            RsvpStatus = RsvpType.Unknown;
            // With no calendar, both masks use the new-appointment set plus the emoji picker.
            // Category color is in the enabled mask but not in the supported one.
            if (SelectedCalendar == null)
            {
                AppointmentSupportedType supported = AppointmentSupportedType.AllForNewAppointments | AppointmentSupportedType.EmojiPicker;
                AppointmentSupportedType enabled = AppointmentSupportedType.AllForNewAppointments | AppointmentSupportedType.CategoryColor | AppointmentSupportedType.EmojiPicker;
                SetSupportedAndEnabled(supported, enabled);
            }
            else
            {
                this.SetNewAppointmentEnabledSupported(SelectedCalendar);
            }

            // The subject is set last because its emoji split depends on EmojiPickerVisible, which
            // the flag update above has just set.
            this.Subject = a.Subject;

            this.IsOccurrence = false;
            // A master appointment is passed in so its recurrence is loaded. Any other type starts
            // with an empty recurrence editor.
            if (a.RecurrenceType == RecurrenceType.Master)
            {
                this.Recurrency = new AppointmentRecurrencyVM(this, a);
            }
            else
            {
                this.Recurrency = new AppointmentRecurrencyVM(this);
            }
            SetShowTimezoneButtonsVisibility();
        }

        public void EditAppointment(IAppointment a)
        {
            originalAppointment = a;
            StartTimeZone = this.GetTimeZoneVM(a.StartDateTime.TimeZoneId);
            EndTimeZone = this.GetTimeZoneVM(a.EndDateTime.TimeZoneId);
            // Editing offers only the appointment's own calendar. First throws if no account lists
            // a calendar with that ID.
            Calendars = GetCalendars().Where(c => c.CalendarID.Equals(a.Calendar.CalendarID)).ToList();
            // The calendar setter clears the category and applies the new-appointment flags. Both
            // are replaced further down by the appointment's category and enabled flags.
            this.SelectedCalendar = Calendars.First();

            // Same rule as for new appointments, but using the appointment's stored reminder
            // instead of the settings default.
            if (!ReminderOptions.Any(ro => ro.Minutes == a.ReminderMinutesBeforeStart))
            {
                ReminderOptions.Add(new TimeSettingVM(a.ReminderMinutesBeforeStart));
                ReminderOptions.Sort();
            }

            this.IsAllDay = a.IsAllDay;
            AppointmentStartDateTimeVM = a.StartDateTime.UnspecifiedDateTime;
            if (!IsAllDay)
            {
                AppointmentEndDateTimeVM = a.EndDateTime.UnspecifiedDateTime;
            }
            else
            {
                AppointmentEndDateTimeVM = a.EndDateTime.AddDays(-1).UnspecifiedDateTime;
            }
            Location = a.Location;
            MeetingUrl = a.MeetingUrl;
            ReminderSelected = ReminderOptions.Single(ro => ro.Minutes == a.ReminderMinutesBeforeStart);
            this.Description = a.Description;
            this.Url = a.Url;
            RsvpStatus = a.RsvpStatus;
            AppointmentCategoryID = a.AppointmentCategoryID;

            // The enabled flags come from the appointment itself, not from the fixed mask used for
            // new appointments.
            SetSupportedAndEnabled(a.Calendar.Supported, a.Enabled);

            this.Subject = a.Subject;

            // Any appointment is passed to the recurrence editor, which receives it together with
            // this view model.
            this.IsOccurrence = a.RecurrenceType == RecurrenceType.Occurrence;
            this.Recurrency = new AppointmentRecurrencyVM(this, a);
            this.SetShowTimezoneButtonsVisibility();
        }

        /// <summary>
        /// An id of 0 maps to the app's current zone. Any other id is looked up in TimeZoneHelper.
        /// </summary>
        private TimeZoneVM GetTimeZoneVM(short id)
        {
            if (id == 0)
                return new TimeZoneVM(AppTimeZone.Instance.Current, null);
            return new TimeZoneVM(TimeZoneHelper.Instance.GetTimeZone(id), null);
        }

        public void OnSelectCategoryColorCommand()
        {
            // When a premium purchase is needed, the purchase dialog opens instead of the picker.
            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
            {
                Show(new PurchasePremiumDialogVM());
                return;
            }
            // The picker gets the calendar's color, its account type and the current category. It
            // writes the chosen ID, which may be null, back through AppointmentCategoryID so both
            // colors update.
            Show(new AppointmentColorPickerVM(SelectedCalendar.CalendarColor, SelectedCalendar.AccountType, AppointmentCategoryID, (int? c) => { AppointmentCategoryID = c; }));
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows a localized
        /// warning and returns null instead of data.
        /// </summary>
        public async Task<SaveAppointmentData> CreateAndValidateAppointmentData()
        {
            if (SelectedCalendar == null)
            {
                await Alert.ShowWarning(Localizer.GetString("NoCalendar"));
                return null;
            }

            if (string.IsNullOrWhiteSpace(Subject))
            {
                await Alert.ShowWarning(Localizer.GetString("InvalidSubject"));
                return null;
            }

            // Ambiguous and then invalid clock times are rejected for both start and end. Only the
            // start's zone is checked for being unknown.
            if (StartDateTime.IsAmbiguousTime())
            {
                await Alert.ShowWarning(Localizer.GetString("AmbiguousStartTime"));
                return null;
            }

            if (EndDateTime.IsAmbiguousTime())
            {
                await Alert.ShowWarning(Localizer.GetString("AmbiguousEndTime"));
                return null;
            }

            if (StartDateTime.IsInvalidTime())
            {
                await Alert.ShowWarning(Localizer.GetString("InvalidStartTime"));
                return null;
            }

            if (EndDateTime.IsInvalidTime())
            {
                await Alert.ShowWarning(Localizer.GetString("InvalidEndTime"));
                return null;
            }

            if (StartDateTime.IsUnknownTimeZone())
            {
                await Alert.ShowWarning(Localizer.GetString("UnknownTimezone"));
                return null;
            }

            // The duration must be strictly positive, so an equal start and end fails. A one-day
            // all-day entry passes because its end is the next midnight.
            if ((EndDateTime - StartDateTime) <= TimeSpan.Zero)
            {
                await Alert.ShowWarning(Localizer.GetString("InvalidEndDateTime"));
                return null;
            }

            // Recurrence form checks apply only to new appointments. They require an interval of
            // at least 1, a weekday for weekly, an ordinal day choice for monthly and yearly, and
            // at least one repetition when the series ends after a count. All of these share one
            // warning.
            if (IsNew && Recurrency.IsRecurrencyChecked)
            {
                bool valid = true;
                if (Recurrency.TimeSpanNumber < 1)
                    valid = false;
                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Weeks)
                {
                    if (!Recurrency.DayCheckBoxes.Any(cb => cb.IsChecked))
                    {
                        valid = false;
                    }
                }
                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Months || Recurrency.TimeSpanSelectedItem == TimespanModel.Years)
                {
                    if (Recurrency.OrdinalDayComboSelectedItem == null)
                    {
                        valid = false;
                    }
                }
                if (Recurrency.RecurrencyEndSelectedItem == RecurrencyEndModel.AfterXInstances)
                {
                    if (Recurrency.NumberOfRepititions < 1)
                    {
                        valid = false;
                    }
                }
                if (!valid)
                {
                    await Alert.ShowWarning(Localizer.GetString("InvalidRecurrenceData"));
                    return null;
                }

                // A yearly interval other than 1 is accepted only when the calendar supports
                // YearPatternYearSpan.
                if (Recurrency.TimeSpanSelectedItem == TimespanModel.Years && Recurrency.TimeSpanNumber != 1
                    && !SelectedCalendar.Calendar.Supported.HasFlag(AppointmentSupportedType.YearPatternYearSpan))
                {
                    await Alert.ShowWarning(Localizer.GetString("InvalidYearPatternExchange"));
                    return null;
                }
            }

            // UniqueModelID stays null for new appointments. The subject comes from FullSubject,
            // so it includes the emoji.
            SaveAppointmentData saveAppointmentData = new SaveAppointmentData()
            {
                UniqueModelID = originalAppointment?.UniqueModelID,
                Calendar = this.SelectedCalendar.Calendar,
                Subject = this.FullSubject,
                StartDateTime = this.StartDateTime,
                EndDateTime = this.EndDateTime,
                IsAllDay = this.IsAllDay,
                Location = this.Location,
                Description = this.Description,
                ReminderMinutesBeforeStart = this.ReminderSelected.Minutes,
                AppointmentCategoryID = this.AppointmentCategoryID,
                Url = this.Url,
            };

            // Recurrence data is written first, then the start may be moved to fit the pattern.
            // The end-date check below therefore compares against the corrected start.
            Recurrency.SetRecurrenceData(saveAppointmentData);

            CorrectPatternStartDateTime(saveAppointmentData);

            if (Recurrency.IsRecurrencyChecked)
            {
                if (Recurrency.RecurrencyEndSelectedItem == RecurrencyEndModel.OnDate)
                {
                    // A series end date earlier than the start is rejected, with the end date read
                    // in the start's zone. This runs whenever recurrence is checked, for edits as
                    // well.
                    if ((saveAppointmentData.StartDateTime) > (new TZDateTime(Recurrency.EndDate, saveAppointmentData.StartDateTime.TimeZoneId)))
                    {
                        await Alert.ShowWarning(Localizer.GetString("InvalidRecurrenceData"));
                        return null;
                    }
                }
            }
            return saveAppointmentData;
        }

        private void CorrectPatternStartDateTime(SaveAppointmentData saveAppointmentData)
        {
            // Only for new appointments that have recurrence data. If GetPatternStartDateTime
            // returns, for example, a start two days later, the editor's start moves two days and
            // its setter moves the end two days too. Both values are then copied back into the
            // save record with the duration kept.
            if (this.IsNew && saveAppointmentData.RecurrenceInfo != null)
            {
                var startDateRecurrence = saveAppointmentData.RecurrenceInfo.Pattern.GetPatternStartDateTime(this.StartDateTime);
                if (saveAppointmentData.StartDateTime != startDateRecurrence)
                {
                    this.AppointmentStartDateTimeVM = startDateRecurrence.UnspecifiedDateTime;
                    saveAppointmentData.StartDateTime = this.StartDateTime;
                    saveAppointmentData.EndDateTime = this.EndDateTime;
                }
            }
        }

        /// <summary>
        /// Flattens all accounts into one CalendarVM per calendar, each paired with its account.
        /// </summary>
        private static List<CalendarVM> GetCalendars() =>
            CalendarApplication.Instance.GetCalendarAccounts()
                .SelectMany(a => a.GetCalendars(), (a, c) => new CalendarVM(a, c))
                .ToList();

        public bool HasChanges()
        {
            // A new appointment counts as changed as soon as it has any subject text, including
            // only an emoji shown by the picker.
            if (originalAppointment == null)
            {
                return !string.IsNullOrEmpty(FullSubject);
            }
            // For an edit, this compares category, all-day, start and end as built by
            // StartDateTime and EndDateTime, location, description and reminder. A description
            // difference is ignored while the description is disabled.
            if (originalAppointment.AppointmentCategoryID == AppointmentCategoryID
                && originalAppointment.IsAllDay == IsAllDay
                && originalAppointment.StartDateTime == StartDateTime
                && originalAppointment.EndDateTime == EndDateTime
                && originalAppointment.Location == Location
                && (!HasChangedMultiLine(originalAppointment.Description, Description) || !IsDescriptionEnabled)
                && originalAppointment.ReminderMinutesBeforeStart == ReminderSelected.Minutes)
            {
                // When every compared field matches, the subject with its emoji decides.
                return originalAppointment.Subject != FullSubject;
            }
            return true;
        }

        /// <summary>
        /// Line endings are made equal before comparing, so "a\r\nb" and "a\nb" count as unchanged.
        /// Null and empty still differ.
        /// </summary>
        private bool HasChangedMultiLine(string strA, string strB)
        {
            strA = strA?.Replace("\r\n", "\n");
            strB = strB?.Replace("\r\n", "\n");
            return strA != strB;
        }

        /// <summary>
        /// Only calendars that allow adding and are displayed are returned.
        /// </summary>
        public static List<CalendarVM> GetAddNewCalendars(bool excludeFiltered = true) =>
            GetCalendars().Where(c => c.Calendar.IsAddAllowed && c.Calendar.Display).ToList();

        /// <summary>
        /// Takes the reminder default from settings, with separate values for all-day and timed
        /// appointments. Either may be null.
        /// </summary>
        private int? GetReminderDefault(bool isWholeDay)
        {
            if (isWholeDay)
            {
                return ApplicationSettings.Instance.DefaultWholeDayAppointmentReminderInMinutes;
            }
            else
            {
                return ApplicationSettings.Instance.DefaultAppointmentReminderInMinutes;
            }
        }

        public void OnRespondCommand(RsvpType rsvpType)
        {
            // Only Accepted, Declined and Tentative do anything; every other value is ignored.
            switch (rsvpType)
            {
                case RsvpType.Accepted:
                case RsvpType.Declined:
                case RsvpType.Tentative: RespondToInvitation(rsvpType); break;
            }
        }

        private void RespondToInvitation(RsvpType response)
        {
            // Responding by URL takes precedence. If neither way is enabled, nothing happens and
            // the dialog stays open.
            if (IsResponseByUrlEnabled)
            {
                RespondByUrl();
            }
            else if (IsResponseEnabled)
            {
                // The status is set on the edited appointment by its model ID, and the dialog
                // closes without awaiting a result.
                CalendarApplication.Instance.SetAppointmentStatus(originalAppointment.UniqueModelID, response);
                CloseDialog();
            }
        }

        private async void RespondByUrl()
        {
            try
            {
                // The info message is awaited, so the link opens only after the user dismisses it.
                // Because this method is async void, any exception goes to the fatal handler.
                await Alert.ShowInfo(Localizer.GetString("msgRespondByUrl"));
                XWebBrowser.OpenUrl(originalAppointment.Url);
                CloseDialog();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #region Timezone Buttons

        private void SetShowTimezoneButtonsVisibility()
        {
            bool curVisible = false;
            bool svisible = false;

            // For all-day, both buttons stay hidden. This also resets the select button, so
            // leaving all-day recomputes it from the zones.
            if (IsAllDay)
            {
            }
            else if (IsSelectTimeZoneButtonVisible)
            {
                // Once the select buttons are showing, they stay visible on every later recompute
                // until all-day is switched on.
                curVisible = true;
            }
            else
            {
                //Set ShowTimezoneButton visiblilty
                if (StartTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.CurrentId
                    || StartTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.DefaultTimeZone.DallaLinId
                    || EndTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.CurrentId
                    || EndTimeZone.TimeZone.DallaLinId != AppTimeZone.Instance.DefaultTimeZone.DallaLinId)
                {
                    curVisible = true;
                }
                else
                    curVisible = false;
                // The show button is offered only while dates are editable and the select buttons
                // are hidden. With both zones equal to the current and default zones, show is
                // visible and select is hidden.
                svisible = IsStartEndDateTimeEnabled && !curVisible;
            }
            IsShowTimeZoneButtonVisible = svisible;
            IsSelectTimeZoneButtonVisible = curVisible;
        }

        public bool IsShowTimeZoneButtonVisible
        {
            get => isShowTimeZoneButtonVisible;
            set => this.SetProperty(ref isShowTimeZoneButtonVisible, value);
        }
        private bool isShowTimeZoneButtonVisible;

        public bool IsSelectTimeZoneButtonVisible
        {
            get => isSelectTimeZoneButtonVisible;
            set => this.SetProperty(ref isSelectTimeZoneButtonVisible, value);
        }
        private bool isSelectTimeZoneButtonVisible;
        private bool isAllDay;
        private int? appointmentCategoryID;
        private XColor appointmentBackgroundColor;
        public XColor appointmentCategoryColor;
        #endregion
        public void OnEmojiCommand()
        {
            // The chosen emoji goes into SubjectEmoji, which FullSubject then joins to the
            // subject.
            Show(new FavoriteEmojiPickerVM(delegate (string newValue) { SubjectEmoji = newValue; }));
        }
        public void OnSelectStartTimeZoneCommand()
        {
            Show(new SelectTimeZoneDialogVM(StartTimeZone, delegate (TimeZoneVM tz)
            {
                // The comparison is made before the start changes, so the end follows only if it
                // matched the start. With both in zone A, choosing B moves both; with start A and
                // end C, only the start changes.
                var setEndTimeZone =
                StartTimeZone.TimeZone.DallaLinId == EndTimeZone.TimeZone.DallaLinId;
                StartTimeZone = tz;
                if (setEndTimeZone)
                {
                    EndTimeZone = tz;
                }
            }));
        }

        public void OnSelectEndTimeZoneCommand()
        {
            Show(new SelectTimeZoneDialogVM(EndTimeZone, delegate (TimeZoneVM tz)
            {
                // Only the end zone changes here; the start is never touched.
                EndTimeZone = tz;
            }));
        }
        public void OnTimezoneButtonCommand()
        {
            // Shows the select buttons. The recompute then hides the show button, because select
            // is now visible.
            IsSelectTimeZoneButtonVisible = true;
            SetShowTimezoneButtonsVisibility();
        }

        #region Location

        public void OnLocationCommand()
        {
            // Blank or whitespace locations do nothing. After that, a needed premium purchase
            // opens the purchase dialog instead.
            if (string.IsNullOrWhiteSpace(Location))
            {
                return;
            }
            if (XDependencyService.Get<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded())
            {
                Show(new PurchasePremiumDialogVM());
                return;
            }

            if (Uri.IsWellFormedUriString(Location, UriKind.Absolute))
            {
                var location = Location;
                if (location.StartsWith("https", StringComparison.OrdinalIgnoreCase))
                {
                    location = "https" + location.Substring("https".Length);
                }
                // An https link also starts with "http", so this step runs too, but rewriting its
                // first four letters changes nothing more.
                if (location.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    location = "http" + location.Substring("http".Length);
                }
                XWebBrowser.OpenUrl(location);
            }
            else
            {
                Show(new LocationVM(Location));
            }
        }

        public void OnMeetingUrlCommand()
        {
            // Unlike OnLocationCommand, there is no premium check and no URI check; any non-blank
            // text is passed to the browser.
            if (string.IsNullOrWhiteSpace(MeetingUrl))
            {
                return;
            }
            XWebBrowser.OpenUrl(MeetingUrl);
        }

        #endregion

    }
}
