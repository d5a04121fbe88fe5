/*
 * Backs the recurrence section of an appointment editor: it turns the user's choices into a
 * recurrence pattern and turns a stored pattern back into control values. The new-appointment
 * constructor subscribes to the details view model's CalendarChanged event and seeds every control
 * from the start date. The existing-appointment constructor seeds the same defaults and then
 * overwrites them from the model's stored pattern. Visibility flags are computed from the selected
 * timespan and end option, and their owning setters raise the change notifications. On save,
 * SetRecurrenceData builds a new pattern for new appointments and copies the model's recurrence
 * unchanged for existing ones.
 */
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ViewModels.Views.AppointmentView;

public class AppointmentRecurrencyVM : BindableBase
{
    #region Member Variables  -------------------------------------------------------------------

    /// <summary>
    /// Details view model this one listens to; its start date, selected calendar, IsNew and
    /// IsOccurrence flags drive the recurrence state here.
    /// </summary>
    private AppointmentDetailsVM appointmentVM;
    /// <summary>
    /// Only the existing-appointment constructor assigns this; SetRecurrenceData reads it only on
    /// the branch where appointmentVM.IsNew is false.
    /// </summary>
    private IAppointment modelAppointment = null!;

    #endregion  ===========================================================================

    #region Constructors  -----------------------------------------------------------------------

    /// <summary>
    /// Constructor for a new appointment.
    /// </summary>
    public AppointmentRecurrencyVM(AppointmentDetailsVM appointmentVM)
    {
        this.appointmentVM = appointmentVM;
        // Only the new-appointment constructor subscribes here, so changing the calendar re-checks
        // whether the calendar supports recurrence patterns.
        this.appointmentVM.CalendarChanged += SetEnabled;

        this.appointmentVM.PropertyChanged += AppointmentVM_PropertyChanged;

        // A new appointment starts unchecked, with the pattern and description hidden; enablement
        // and visibility copy the details view model's current flag.
        isRecurrencyChecked = false;
        IsRecurrencyEnabled = appointmentVM.IsRecurrencyEnabled;
        IsRecurrencyVisibility = appointmentVM.IsRecurrencyEnabled;
        recurrencyPatternVisibility = false;
        descriptionVisibility = false;

        // Returns without changes when no calendar is selected yet, so RecurrencyPatternEnabled
        // keeps its default of false until CalendarChanged fires.
        SetEnabled();

        // Seeds weekly recurrence with interval 1, the start weekday checked, and ordinal, month
        // and end values taken from the start date.
        SetDefaultValues(this.appointmentVM.StartDateTime.UnspecifiedDateTime);
    }

    /// <summary>
    /// Constructor for an existing appointment.
    /// </summary>
    public AppointmentRecurrencyVM(AppointmentDetailsVM appointmentVM, IAppointment modelAppointment)
    {
        this.appointmentVM = appointmentVM;

        this.appointmentVM.PropertyChanged += AppointmentVM_PropertyChanged;

        this.modelAppointment = modelAppointment;

        isRecurrencyChecked = modelAppointment.IsRecurrence;
        // The recurrence check box is hidden for an occurrence of a series even though its
        // IsRecurrence is true.
        isRecurrencyVisibility = isRecurrencyChecked && !appointmentVM.IsOccurrence;
        // Pattern controls show only for a non-occurrence with recurrence info whose pattern is
        // supported; a description can still show when the pattern itself is unsupported.
        recurrencyPatternVisibility = modelAppointment.IsRecurrence && !(modelAppointment.RecurrenceType == RecurrenceType.Occurence) && modelAppointment.RecurrenceInfo != null && modelAppointment.RecurrenceInfo.RecurrenceSupported;
        descriptionVisibility = modelAppointment.IsRecurrence && !(modelAppointment.RecurrenceType == RecurrenceType.Occurence) && modelAppointment.RecurrenceInfo != null && !string.IsNullOrEmpty(modelAppointment.RecurrenceInfo.RecurrenceDescription);

        // Defaults run first so that controls the stored pattern does not cover, such as the month
        // combo for a weekly pattern, still hold values derived from the start date.
        SetDefaultValues(modelAppointment.StartDateTime.UnspecifiedDateTime);

        // A non-recurring appointment, or one without recurrence info, keeps the defaults;
        // SetEnabled is not called on this path.
        if (!modelAppointment.IsRecurrence || modelAppointment.RecurrenceInfo == null)
        {
            return;
        }

        // May uncheck recurrence when the calendar lacks pattern support, and enables the pattern
        // controls only if appointmentVM.IsNew is also true.
        SetEnabled();

        if (!string.IsNullOrEmpty(modelAppointment.RecurrenceInfo.RecurrenceDescription))
        {
            description = modelAppointment.RecurrenceInfo.RecurrenceDescription;
        }

        // Only a supported pattern object is copied into the controls; otherwise the defaults stay
        // in place.
        if (modelAppointment.RecurrenceInfo.RecurrenceSupported && (modelAppointment.RecurrenceInfo.Pattern != null))
        {
            RecurrencePatternBase recurrencePattern = modelAppointment.RecurrenceInfo.Pattern;

            // Writes backing fields directly, so neither notifications nor the timespan setter's
            // cascade run here.
            timeSpanNumber = recurrencePattern.Interval;

            timeSpanSelectedItem = TimespanModel.ConvertToViewModel(recurrencePattern);

            // Update controls to that specific recurrency
            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
            {
                foreach (DayCheckBoxModel checkBox in dayCheckBoxes)
                {
                    // Each day box is checked exactly when its weekday is in the stored
                    // DaysOfWeek, which replaces the start-day default.
                    checkBox.IsChecked = ((RecurrencePatternWeekly)recurrencePattern).DaysOfWeek.Contains(checkBox.DayOfWeek);
                }
            }

            if ((timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months) || (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years))
            {
                // Ordinal is set before day-of-month because the DayOfMonthComboSelectedItem
                // setter swaps the ordinal items source and keeps the ordinal only if the new list
                // contains it, otherwise it picks the first entry.
                OrdinalDayComboSelectedItem = OrdinalDayModel.ConvertToViewModel(recurrencePattern);
                DayOfMonthComboSelectedItem = DayOfMonthModel.ConvertToViewModel(recurrencePattern);
            }

            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
            {
                // Only yearly patterns store a month; other timespans keep the start-date month.
                MonthComboSelectedItem = MonthModel.ConvertToViewModel(recurrencePattern);
            }

            RecurrencyEndSelectedItem = RecurrencyEndModel.ConvertToViewModel(recurrencePattern);

            // The null-forgiving reads below rely on the end option chosen by
            // RecurrencyEndModel.ConvertToViewModel matching whichever of ByNumber or ByDate is
            // set.
            if (RecurrencyEndSelectedItem == RecurrencyEndModel.AfterXInstances)
            {
                numberOfRepititions = recurrencePattern.Ending!.ByNumber!.Value;
            }

            if (RecurrencyEndSelectedItem == RecurrencyEndModel.OnDate)
            {
                // Stored as the unspecified-kind date, the same form EndDate asserts on.
                endDate = recurrencePattern.Ending!.ByDate!.Value.UnspecifiedDateTime;
            }
        }
    }
    #endregion  ===========================================================================
    #region Control Properties  ------------------------------------------------------------------

    /// <summary>
    /// True if any recurrence sub-section is visible; the IsRecurrencyVisibility and
    /// RecurrencyPatternVisibility setters raise its notification, while OccurrenceVisibility
    /// raises none of its own here.
    /// </summary>
    public bool RecurrenceViewVisibility => IsRecurrencyVisibility || OccurrenceVisibility || RecurrencyPatternVisibility;

    /// <summary>
    /// Read live from the details view model on every access rather than cached.
    /// </summary>
    public bool OccurrenceVisibility => appointmentVM.IsOccurrence;

    private bool isRecurrencyVisibility;
    public bool IsRecurrencyVisibility
    {
        get => isRecurrencyVisibility;
        set
        {
            SetProperty(ref isRecurrencyVisibility, value);
            // Raised by name because RecurrenceViewVisibility is computed and has no setter.
            OnPropertyChanged("RecurrenceViewVisibility");
        }
    }

    private bool isRecurrencyEnabled;

    public bool IsRecurrencyEnabled
    {
        get => isRecurrencyEnabled;
        set => SetProperty(ref isRecurrencyEnabled, value);
    }

    /// <summary>
    /// With no calendar selected, this does nothing. A calendar without pattern support forces
    /// recurrence off, which also hides the pattern through IsRecurrencyChecked. Pattern editing is
    /// enabled only for a new appointment on a supporting calendar.
    /// </summary>
    public void SetEnabled()
    {
        if (appointmentVM.SelectedCalendar == null)
        {
            return;
        }

        if (!appointmentVM.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.RecurrencePattern))
        {
            IsRecurrencyChecked = false;
        }

        RecurrencyPatternEnabled = appointmentVM.IsNew && appointmentVM.SelectedCalendar.Calendar.Supported.IsSet(AppointmentSupportedType.RecurrencePattern);
    }

    private bool isRecurrencyChecked;

    public bool IsRecurrencyChecked
    {
        get => isRecurrencyChecked;
        set
        {
            // The guard means only a real change drives RecurrencyPatternVisibility; checking
            // shows the pattern and unchecking hides it.
            if (isRecurrencyChecked != value)
            {
                SetProperty(ref isRecurrencyChecked, value);
                RecurrencyPatternVisibility = value;
            }
        }
    }

    private bool descriptionVisibility;

    public bool DescriptionVisibility
    {
        get => descriptionVisibility;
        set => SetProperty(ref descriptionVisibility, value);
    }

    private bool recurrencyPatternVisibility;

    public bool RecurrencyPatternVisibility
    {
        get => recurrencyPatternVisibility;
        set
        {
            SetProperty(ref recurrencyPatternVisibility, value);
            OnPropertyChanged("RecurrenceViewVisibility");
        }
    }

    private bool recurrencyPatternEnabled;

    public bool RecurrencyPatternEnabled
    {
        get => recurrencyPatternEnabled;
        set => SetProperty(ref recurrencyPatternEnabled, value);
    }

    /// <summary>
    /// Set only by the existing-appointment constructor and only when the stored description is
    /// non-empty; otherwise it stays null.
    /// </summary>
    private string description = null!;

    public string Description
    {
        get => description;
        set => SetProperty(ref description, value);
    }

    /// <summary>
    /// Passed as the interval to every pattern type built in SetRecurrenceData; for example, 2 with
    /// Weeks gives a weekly pattern with interval 2.
    /// </summary>
    private int timeSpanNumber;

    public int TimeSpanNumber
    {
        get => timeSpanNumber;
        set => SetProperty(ref timeSpanNumber, value);
    }

    /// <summary>
    /// Returns the shared static list, so every instance binds to the same TimespanModel objects
    /// that ConvertToViewModel returns.
    /// </summary>
    public List<TimespanModel> TimeSpanItemsSource
    {
        get => TimespanModel.Instances;
    }

    private TimespanModel timeSpanSelectedItem = null!;

    public TimespanModel TimeSpanSelectedItem
    {
        get => timeSpanSelectedItem;
        set
        {
            // Every visibility flag below that depends on the timespan is re-raised here, because
            // none of them has a setter of its own.
            SetProperty(ref timeSpanSelectedItem, value);
            OnPropertyChanged("OnTextBlockVisibility");
            OnPropertyChanged("OnTheTextBlockVisibility");
            OnPropertyChanged("DayCheckBoxesVisibility");
            OnPropertyChanged("DayOfMonthComboVisibility");
            OnPropertyChanged("OfTheMonthTextBlockLabelVisibility");
            OnPropertyChanged("YearControlsVisibility");
        }
    }

    /// <summary>
    /// Labels the weekday check boxes, which show only for weekly recurrence.
    /// </summary>
    public bool OnTextBlockVisibility
    {
        get
        {
            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool OnTheTextBlockVisibility
    {
        get
        {
            // Shown for monthly and yearly recurrence, where an ordinal-day choice applies.
            if ((timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months) ||
                (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool DayCheckBoxesVisibility
    {
        get
        {
            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Weeks)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The list holds its own DayCheckBoxModel items, built from the days of the shared static
    /// instances, so each view model keeps its own IsChecked state.
    /// </summary>
    private List<DayCheckBoxModel> dayCheckBoxes = DayCheckBoxModel.Instances.Select(d => new DayCheckBoxModel(d.DayOfWeek)).ToList();

    public List<DayCheckBoxModel> DayCheckBoxes
    {
        get => dayCheckBoxes;
    }

    #region Control Data Requirements  ------------------------------------------------------

    /// <summary>
    /// Listens for changes on the details view model and keeps the recurrence controls in step with
    /// its start date and recurrence flag.
    /// </summary>
    private void AppointmentVM_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case "AppointmentStartDateTimeVM":
                // The sender is the details view model, because this handler is attached only to
                // appointmentVM.
                SetControlStates((AppointmentDetailsVM)sender!);
                break;

            case "IsRecurrencyEnabled":
                {
                    IsRecurrencyEnabled = appointmentVM.IsRecurrencyEnabled;
                    // The section stays visible while recurrence is checked, even after the flag
                    // turns off, so an existing choice is not hidden.
                    IsRecurrencyVisibility = appointmentVM.IsRecurrencyEnabled || IsRecurrencyChecked;
                    break;
                }
        }
    }

    /// <summary>
    /// Day boxes are updated first, then the ordinal, day-of-month and month combos follow the new
    /// start date.
    /// </summary>
    private void SetControlStates(AppointmentDetailsVM appointment)
    {
        SetDayCheckBoxesState(appointment.AppointmentStartDateTimeVM);
        SetMonthAndYearComboBoxesState(appointment.IsNew, appointment.AppointmentStartDateTimeVM);
    }

    /// <summary>
    /// There must be one day of the week checked when you choose weekly recurrency.
    /// </summary>
    /// <param name="appointmentStartDate"></param>
    private void SetDayCheckBoxesState(DateTime appointmentStartDate)
    {
        // Resets only when zero or one box is checked. For example, if the start moves from Monday
        // to Wednesday with only Monday checked, only Wednesday ends up checked; with Monday and
        // Friday both checked, nothing changes.
        if (dayCheckBoxes.Count(cb => cb.IsChecked) <= 1)
        {
            foreach (DayCheckBoxModel checkBox in dayCheckBoxes)
            {
                checkBox.IsChecked = checkBox.DayOfWeek == appointmentStartDate.DayOfWeek;
            }
        }
    }
    #endregion  ==========================================================================
    #region Ordinal Day and Day of Month Controls  ----------------------------------------------------

    public List<OrdinalDayModel> OrdinalDayComboItemsSource
    {
        get
        {
            // A plain Day selection lists OrdinalDayModel.Instances; any other day type lists the
            // relative-pattern ordinals.
            return DayOfMonthComboSelectedItem == DayOfMonthModel.Day ? OrdinalDayModel.Instances : OrdinalDayModel.InstancesRelativePattern;
        }
    }

    private OrdinalDayModel ordinalDayComboSelectedItem = null!;

    public OrdinalDayModel OrdinalDayComboSelectedItem
    {
        get => ordinalDayComboSelectedItem;
        set => SetProperty(ref ordinalDayComboSelectedItem, value);
    }

    public bool DayOfMonthComboVisibility
    {
        get
        {
            if ((timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months) ||
                (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public List<DayOfMonthModel> DayOfMonthComboItemsSource
    {
        get
        {
            return DayOfMonthModel.Instances;
        }
    }

    private DayOfMonthModel dayOfMonthComboSelectedItem = null!;

    public DayOfMonthModel DayOfMonthComboSelectedItem
    {
        get => dayOfMonthComboSelectedItem;
        set
        {
            SetProperty(ref dayOfMonthComboSelectedItem, value);

            // The current ordinal is captured before the items source notification, so it can be
            // restored if the new list still contains it.
            var currentSelected = OrdinalDayComboSelectedItem;
            OnPropertyChanged("OrdinalDayComboItemsSource");

            // Contains compares against the list returned by the getter, which already reflects
            // the day-of-month value just stored.
            if (OrdinalDayComboItemsSource.Contains(currentSelected))
            {
                OrdinalDayComboSelectedItem = currentSelected;
            }
            else
            {
                // Setting the property raises the change notification for
                // OrdinalDayComboSelectedItem, so the bound combo follows its new items source.
                OrdinalDayComboSelectedItem = OrdinalDayComboItemsSource.First();
            }
        }
    }

    #endregion  ====================================================================================
    #region Month and Year Controls  ------------------------------------------------------------

    public bool OfTheMonthTextBlockLabelVisibility
    {
        get
        {
            // The "of the month" label is shown only for monthly recurrence; yearly recurrence
            // uses YearControlsVisibility instead.
            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Months)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public bool YearControlsVisibility
    {
        get
        {
            if (timeSpanSelectedItem.Timespan == TimespanModel.RecurrencyTimespan.Years)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public List<MonthModel> MonthComboItemsSource
    {
        get
        {
            return MonthModel.Instances;
        }
    }

    private MonthModel monthComboSelectedItem = null!;

    public MonthModel MonthComboSelectedItem
    {
        get => monthComboSelectedItem;
        set => SetProperty(ref monthComboSelectedItem, value);
    }

    /// <summary>
    /// For a new appointment, the ordinal follows the start day and the day type resets to Day. For
    /// example, a start of 17 March selects the ordinal whose value is 17, the Day type and March.
    /// </summary>
    private void SetMonthAndYearComboBoxesState(bool newAppointment, DateTime appointmentStartDate)
    {
        if (newAppointment)
        {
            // Single throws unless exactly one ordinal option has a numeric value equal to the
            // start day.
            OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == appointmentStartDate.Day);
            DayOfMonthComboSelectedItem = DayOfMonthModel.Instances.Single(dom => dom.CustomDay == RecurrenceDayOfWeekType.Day);
        }
        else
        {
            // Follow the new start day if the current day of month is a plain day
            if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day)
            {
                OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == appointmentStartDate.Day);
            }

            // Switch to Day if there is a current DayOfWeek (for Weekday, Weekend, etc.)
            else if (dayOfMonthComboSelectedItem.DayOfWeek != null)
            {
                // Going through the property setter re-validates the ordinal against the plain-day
                // list.
                DayOfMonthComboSelectedItem = DayOfMonthModel.Instances.Single(dom => dom.CustomDay == RecurrenceDayOfWeekType.Day);
            }
        }

        // The month always follows the start month, whatever the selected timespan.
        MonthComboSelectedItem = MonthModel.Instances.Single(m => m.Number == appointmentStartDate.Month);
    }

    #endregion  ================================================================================

    #region Recurrency End Section  -------------------------------------------------------------

    public List<RecurrencyEndModel> RecurrencyEndItemsSource
    {
        get => RecurrencyEndModel.Instances;
    }

    private RecurrencyEndModel recurrencyEndSelectedItem = null!;

    public RecurrencyEndModel RecurrencyEndSelectedItem
    {
        get => recurrencyEndSelectedItem;
        set
        {
            // The instance-count and end-date pickers depend on this choice, so both visibility
            // flags are re-raised.
            SetProperty(ref recurrencyEndSelectedItem, value);

            // control visibility of instance and date pickers
            OnPropertyChanged("RecurrencyEndInstanceVisibility");
            OnPropertyChanged("RecurrencyEndOnDateVisibility");
        }
    }

    public bool RecurrencyEndInstanceVisibility
    {
        get
        {
            // Shows the repetition-count input only when the end option is AfterXInstances.
            if (recurrencyEndSelectedItem.RecurrencyEnd == RecurrencyEndModel.RecurrencyEndOption.AfterXInstances)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Used only when the end option is AfterXInstances; it defaults to 5 in SetDefaultValues.
    /// </summary>
    private int numberOfRepititions;

    public int NumberOfRepititions
    {
        get => numberOfRepititions;
        set => SetProperty(ref numberOfRepititions, value);
    }

    public bool RecurrencyEndOnDateVisibility
    {
        get
        {
            // Shows the end-date picker only when the end option is OnDate.
            if (recurrencyEndSelectedItem.RecurrencyEnd == RecurrencyEndModel.RecurrencyEndOption.OnDate)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Holds a date-only value of unspecified kind, which GetEnding pairs with the start's time
    /// zone id.
    /// </summary>
    private DateTime endDate;

    public DateTime EndDate
    {
        get => endDate;
        set
        {
            DebugCheck.Assert(endDate.Kind == DateTimeKind.Unspecified);
            DebugCheck.Assert(endDate == endDate.Date);
            SetProperty(ref endDate, value);
        }
    }

    #endregion  ========================================================================================

    /// <summary>
    /// Some values are written to fields and some go through properties. The ordinal is set before
    /// the day-of-month so that the day-of-month setter can keep it when the plain-day list
    /// contains it.
    /// </summary>
    private void SetDefaultValues(DateTime startDateTime)
    {
        // Direct field writes, so the timespan setter's visibility notifications do not fire.
        timeSpanNumber = 1;
        timeSpanSelectedItem = TimespanModel.Weeks;

        // The check boxes are freshly created and all unchecked, so the count is 0 and only the
        // start weekday gets checked.
        SetDayCheckBoxesState(startDateTime);

        OrdinalDayComboSelectedItem = OrdinalDayModel.Instances.Single(od => (int)od.OrdinalDay == startDateTime.Day);
        DayOfMonthComboSelectedItem = DayOfMonthModel.Day;
        MonthComboSelectedItem = MonthModel.Instances.Single(m => m.Number == startDateTime.Month);

        // The end defaults to Never, with 5 repetitions and today's date ready if the user
        // switches the end option.
        recurrencyEndSelectedItem = RecurrencyEndModel.Never;
        numberOfRepititions = 5;
        endDate = AppDateTime.Now.Date.DateTime;
    }

    #endregion  ================================================================================
    #region Data Control  -----------------------------------------------------------------------

    /// <summary>
    /// Fills the save data's recurrence type and info. A new appointment gets a pattern built from
    /// the controls; an existing appointment passes the model's values through unchanged.
    /// </summary>
    public void SetRecurrenceData(SaveAppointmentData saveAppointmentData)
    {
        if (appointmentVM.IsNew)
        {
            // Checked means a series; unchecked clears the recurrence info and stops.
            saveAppointmentData.RecurrenceType = isRecurrencyChecked ? RecurrenceType.Series : RecurrenceType.None;

            if (!isRecurrencyChecked)
            {
                saveAppointmentData.RecurrenceInfo = null;
                return;
            }

            // The end is built with the start's time zone id, so an on-date end shares the start's
            // zone.
            var ending = GetEnding(saveAppointmentData.StartDateTime.TimeZoneId);

            RecurrencePatternBase? recurrencePattern = null;

            switch (timeSpanSelectedItem.Timespan)
            {
                case TimespanModel.RecurrencyTimespan.Days:
                    recurrencePattern = new RecurrencePatternDaily(timeSpanNumber, ending);
                    break;
                case TimespanModel.RecurrencyTimespan.Weeks:
                    // Weekdays are passed in check-box order, which starts at the configured first
                    // day of the week.
                    recurrencePattern = new RecurrencePatternWeekly(
                        timeSpanNumber,
                        ending,
                        dayCheckBoxes.Where(dcb => dcb.IsChecked).Select(dcb => dcb.DayOfWeek).ToList());
                    break;
                case TimespanModel.RecurrencyTimespan.Months:
                    // An absolute pattern is used only for a plain Day that is not the last-day
                    // option. For example, Day with 15 gives absolute monthly on day 15, while the
                    // last-day option or a weekday-type choice gives a relative pattern with the
                    // ordinal cast to int.
                    if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day && ordinalDayComboSelectedItem.OrdinalDay != OrdinalDayModel.OrdinalDayOption.Daylast)
                    {
                        recurrencePattern = new RecurrencePatternAbsoluteMonthly(timeSpanNumber, ending, (int)ordinalDayComboSelectedItem.OrdinalDay);
                    }
                    else
                    {
                        recurrencePattern = new RecurrencePatternRelativeMonthly(timeSpanNumber, ending, dayOfMonthComboSelectedItem.CustomDay, (int)ordinalDayComboSelectedItem.OrdinalDay);
                    }
                    break;
                case TimespanModel.RecurrencyTimespan.Years:
                    if (dayOfMonthComboSelectedItem.CustomDay == RecurrenceDayOfWeekType.Day && ordinalDayComboSelectedItem.OrdinalDay != OrdinalDayModel.OrdinalDayOption.Daylast)
                    {
                        // Same rule as monthly, with the selected month number added.
                        recurrencePattern = new RecurrencePatternAbsoluteYearly(timeSpanNumber, ending, (int)ordinalDayComboSelectedItem.OrdinalDay, monthComboSelectedItem.Number);
                    }
                    else
                    {
                        recurrencePattern = new RecurrencePatternRelativeYearly(timeSpanNumber, ending, dayOfMonthComboSelectedItem.CustomDay, (int)ordinalDayComboSelectedItem.OrdinalDay, monthComboSelectedItem.Number);
                    }
                    break;
            }

            // The switch covers all four timespan values, so a pattern is assigned before this
            // line.
            saveAppointmentData.RecurrenceInfo = new RecurrenceInfo(recurrencePattern!);
        }
        else
        {
            // Edits in the controls are not written back for existing appointments; the stored
            // recurrence is saved as it was.
            saveAppointmentData.RecurrenceType = modelAppointment.RecurrenceType;
            saveAppointmentData.RecurrenceInfo = modelAppointment.RecurrenceInfo;
        }
    }

    private RecurrencePatternEnding? GetEnding(short timezoneID)
    {
        // Never yields null, meaning no ending; any other option value also falls through to null.
        switch (recurrencyEndSelectedItem.RecurrencyEnd)
        {
            case RecurrencyEndModel.RecurrencyEndOption.Never:
                return null;
            case RecurrencyEndModel.RecurrencyEndOption.AfterXInstances:
                return new RecurrencePatternEnding(numberOfRepititions);
            case RecurrencyEndModel.RecurrencyEndOption.OnDate:
                // The unspecified-kind end date is tied to the given time zone id.
                return new RecurrencePatternEnding(new TZDateTime(endDate, timezoneID));
        }

        return null;
    }
    #endregion  ================================================================================
}

#region Model  ------------------------------------------------------------------------------

/// <summary>
/// Timespan choices shared as static instances. The order of Instances (Days, Weeks, Months, Years)
/// sets the combo order, and ConvertToViewModel returns these same objects so reference comparisons
/// against the selected item hold.
/// </summary>
public class TimespanModel
{
    public static TimespanModel Days = new TimespanModel(RecurrencyTimespan.Days);
    public static TimespanModel Weeks = new TimespanModel(RecurrencyTimespan.Weeks);
    public static TimespanModel Months = new TimespanModel(RecurrencyTimespan.Months);
    public static TimespanModel Years = new TimespanModel(RecurrencyTimespan.Years);

    public static List<TimespanModel> Instances = new List<TimespanModel>()
    {
        Days, Weeks, Months, Years
    };

    public TimespanModel(RecurrencyTimespan timespan)
    {
        Timespan = timespan;
    }

    /// <summary>
    /// Localized by the enum member name, for example "Weeks".
    /// </summary>
    public string Label => Localizer.GetString(Timespan.ToString());

    public RecurrencyTimespan Timespan { get; private set; }

    /// <summary>
    /// Both monthly pattern types map to Months and both yearly types map to Years; any other
    /// pattern type falls back to Weeks.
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
            default:
                return Weeks;
        }
    }

    /// <summary>
    /// Combos that bind these objects without a template show the localized label.
    /// </summary>
    public override string ToString()
    {
        return Label;
    }

    public enum RecurrencyTimespan
    {
        Days,
        Weeks,
        Months,
        Years
    }
}

/// <summary>
/// One weekday check box. The static Instances list fixes the display order, and each view model
/// copies it into its own list so that checked state is per instance.
/// </summary>
public class DayCheckBoxModel : BindableBase
{
    public static List<DayCheckBoxModel> Instances;
    static DayCheckBoxModel()
    {
        Instances = new List<DayCheckBoxModel>();
        // Read once, when the static constructor runs. For example, with Monday (1) as the first
        // day, i runs from 1 to 7, and i % 7 gives Monday through Saturday followed by Sunday (0).
        int start = (int)ApplicationSettings.Instance.FirstDayOfWeek;
        int end = start + 7;
        for (int i = start; i < end; i++)
        {
            Instances.Add(new DayCheckBoxModel((DayOfWeek)(i % 7)));
        }
    }

    public DayCheckBoxModel(DayOfWeek dayOfWeek)
    {
        DayOfWeek = dayOfWeek;
    }

    /// <summary>
    /// The culture's abbreviated day name, cut to length one with SafeSubstring.
    /// </summary>
    public string Label => System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(DayOfWeek).SafeSubstring(0, 1);

    public DayOfWeek DayOfWeek { get; set; }

    private bool isChecked;

    public bool IsChecked
    {
        get => isChecked;
        set => SetProperty(ref isChecked, value);
    }
}

#endregion  ================================================================================
