/*
 * Backs the recurrence section of an appointment editor. AppointmentRecurrencyVM holds the state
 * of the recurrence controls (interval, weekday check boxes, ordinal-day, day-of-month and month
 * combos, and the end rule) and raises change notifications so bound controls update. Each
 * constructor first fills every control with defaults taken from the start date; for an existing
 * recurring appointment, the stored pattern then overwrites them. The view model listens to the
 * owning AppointmentDetailsVM to resync day and month selections when the start changes, and to
 * follow its recurrence-enabled flag. SetRecurrenceData builds a pattern and ending for new
 * appointments and copies the stored recurrence for existing ones; TimespanModel and
 * DayCheckBoxModel are the items bound to the interval combo and the weekday check boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    /// <summary>
    /// Keeps the details view model for its whole life: both constructors subscribe to its events,
    /// and IsNew, SelectedCalendar, IsOccurrence and the start values are read from it on demand
    /// rather than copied.
    /// </summary>
    public class AppointmentRecurrencyVM : BindableBase
    {
        #region Member Variables
        private AppointmentDetailsVM appointmentVM;
        /// <summary>
        /// Set only by the second constructor; SetRecurrenceData reads it only when
        /// appointmentVM.IsNew is false.
        /// </summary>
        private IAppointment modelAppointment;
        private bool isRecurrencyVisibility;
        private bool isRecurrencyEnabled;
        private bool isRecurrencyChecked;
        private bool descriptionVisibility;
        private bool recurrencyPatternVisibility;
        private bool recurrencyPatternEnabled;
        private string description;
        private int timeSpanNumber;
        private TimespanModel timeSpanSelectedItem;
        private OrdinalDayModel ordinalDayComboSelectedItem;
        private DayOfMonthModel dayOfMonthComboSelectedItem;
        private MonthModel monthComboSelectedItem;
        /// <summary>
        /// Selected end rule; GetEnding switches on its RecurrencyEnd value, and the two end
        /// visibility properties are derived from it.
        /// </summary>
        private RecurrencyEndModel recurrencyEndSelectedItem;
        /// <summary>
        /// Count used when the end rule is AfterXInstances; SetDefaultValues presets it to 5.
        /// </summary>
        private int numberOfRepititions;
        /// <summary>
        /// Date-only value with no timezone for the OnDate end rule; GetEnding pairs it with the
        /// save data's timezone ID.
        /// </summary>
        private DateTime endDate;
        #endregion member Variables

        #region Visual State Properties

        /// <summary>
        /// Computed from three flags, so it is true when any of the check box, the occurrence view
        /// or the pattern controls is shown.
        /// </summary>
        public bool RecurrenceViewVisibility { get { return IsRecurrencyVisibility || OccurrenceVisibility || RecurrencyPatternVisibility; } }

        /// <summary>
        /// Read from the details view model on every call, not cached.
        /// </summary>
        public bool OccurrenceVisibility { get { return appointmentVM.IsOccurrence; } }

        public bool IsRecurrencyVisibility
        {
            get { return isRecurrencyVisibility; }
            set { SetProperty(ref isRecurrencyVisibility, value); }
        }

        public bool IsRecurrencyEnabled
        {
            get { return isRecurrencyEnabled; }
            set { SetProperty(ref isRecurrencyEnabled, value); }
        }

        /// <summary>
        /// Per-instance copies of the shared static list, so checking a day here does not change
        /// the static instances or another view model; the order follows the configured first day
        /// of week.
        /// </summary>
        private List<DayCheckBoxModel> dayCheckBoxes = DayCheckBoxModel.Instances.Select(d => new DayCheckBoxModel(d.DayOfWeek)).ToList();

        #endregion Visual State Properties

        #region Constructors
        /// <summary>
        /// Used for a new appointment: recurrence starts unchecked, the enabled and visible flags
        /// copy the details view model, and all pattern controls get defaults from the start date.
        /// CalendarChanged is hooked so a calendar switch re-runs SetEnabled.
        /// </summary>
        public AppointmentRecurrencyVM(AppointmentDetailsVM appointmentVM)
        {
            this.appointmentVM = appointmentVM;
            this.appointmentVM.CalendarChanged += SetEnabled;
            this.appointmentVM.PropertyChanged += AppointmentVM_PropertyChanged;
            this.isRecurrencyChecked = false;
            this.IsRecurrencyEnabled = appointmentVM.IsRecurrencyEnabled;
            this.IsRecurrencyVisibility = appointmentVM.IsRecurrencyEnabled;
            this.recurrencyPatternVisibility = false;
            this.descriptionVisibility = false;
            // Runs before the defaults are applied; it only touches the check box and the
            // pattern-enabled flag, so the defaulted controls are not affected by this order.
            SetEnabled();
            SetDefaultValues(this.appointmentVM.StartDateTime.UnspecifiedDateTime);
        }


        /// <summary>
        /// Used for an existing appointment: visibility flags are derived from the stored
        /// recurrence, defaults are applied, and if the appointment recurs and has RecurrenceInfo
        /// its stored pattern overwrites the defaults. Most fields are assigned directly here, so
        /// no change notifications are raised for them.
        /// </summary>
        public AppointmentRecurrencyVM(AppointmentDetailsVM appointmentVM, IAppointment modelAppointment)
        {
            this.appointmentVM = appointmentVM;
            this.appointmentVM.PropertyChanged += AppointmentVM_PropertyChanged;
            this.modelAppointment = modelAppointment;
            this.isRecurrencyChecked = modelAppointment.IsRecurrence;
            // The check box stays hidden while a single occurrence is being edited, even if the
            // appointment recurs.
            this.isRecurrencyVisibility = isRecurrencyChecked && !appointmentVM.IsOccurrence;
            // Pattern controls show only for a recurring appointment that is not an occurrence,
            // has RecurrenceInfo, and whose pattern the model marks as supported; the description
            // line below is decided separately, by whether description text exists.
            this.recurrencyPatternVisibility = modelAppointment.IsRecurrence && modelAppointment.RecurrenceType != RecurrenceType.Occurrence && modelAppointment.RecurrenceInfo != null && modelAppointment.RecurrenceInfo.RecurrenceSupported;
            this.descriptionVisibility = modelAppointment.IsRecurrence && modelAppointment.RecurrenceType != RecurrenceType.Occurrence && modelAppointment.RecurrenceInfo != null && !string.IsNullOrEmpty(modelAppointment.RecurrenceInfo.RecurrenceDescription);
            // Defaults come first so every control has a selection even when no pattern is stored
            // or the appointment does not recur.
            SetDefaultValues(modelAppointment.StartDateTime.UnspecifiedDateTime);
            // Non-recurring appointments, or those without RecurrenceInfo, keep the defaults and
            // skip SetEnabled, so RecurrencyPatternEnabled stays false.
            if (!modelAppointment.IsRecurrence || modelAppointment.RecurrenceInfo == null) { return; }
            SetEnabled();

            if (!string.IsNullOrEmpty(modelAppointment.RecurrenceInfo.RecurrenceDescription))
            {
                description = modelAppointment.RecurrenceInfo.RecurrenceDescription;
            }

            if (modelAppointment.RecurrenceInfo.RecurrenceSupported && modelAppointment.RecurrenceInfo.Pattern != null)
            {
                RecurrencePatternBase pattern = modelAppointment.RecurrenceInfo.Pattern;
                // The stored interval becomes the number shown next to the timespan combo.
                this.timeSpanNumber = pattern.Interval;
                // Maps the pattern type to one of the four shared TimespanModel instances; for
                // example an AbsoluteMonthly pattern with Interval 2 gives Months with
                // TimeSpanNumber 2.
                this.timeSpanSelectedItem = TimespanModel.ConvertToViewModel(pattern);

                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
                {
                    foreach (DayCheckBoxModel checkBox in this.dayCheckBoxes)
                    {
                        // Weeks is what ConvertToViewModel returns for a Weekly pattern, which
                        // this cast depends on; each box is checked exactly when the stored days
                        // contain its weekday, so any default check from SetDefaultValues is
                        // overwritten.
                        checkBox.IsChecked = ((RecurrencePatternWeekly)pattern).DaysOfWeek.Contains(checkBox.DayOfWeek);
                    }
                }

                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months || timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
                {
                    // Set through the properties, so the day-of-month setter runs after the
                    // ordinal is chosen and keeps it only if it appears in the ordinal list for
                    // the new day-of-month choice; otherwise that list's first item replaces it.
                    OrdinalDayComboSelectedItem = OrdinalDayModel.ConvertToViewModel(pattern);
                    DayOfMonthComboSelectedItem = DayOfMonthModel.ConvertToViewModel(pattern);
                }

                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
                {
                    MonthComboSelectedItem = MonthModel.ConvertToViewModel(pattern);
                }

                // The end rule, count and date are read back so the TimeRange controls reflect the
                // stored ending.
                RecurrencyEndSelectedItem = RecurrencyEndModel.ConvertToViewModel(pattern);

                if (RecurrencyEndSelectedItem == RecurrencyEndModel.AfterXInstances)
                {
                    // The stored count is cast to int for the repetition control.
                    numberOfRepititions = (int)pattern.Ending.ByNumber;
                }

                if (RecurrencyEndSelectedItem == RecurrencyEndModel.OnDate)
                {
                    // The stored end date is taken in its unspecified form, the form the EndDate
                    // property expects for its DatePicker.
                    endDate = pattern.Ending.ByDate.Value.UnspecifiedDateTime;
                }
            }
        }

        #endregion Constructors

        #region Controls preparation
        /// <summary>
        /// Called at construction and, for the first constructor, on every CalendarChanged. With no
        /// selected calendar, nothing changes.
        /// </summary>
        public void SetEnabled()
        {
            if (appointmentVM.SelectedCalendar == null)
            {
                return;
            }

            // Calendars which are not supporting recurrency are always visible, but not activated.
            if (!appointmentVM.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.Recurrency))
            {
                // Going through the property also hides the pattern controls when the box was
                // checked before.
                IsRecurrencyChecked = false;
            }

            // Pattern controls are editable only for a new appointment on a calendar that supports
            // recurrence; existing appointments get false here.
            RecurrencyPatternEnabled = appointmentVM.IsNew && appointmentVM.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.Recurrency);
        }

        /// <summary>
        /// Sets all controls to their initial state, establishing a consistent start point.
        /// This method read values from user started actions to use as initial state of controls.
        /// </summary>
        private void SetDefaultValues(DateTime startDateTime)
        {
            // TabItem2
            timeSpanNumber = 1;
            // Interval defaults to every 1 week; the fields are set directly, so the
            // timespan-driven visibility properties are not notified here.
            timeSpanSelectedItem = TimespanModel.Weeks;
            // With at most one box checked, only the start date's weekday ends up checked; for
            // example a start on a Wednesday leaves only Wednesday checked. In the first
            // constructor no box is checked yet, so the start weekday is checked there.
            SetDayCheckBoxesState(startDateTime);

            // TabItem3
            OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == startDateTime.Day);
            // Setting Day after the ordinal re-runs the setter's check that the ordinal is in the
            // Day list, so the ordinal chosen just above is either kept or replaced by that list's
            // first item.
            DayOfMonthComboSelectedItem = DayOfMonthModel.Day;
            // Single throws unless exactly one month's number matches the start month.
            MonthComboSelectedItem = MonthModel.Instances.Single(m => m.Number == startDateTime.Month);

            // TabItem4
            recurrencyEndSelectedItem = RecurrencyEndModel.Never;
            // Preset count shown when the user switches the end rule to AfterXInstances.
            numberOfRepititions = 5;
            // Today's date from AppDateTime, with the time part removed.
            endDate = AppDateTime.Now.Date.DateTime;
        }
        #endregion Controls preparation

        /// <summary>
        /// Writes the recurrence onto the save data. For a new appointment the check box chooses
        /// between Master and None, and the selected controls build the pattern. For an existing
        /// appointment the stored type and info are copied unchanged, so edits to the pattern
        /// controls are not written here.
        /// </summary>
        public void SetRecurrenceData(SaveAppointmentData saveAppointmentData)
        {
            if (appointmentVM.IsNew)
            {
                // New appointment. RecurrenceType and RecurrenceInfo properties of modelAppointment is not available. We can set new ones.
                // Appointments.ValidateAppointments() is not going to be called for updateOptions.AppointmentCollection by UI. Because of that we need to take some precautions for inconsistencies.
                // We force user to use the Occurrence Exception view to modify single occurrences. This way we exclude the inconsistency that a check box is checked, but not stored in Appointment.RecurrenceType while saving.
                saveAppointmentData.RecurrenceType = isRecurrencyChecked ? RecurrenceType.Master : RecurrenceType.None;
                // An unchecked box clears RecurrenceInfo, so the saved appointment carries no
                // pattern alongside RecurrenceType.None.
                if (!isRecurrencyChecked)
                {
                    saveAppointmentData.RecurrenceInfo = null;
                    return;
                }

                // The end date is tied to the timezone of the appointment's start, so both are
                // read in the same zone.
                RecurrencePatternEnding ending = GetEnding(saveAppointmentData.StartDateTime.TimeZoneId);
                RecurrencePatternBase pattern = null;

                switch (timeSpanSelectedItem.Timespan)
                {
                    case TimespanModel.RecurrencyTimespan.Days:
                        pattern = new RecurrencePatternDaily(timeSpanNumber, ending);
                        break;
                    case TimespanModel.RecurrencyTimespan.Weeks:
                        // Only checked boxes become the weekly days, listed in the order of the
                        // check box list.
                        pattern = new RecurrencePatternWeekly(timeSpanNumber, ending, dayCheckBoxes.Where(dcb => dcb.IsChecked).Select(dcb => dcb.DayOfWeek).ToList());
                        break;
                    case TimespanModel.RecurrencyTimespan.Months:
                        // Day with a numeric ordinal gives an absolute pattern on that day number;
                        // for example ordinal 15 with Day and interval 2 means the 15th of every
                        // second month. Any other day-of-month choice, or Day with Daylast, gives
                        // a relative pattern that takes the ordinal as a position.
                        if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day && ordinalDayComboSelectedItem.OrdinalDay != OrdinalDayModel.OrdinalDayOption.Daylast)
                        {
                            pattern = new RecurrencePatternAbsoluteMonthly(timeSpanNumber, ending, (int)ordinalDayComboSelectedItem.OrdinalDay);
                        }
                        else
                        {
                            pattern = new RecurrencePatternRelativeMonthly(timeSpanNumber, ending, dayOfMonthComboSelectedItem.CustomDay, (int)ordinalDayComboSelectedItem.OrdinalDay);
                        }
                        break;
                    case TimespanModel.RecurrencyTimespan.Years:
                        if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day && ordinalDayComboSelectedItem.OrdinalDay != OrdinalDayModel.OrdinalDayOption.Daylast)
                        {
                            // Same split as the monthly case, with the selected month number
                            // added; for example ordinal 3, Day and month 4 give an absolute
                            // yearly pattern on the 3rd of month 4.
                            pattern = new RecurrencePatternAbsoluteYearly(timeSpanNumber, ending, (int)ordinalDayComboSelectedItem.OrdinalDay, monthComboSelectedItem.Number);

                        }
                        else
                        {
                            pattern = new RecurrencePatternRelativeYearly(timeSpanNumber, ending, dayOfMonthComboSelectedItem.CustomDay, (int)ordinalDayComboSelectedItem.OrdinalDay, monthComboSelectedItem.Number);
                        }
                        break;
                }
                saveAppointmentData.RecurrenceInfo = new RecurrenceInfo(pattern);
                return;
            }

            // For existing appointments the stored type and info are passed through, whatever the
            // controls show.
            saveAppointmentData.RecurrenceType = modelAppointment.RecurrenceType;
            saveAppointmentData.RecurrenceInfo = modelAppointment.RecurrenceInfo;
        }

        /// <summary>
        /// Maps the end rule to an ending. Never gives null, meaning no ending; AfterXInstances
        /// gives the repetition count; OnDate gives endDate paired with the passed timezone ID.
        /// </summary>
        private RecurrencePatternEnding GetEnding(short timezoneID)
        {
            switch (recurrencyEndSelectedItem.RecurrencyEnd)
            {
                case RecurrencyEndModel.RecurrencyEndOption.Never:
                    return null;
                case RecurrencyEndModel.RecurrencyEndOption.AfterXInstances:
                    return new RecurrencePatternEnding(numberOfRepititions);
                case RecurrencyEndModel.RecurrencyEndOption.OnDate:
                    return new RecurrencePatternEnding(new TZDateTime(endDate, timezoneID));
                default:
                    return null; // this should never happen but to prevent erroneous program execution the error must be handled
            }
        }

        #region Recurrency group

        /// <summary>
        /// Only a real change is stored, and the pattern controls are shown or hidden along with
        /// the check box.
        /// </summary>
        public bool IsRecurrencyChecked
        {
            get { return isRecurrencyChecked; }
            set
            {
                if (isRecurrencyChecked != value)
                {
                    SetProperty(ref isRecurrencyChecked, value);
                    RecurrencyPatternVisibility = value;
                }
            }
        }

        public bool DescriptionVisibility
        {
            get { return descriptionVisibility; }
            set { SetProperty(ref descriptionVisibility, value); }
        }

        public bool RecurrencyPatternVisibility
        {
            get { return recurrencyPatternVisibility; }
            set { SetProperty(ref recurrencyPatternVisibility, value); }
        }

        public bool RecurrencyPatternEnabled
        {
            get { return recurrencyPatternEnabled; }
            set { SetProperty(ref recurrencyPatternEnabled, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        public int TimeSpanNumber
        {
            get { return timeSpanNumber; }
            set { SetProperty(ref timeSpanNumber, value); }
        }

        public List<TimespanModel> TimeSpanItemsSource
        {
            get { return TimespanModel.Instances; }
        }

        /// <summary>
        /// The visibility getters below are computed from this selection and have no backing
        /// fields, so each one is notified here so that bound controls read it again.
        /// </summary>
        public TimespanModel TimeSpanSelectedItem
        {
            get { return timeSpanSelectedItem; }
            set
            {
                SetProperty(ref timeSpanSelectedItem, value);
                OnPropertyChanged(nameof(OnTextBlockVisibility));
                OnPropertyChanged(nameof(OnTheTextBlockVisibility));
                OnPropertyChanged(nameof(DayCheckBoxesVisibility));
                OnPropertyChanged(nameof(DayOfMonthComboVisibility));
                OnPropertyChanged(nameof(OfTheMonthTextBlockLabelVisibility));
                OnPropertyChanged(nameof(YearControlsVisibility));
            }
        }

        /// <summary>
        /// Visibility of the "on" TextBlock.
        /// </summary>
        /// <returns>
        /// Whether the selected item in the TimespanCombo is Weeks (Weekly recurrency pattern) or not.
        /// </returns>
        public bool OnTextBlockVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
                {
                    // The "on" TextBlock and CheckBoxes of the days of the week are visible.
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Visibility of the "on the" TextBlock.
        /// </summary>
        /// <returns>
        /// Whether the selected item in the TimespanCombo is Months or Years (Montly or Yearly recurrency pattern) or not.
        /// </returns>
        public bool OnTheTextBlockVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months || timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
                {
                    // The "on the" TextBlock and the OrdinalDayCombobox and the DayOfMonthCombobox are visible.
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Visibility of CheckBoxes of the days of the week.
        /// </summary>
        /// <returns>
        /// Whether the selected item in the TimespanCombo is Weeks (Weekly recurrency pattern) or not.
        /// </returns>
        public bool DayCheckBoxesVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
                {
                    // The "on" TextBlock and CheckBoxes of the days of the week are visible.
                    return true;
                }

                return false;
            }
        }

        public List<DayCheckBoxModel> DayCheckBoxes
        {
            get { return dayCheckBoxes; }
        }

        /// <summary>
        /// Reacts to the details view model: a start change resyncs the weekday boxes and the month
        /// combos, and a change of the enabled flag is copied into this view model.
        /// </summary>
        void AppointmentVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // The sender is cast to AppointmentDetailsVM; in this class, the handler is
                // attached only to appointmentVM.
                case nameof(AppointmentDetailsVM.AppointmentStartDateTimeVM):
                    // if any changes occur in StartTime we need to inform controls
                    SetControlStates((AppointmentDetailsVM)sender);
                    break;
                // nameof(IsRecurrencyEnabled) yields the same string as the details view model's
                // property of that name, so this case matches its change notification.
                case nameof(IsRecurrencyEnabled):
                    IsRecurrencyEnabled = appointmentVM.IsRecurrencyEnabled;
                    // Keeps the check box visible while it is checked, even when the details view
                    // model turns recurrence off.
                    IsRecurrencyVisibility = appointmentVM.IsRecurrencyEnabled || IsRecurrencyChecked;
                    break;
            }
        }
        #endregion Recurrency Group

        #region Controls preparation
        /// <summary>
        /// Runs on every start change: the day boxes are updated first, then the combos.
        /// </summary>
        private void SetControlStates(AppointmentDetailsVM appointment)
        {
            // day check boxes
            SetDayCheckBoxesState(appointment.AppointmentStartDateTimeVM);

            // combos
            SetMonthAndYearComboBoxesState(appointment.IsNew, appointment.AppointmentStartDateTimeVM);
        }

        /// <summary>
        /// Checks the start day's check box if at most one day check box is checked
        /// </summary>
        private void SetDayCheckBoxesState(DateTime appointmentStartDate)
        {
            // if at most one check box is checked, only the start day is kept checked
            if (dayCheckBoxes.Count(cb => cb.IsChecked) <= 1)
            {
                // as a default rule StartDateTime's DayOfWeek should always be checked
                foreach (DayCheckBoxModel checkBox in this.dayCheckBoxes) { checkBox.IsChecked = checkBox.DayOfWeek == appointmentStartDate.DayOfWeek; }
            }
        }
        #endregion Controls preparation

        #region MonthAndYear Group

        /// <summary>
        /// First list is for relative pattern
        /// Second one is for absolute pattern
        /// </summary>
        public List<OrdinalDayModel> OrdinalDayComboItemsSource
        {
            // Read again each time the day-of-month setter raises a change for it; Day offers the
            // full list, and every other choice offers the relative-pattern list.
            get
            {
                if (DayOfMonthComboSelectedItem == DayOfMonthModel.Day)
                {
                    return OrdinalDayModel.Instances;
                }

                return OrdinalDayModel.InstancesRelativePattern;
            }
        }

        public OrdinalDayModel OrdinalDayComboSelectedItem
        {
            get { return ordinalDayComboSelectedItem; }
            set
            {
                SetProperty(ref ordinalDayComboSelectedItem, value);
            }
        }

        public bool DayOfMonthComboVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months || timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
                {
                    // The OrdinalDayCombobox and the DayOfMonthCombobox are visible.
                    return true;
                }

                return false;
            }
        }

        public List<DayOfMonthModel> DayOfMonthComboItemsSource { get { return DayOfMonthModel.Instances; } }

        public DayOfMonthModel DayOfMonthComboSelectedItem
        {
            get { return dayOfMonthComboSelectedItem; }
            set
            {
                // Raising OrdinalDayComboItemsSource lets the ordinal combo swap lists. The
                // previous ordinal is captured first so it can be restored when the new list still
                // contains it.
                SetProperty(ref dayOfMonthComboSelectedItem, value);
                OrdinalDayModel oldSelectedItem = OrdinalDayComboSelectedItem;
                OnPropertyChanged(nameof(OrdinalDayComboItemsSource));
                if (OrdinalDayComboItemsSource.Contains(oldSelectedItem))
                {
                    OrdinalDayComboSelectedItem = oldSelectedItem;
                }
                else
                {
                    // The first item of the new list is set through the property, so the ordinal
                    // combo shows the selection that will be saved.
                    OrdinalDayComboSelectedItem = OrdinalDayComboItemsSource.First();
                }
            }
        }

        public bool OfTheMonthTextBlockLabelVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months)
                {
                    // The OrdinalDayCombobox, the DayOfMonthCombobox and the TextBlock "of the month" are visible.
                    return true;
                }

                return false;
            }
        }

        public bool YearControlsVisibility
        {
            get
            {
                if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
                {
                    // The OrdinalDayCombobox, the DayOfMonthCombobox and the TextBlock "of" are visible.
                    return true;
                }

                return false;
            }
        }

        public List<MonthModel> MonthComboItemsSource { get { return MonthModel.Instances; } }

        public MonthModel MonthComboSelectedItem
        {
            get { return monthComboSelectedItem; }
            set { SetProperty(ref monthComboSelectedItem, value); }
        }

        /// <summary>
        /// For a new appointment the ordinal follows the start day and the day-of-month resets to
        /// Day; for example a start on the 20th selects ordinal 20. For an existing appointment,
        /// Day resyncs the ordinal to the start day, a weekday choice resets to Day, and other
        /// choices are left alone. The month is set from the start month in every case.
        /// </summary>
        private void SetMonthAndYearComboBoxesState(bool newAppointment, DateTime appointmentStartDate)
        {
            if (newAppointment)
            {
                OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == appointmentStartDate.Day);
                DayOfMonthComboSelectedItem = DayOfMonthModel.Instances.Single(dom => dom.CustomDay == RecurrenceDayOfWeekType.Day);
            }
            else
            {
                // If the new start time equals to the end day (last/penultimate, etc. day of month), the OrdinalDayComboBox is checked again
                // Previous day option selection gets lost if selection is changed by user.
                if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day)
                {
                    OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == appointmentStartDate.Day);
                }
                // Relative pattern user's choice can be respected to be modified
                else if (dayOfMonthComboSelectedItem.DayOfWeek.HasValue)
                {
                    // Setting Day through the property also checks the ordinal against the Day
                    // list and replaces it if it is not found.
                    DayOfMonthComboSelectedItem = DayOfMonthModel.Instances.Single(dom => dom.CustomDay == RecurrenceDayOfWeekType.Day);
                }
            }

            MonthComboSelectedItem = MonthModel.Instances.Single(m => m.Number == appointmentStartDate.Month);
        }
        #endregion MonthAndYear Group

        #region TimeRange Group
        public List<RecurrencyEndModel> RecurrencyEndItemsSource { get { return RecurrencyEndModel.Instances; } }

        public RecurrencyEndModel RecurrencyEndSelectedItem
        {
            get { return recurrencyEndSelectedItem; }
            set
            {
                // Both end visibilities are computed from this selection, so each is notified
                // here.
                SetProperty(ref recurrencyEndSelectedItem, value);
                OnPropertyChanged(nameof(RecurrencyEndInstanceVisibility));
                OnPropertyChanged(nameof(RecurrencyEndOnDateVisibility));
            }
        }

        public bool RecurrencyEndInstanceVisibility
        {
            get
            {
                // Shows the repetition count control only for the AfterXInstances rule.
                if (recurrencyEndSelectedItem.RecurrencyEnd == RecurrencyEndModel.RecurrencyEndOption.AfterXInstances)
                {
                    return true;
                }

                return false;
            }
        }

        public int NumberOfRepititions
        {
            get { return numberOfRepititions; }
            set { SetProperty(ref numberOfRepititions, value); }
        }

        public bool RecurrencyEndOnDateVisibility
        {
            get
            {
                if (recurrencyEndSelectedItem.RecurrencyEnd == RecurrencyEndModel.RecurrencyEndOption.OnDate)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This property is related to DatePicker control assigned to the set "end recurrency on date" feature.
        /// This DatePicker control uses its own Calendar control. Because of internal behaviour it uses local system UTC.
        /// To minimize timezone compliance the date time put in this control must be timezone free and local machine relative.
        /// </summary>
        public DateTime EndDate
        {
            get { return endDate; }
            set
            {
                DebugCheck.Assert(endDate.Kind == DateTimeKind.Unspecified);
                DebugCheck.Assert(endDate == endDate.Date);
                SetProperty(ref endDate, value);
            }
        }
        #endregion TimeRange Group
    }

    /// <summary>
    /// Wraps one RecurrencyTimespan with a localized label; the four shared static instances feed
    /// the combo, and ConvertToViewModel returns them instead of creating new objects.
    /// </summary>
    public class TimespanModel
    {
        public enum RecurrencyTimespan
        {
            Days,
            Weeks,
            Months,
            Years
        }

        public static TimespanModel Days = new TimespanModel(RecurrencyTimespan.Days);
        public static TimespanModel Weeks = new TimespanModel(RecurrencyTimespan.Weeks);
        public static TimespanModel Months = new TimespanModel(RecurrencyTimespan.Months);
        public static TimespanModel Years = new TimespanModel(RecurrencyTimespan.Years);

        public static List<TimespanModel> Instances = new List<TimespanModel>() { Days, Weeks, Months, Years };

        public TimespanModel(RecurrencyTimespan timespan)
        {
            Timespan = timespan;
        }

        /// <summary>
        /// The label is looked up by the enum member's name, for example "Weeks".
        /// </summary>
        public string Label { get { return Localizer.GetString(Timespan.ToString()); } }

        public RecurrencyTimespan Timespan { get; private set; }

        /// <summary>
        /// Both monthly pattern types map to Months and both yearly ones map to Years; any other
        /// pattern type falls through to Weeks.
        /// </summary>
        public static TimespanModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            switch (pattern.PatternType)
            {
                case RecurrencePatternType.Daily:
                    return Days;
                case RecurrencePatternType.Weekly:
                    return Weeks;
                case RecurrencePatternType.AbsoluteMonthly:
                case RecurrencePatternType.RelativeMonthly:
                    return Months;
                case RecurrencePatternType.AbsoluteYearly:
                case RecurrencePatternType.RelativeYearly:
                    return Years;
            }
            // default value to avoid compilation error (not all codes return a value)
            return Weeks;
        }

        /// <summary>
        /// Lets a combo that displays items by ToString show the localized label.
        /// </summary>
        public override string ToString()
        {
            return Label;
        }
    }

    /// <summary>
    /// One weekday check box. The static list sets the display order, and each recurrence view
    /// model builds its own copies of it.
    /// </summary>
    public class DayCheckBoxModel : BindableBase
    {
        private bool isChecked;
        public static List<DayCheckBoxModel> Instances;
        static DayCheckBoxModel()
        {
            Instances = new List<DayCheckBoxModel>();
            // The list starts at the configured first day of week and wraps with modulo 7; for
            // example Monday (1) gives i = 1 to 7, and 7 % 7 = 0 puts Sunday last.
            int startPoint = (int)ApplicationSettings.Instance.FirstDayOfWeek;
            for (int i = startPoint; i < startPoint + 7; ++i)
            {
                Instances.Add(new DayCheckBoxModel((DayOfWeek)(i % 7)));
            }
        }

        public DayCheckBoxModel(DayOfWeek dayOfWeek)
        {
            this.DayOfWeek = dayOfWeek;
        }

        /// <summary>
        /// First char of the given day's abbreviation
        /// </summary>
        public string Label { get { return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(DayOfWeek).SafeSubstring(0, 1); } }
        public DayOfWeek DayOfWeek { get; set; }
        public bool IsChecked
        {
            get { return isChecked; }
            set { SetProperty(ref isChecked, value); }
        }
    }
}
