/*
 * Inflates the appointment details tab into this LinearLayout, fills its widgets from an
 * AppointmentDetailsVM and keeps the two in step in both directions. The context-based
 * constructors run Initialize, which inflates the layout and looks up every child view.
 * BindToScreen must be called next: it stores the view model, builds the spinner and suggestion
 * adapters, writes initial values, enabled flags and visibilities, and only then attaches widget
 * handlers and the PropertyChanged listener. From then on, ViewModel_PropertyChanged pushes
 * view-model changes into the widgets, and the widget handlers push user input and button commands
 * back into the view model. The appointment colour flows through SetAppointmentCategoryColor,
 * which tints the category button and restyles the all-day switch and the recurring switch of the
 * recurrence view.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Licenses;
using Controls;
using PrideTia.Apps.Native.Droid.Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using System;
using System.ComponentModel;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.AppointmentView;
using Settings = XCalendarApp.Common.Settings;
using BraneLin.Apps.UI.Droid.Util;
using AndroidX.Core.Graphics.Drawable;
using AndroidX.Core.Content;

namespace XCalendarApp.Native.Droid.Views.AppointmentView
{
    public class AppointmentTabDetailsView : LinearLayout
    {
        /// <summary>
        /// State specs for the switch tint lists: a negative attribute id matches when that state
        /// is absent, so entry 0 matches an unchecked switch and entry 1 a checked one.
        /// ColorStateList uses the first spec that matches, and SetCheckboxColors pairs these by
        /// index with its two-colour arrays, so the order must stay unchecked first.
        /// </summary>
        static readonly int[][] states = new int[][]
    {
    new int[] { -Android.Resource.Attribute.StateChecked }, // unchecked
    new int[] {  Android.Resource.Attribute.StateChecked }, // checked
    };

        //Controls
        private RespondControl respondControl;
        private EmojiButton btnEmoji;
        private EnhancedAutoCompleteTextView txtSubject;
        private CategoryColorButton btnCategoryColor;
        private Android.Widget.Switch chkIsAllDay;
        private Android.Widget.LinearLayout layoutStartLocalDateTime;
        private Android.Widget.LinearLayout layoutEndLocalDateTime;
        private Android.Widget.TextView lblStartLocalDate;
        private Android.Widget.TextView lblStartLocalTime;
        private Android.Widget.TextView lblEndLocalDate;
        private Android.Widget.TextView lblEndLocalTime;
        private ButtonDatePicker dtStart;
        private ButtonDatePicker dtEnd;
        private ButtonTimePicker timeStart;
        private ButtonTimePicker timeEnd;
        private ImageButton btnShowTimeZoneStart;
        private ImageButton btnShowTimeZoneEnd;
        private ButtonTimeZoneSimple btnSelecTimezoneStart;
        private ButtonTimeZoneSimple btnSelecTimezoneEnd;
        private Spinner calendarSpinner;
        private CalendarSpinnerAdapter calendarSpinnerAdapter;
        private Spinner reminderSpinner;
        private StringSpinnerAdapter<TimeSettingVM> reminderSpinnerAdapter;
        private EnhancedAutoCompleteTextView txtLocation;
        private ImageButton btnLocation;
        private EnhancedEditText? txtMeetingUrl;
        private Android.Widget.Button btnMeetingUrl;
        private EnhancedEditText txtDescription;
        /// <summary>
        /// Besides being bound to the Recurrency view model, its chkRecurring switch is restyled by
        /// SetCheckboxColors so it matches the all-day switch.
        /// </summary>
        private global::Controls.AppointmentRecurrencyView recurrencyView;

        /// <summary>
        /// Both suggestion adapters are created empty in BindToScreen and get items only when the
        /// view model raises SubjectSuggestions or LocationSuggestions.
        /// </summary>
        private AutoCompleteSuggestionsAdapter subjectSuggestionsAdapter;
        private AutoCompleteSuggestionsAdapter locationSuggestionsAdapter;

        /// <summary>
        /// Null until BindToScreen runs; every handler and setter below reads it.
        /// </summary>
        AppointmentDetailsVM ViewModel;
        /// <summary>
        /// Private copies of the switch drawables, made on the first SetCheckboxColors call and
        /// retinted on later calls; the four are assigned together, so checking one for null stands
        /// for all.
        /// </summary>
        private Drawable chkAllDayThumbDrawable;
        private Drawable chkAllDayTrackDrawable;
        private Drawable chkRecurringThumbDrawable;
        private Drawable chkRecurringTrackDrawable;

        public AppointmentTabDetailsView(Context context) : base(context)
        {
            // Inflates and finds the child views; nothing is bound until BindToScreen.
            Initialize();
        }

        /// <summary>
        /// The JNI-handle constructor is used when the runtime wraps an existing Java object; it
        /// skips Initialize, so the control fields stay null on this path.
        /// </summary>
        public AppointmentTabDetailsView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public AppointmentTabDetailsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public AppointmentTabDetailsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Runs once per construction. All lookups go through TryCatch.Run, so a failure here does
        /// not propagate out of the constructor as an exception in the usual way.
        /// </summary>
        private void Initialize()
        {
            TryCatch.Run(() =>
            {

                // Passing this as the root attaches the inflated views as children of this layout,
                // which is what lets the FindViewById calls below locate them.
                Inflate(Context, Resource.Layout.appointment_details_tab, this);

                respondControl = FindViewById<RespondControl>(Resource.Id.respond_control);
                btnEmoji = FindViewById<EmojiButton>(Resource.Id.btnColor);
                txtSubject = FindViewById<EnhancedAutoCompleteTextView>(Resource.Id.txtSubject);
                calendarSpinner = FindViewById<Spinner>(Resource.Id.spinner_calendar);
                reminderSpinner = FindViewById<Spinner>(Resource.Id.spinner_reminder);
                btnCategoryColor = FindViewById<CategoryColorButton>(Resource.Id.btnCategoryColor);
                chkIsAllDay = FindViewById<Android.Widget.Switch>(Resource.Id.chkIsAllDay);
                layoutStartLocalDateTime = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layoutStartLocalDateTime);
                layoutEndLocalDateTime = FindViewById<Android.Widget.LinearLayout>(Resource.Id.layoutEndLocalDateTime);
                lblStartLocalDate = FindViewById<Android.Widget.TextView>(Resource.Id.lblStartLocalDate);
                lblStartLocalTime = FindViewById<Android.Widget.TextView>(Resource.Id.lblStartLocalTime);
                lblEndLocalDate = FindViewById<Android.Widget.TextView>(Resource.Id.lblEndLocalDate);
                lblEndLocalTime = FindViewById<Android.Widget.TextView>(Resource.Id.lblEndLocalTime);
                dtStart = FindViewById<ButtonDatePicker>(Resource.Id.dtStart);
                dtEnd = FindViewById<ButtonDatePicker>(Resource.Id.dtEnd);
                timeStart = FindViewById<ButtonTimePicker>(Resource.Id.timeStart);
                timeEnd = FindViewById<ButtonTimePicker>(Resource.Id.timeEnd);
                txtLocation = FindViewById<EnhancedAutoCompleteTextView>(Resource.Id.txtLocation);
                txtMeetingUrl = FindViewById<EnhancedEditText>(Resource.Id.txtMeetingUrl);
                txtDescription = FindViewById<EnhancedEditText>(Resource.Id.txtDescription);
                btnLocation = FindViewById<ImageButton>(Resource.Id.btnLocation);
                btnShowTimeZoneStart = FindViewById<ImageButton>(Resource.Id.btnShowTimeZoneStart);
                btnShowTimeZoneEnd = FindViewById<ImageButton>(Resource.Id.btnShowTimeZoneEnd);
                btnSelecTimezoneStart = FindViewById<ButtonTimeZoneSimple>(Resource.Id.btnSelecTimezoneStart);
                btnSelecTimezoneEnd = FindViewById<ButtonTimeZoneSimple>(Resource.Id.btnSelecTimezoneEnd);
                btnMeetingUrl = FindViewById<Android.Widget.Button>(Resource.Id.btnMeetingUrl);
                recurrencyView = FindViewById<global::Controls.AppointmentRecurrencyView>(Resource.Id.recurrencyView);

                if (Settings.ApplicationSettings.Instance.TimeDisplayFormat == BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
                {
                    // In 24-hour mode both time pickers get a fixed width of 75 dp converted to
                    // pixels. The existing layout params are mutated and assigned back, because
                    // assigning LayoutParameters is what makes the view lay itself out again.
                    int widthPx = 75.DipToPixels();

                    var widthParam = timeStart.LayoutParameters;
                    widthParam.Width = widthPx;
                    timeStart.LayoutParameters = widthParam;

                    widthParam = timeEnd.LayoutParameters;
                    widthParam.Width = widthPx;
                    timeEnd.LayoutParameters = widthParam;
                }

                //Do this on here so the single line does not have to be dome on every change.
                txtSubject.SetSingleLineWrapped();
                txtLocation.SetSingleLineWrapped();
            });
        }

        /// <summary>
        /// The order matters: ViewModel is set first because the colour helpers read it, the
        /// adapters exist before any selection is applied, and handlers are attached only after the
        /// initial values are written, so those writes do not echo back through TextChanged or
        /// CheckedChange into the view model.
        /// </summary>
        public void BindToScreen(AppointmentDetailsVM viewModel)
        {
            ViewModel = viewModel;

            // The respond control's background is fixed white, while its selected colour follows
            // AppointmentBackgroundColor and is updated again whenever that property changes.
            respondControl.RespondBackgroundColor = Android.Graphics.Color.White;
            SetRepondControlBackgroundColor();

            respondControl.RsvpStatus = viewModel.RsvpStatus;

            // MainActivity.Instance serves as the adapter context, so the main activity must exist
            // before binding.
            calendarSpinnerAdapter = new CalendarSpinnerAdapter(calendarSpinner, MainActivity.Instance, ViewModel.Calendars);
            calendarSpinner.Adapter = calendarSpinnerAdapter;

            reminderSpinnerAdapter = new StringSpinnerAdapter<TimeSettingVM>(
                reminderSpinner,
                MainActivity.Instance,
                ViewModel.ReminderOptions,
                t => t.FormattedValue);
            reminderSpinner.Adapter = reminderSpinnerAdapter;

            // With no selected calendar the spinner keeps its default position. The position is
            // written both to the spinner and to the adapter's SelectedItemPosition, the same
            // pairing the ItemSelected handlers and SetSelectedReminder keep.
            if (ViewModel.SelectedCalendar != null)
            {
                int pos = calendarSpinnerAdapter.GetPosition(ViewModel.SelectedCalendar);
                calendarSpinner.SetSelection(pos);
                calendarSpinnerAdapter.SelectedItemPosition = pos;
            }

            SetSelectedReminder();

            btnEmoji.EmojiText = ViewModel.SubjectEmoji;

            txtSubject.Text = ViewModel.Subject;
            SetAppointmentCategoryColor();
            chkIsAllDay.Checked = ViewModel.IsAllDay;
            lblStartLocalDate.Text = ViewModel.LocalStartDate;
            lblStartLocalTime.Text = ViewModel.LocalStartTime;
            lblEndLocalDate.Text = ViewModel.LocalEndDate;
            lblEndLocalTime.Text = ViewModel.LocalEndTime;
            dtStart.Date = ViewModel.AppointmentStartDateTimeVM;
            dtEnd.Date = ViewModel.AppointmentEndDateTimeVM;
            // Only the date part of the start becomes the end picker's minimum, so the end can
            // fall on the start day at any time but not on an earlier day; the start case in
            // ViewModel_PropertyChanged keeps this current.
            dtEnd.MinimumDate = ViewModel.AppointmentStartDateTimeVM.Date;
            timeStart.Time = ViewModel.AppointmentStartDateTimeVM;
            timeEnd.Time = ViewModel.AppointmentEndDateTimeVM;
            btnSelecTimezoneStart.TimeZone = ViewModel.StartTimeZone;
            btnSelecTimezoneEnd.TimeZone = ViewModel.EndTimeZone;

            txtLocation.Text = ViewModel.Location;
            txtMeetingUrl.Text = ViewModel.MeetingUrl;
            txtDescription.Text = ViewModel.Description;

            // Link handling is turned on only when there is an initial description; it is not
            // revisited when the description changes later.
            if (!string.IsNullOrEmpty(ViewModel.Description))
            {
                txtDescription.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            }

            calendarSpinner.Enabled = ViewModel.IsCalendarEnabled;
            reminderSpinner.Enabled = ViewModel.IsReminderEnabled;
            txtSubject.Enabled = ViewModel.IsSubjectEnabled;
            btnCategoryColor.Enabled = ViewModel.IsCategoryColorEnabled;
            chkIsAllDay.Enabled = ViewModel.IsAllDayEnabled;
            dtStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
            dtEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;
            timeStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
            timeEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;
            txtLocation.Enabled = ViewModel.IsLocationEnabled;
            txtMeetingUrl.Enabled = ViewModel.IsMeetingUrlEnabled;
            // The description is made read-only instead of disabled, inverting the view-model
            // flag; the same inversion is used in the property-change case.
            txtDescription.ReadOnly = !ViewModel.IsDescriptionEnabled;
            btnSelecTimezoneStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
            btnSelecTimezoneEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;

            // One control serves both response modes, so it is shown when either the in-app
            // response buttons or the respond-by-link button is visible.
            respondControl.Visibility = (ViewModel.ResponseButtonVisible || ViewModel.ResponseByUrlButtonVisible).ToVisibility();
            reminderSpinner.Visibility = ViewModel.ReminderVisible.ToVisibility();
            btnEmoji.Visibility = ViewModel.EmojiPickerVisible.ToVisibility();
            txtSubject.Visibility = ViewModel.SubjectVisible.ToVisibility();
            btnCategoryColor.Visibility = ViewModel.CategoryColorVisible.ToVisibility();
            chkIsAllDay.Visibility = ViewModel.AllDayVisible.ToVisibility();
            dtStart.Visibility = ViewModel.StartEndDateTimeVisible.ToVisibility();
            dtEnd.Visibility = ViewModel.StartEndDateTimeVisible.ToVisibility();
            timeStart.Visibility = ViewModel.IsTimeVisible.ToVisibility();
            timeEnd.Visibility = ViewModel.IsTimeVisible.ToVisibility();
            txtLocation.Visibility = ViewModel.LocationVisible.ToVisibility();
            txtMeetingUrl.Visibility = ViewModel.MeetingUrlVisible.ToVisibility();
            txtDescription.Visibility = ViewModel.DescriptionVisible.ToVisibility();
            btnLocation.Visibility = ViewModel.ButtonLocationVisible.ToVisibility();
            btnMeetingUrl.Visibility = ViewModel.ButtonMeetingUrlVisible.ToVisibility();
            btnShowTimeZoneStart.Visibility = ViewModel.IsShowTimeZoneButtonVisible.ToVisibility();
            btnShowTimeZoneEnd.Visibility = ViewModel.IsShowTimeZoneButtonVisible.ToVisibility();
            // One flag governs four views: both time-zone selectors and both local date/time rows,
            // and the matching property-change case updates the same four together.
            var selectTzVisibility = ViewModel.IsSelectTimeZoneButtonVisible.ToVisibility();
            btnSelecTimezoneStart.Visibility = selectTzVisibility;
            btnSelecTimezoneEnd.Visibility = selectTzVisibility;
            layoutStartLocalDateTime.Visibility = selectTzVisibility;
            layoutEndLocalDateTime.Visibility = selectTzVisibility;

            recurrencyView.BindToScreen(ViewModel.Recurrency);

            // The respond control exposes a delegate property instead of an event, so this
            // assignment replaces any earlier handler, whereas the other widgets add handlers with
            // +=.
            respondControl.Click = RespondControl_Click;

            btnEmoji.Click += BtnEmoji_Click;
            txtSubject.TextChanged += TxtSubject_TextChanged;
            calendarSpinner.ItemSelected += CalendarSpinner_ItemSelected;
            reminderSpinner.ItemSelected += ReminderSpinner_ItemSelected;
            btnCategoryColor.Click += BtnCategoryColor_Click;
            chkIsAllDay.CheckedChange += ChkIsAllDay_CheckedChange;
            // Date and time pickers for the same end share one handler, each passing a full
            // DateTime that becomes the new start or end.
            dtStart.DateSelected += DtStart_DateTimeSelected;
            dtEnd.DateSelected += DtEnd_DateTimeSelected;
            timeStart.TimeSelected += DtStart_DateTimeSelected;
            timeEnd.TimeSelected += DtEnd_DateTimeSelected;
            txtLocation.TextChanged += TxtLocation_TextChanged;
            txtDescription.TextChanged += TxtDescription_TextChanged;
            btnLocation.Click += BtnLocation_Click;
            btnMeetingUrl.Click += BtnMeetingUrl_Click;
            btnShowTimeZoneStart.Click += BtnTimezone_Click;
            btnShowTimeZoneEnd.Click += BtnTimezone_Click;
            btnSelecTimezoneStart.Click += BtnSelecTimezoneStart_Click;
            btnSelecTimezoneEnd.Click += BtnSelecTimezoneEnd_Click;

            //Subject Auto Complete Support
            subjectSuggestionsAdapter = new AutoCompleteSuggestionsAdapter(MainActivity.Instance);
            // A threshold of 1 offers suggestions after the first typed character.
            txtSubject.Threshold = 1;
            txtSubject.Adapter = subjectSuggestionsAdapter;

            //Location Auto Complete Support
            locationSuggestionsAdapter = new AutoCompleteSuggestionsAdapter(MainActivity.Instance);
            txtLocation.Threshold = 1;
            txtLocation.Adapter = locationSuggestionsAdapter;

            if (ViewModel.IsStartEndDateTimeEnabled)
            {
                //Make room for time zone button
                LinearLayout.LayoutParams lblStartLocalTimeLayoutParams = (LinearLayout.LayoutParams)lblStartLocalTime.LayoutParameters;
                // Applied only during binding; a later change of IsStartEndDateTimeEnabled does
                // not reset these 24 dp margins.
                lblStartLocalTimeLayoutParams.RightMargin = 24.DipToPixels();
                lblStartLocalTime.LayoutParameters = lblStartLocalTimeLayoutParams;

                LinearLayout.LayoutParams lblEndLocalTimeLayoutParams = (LinearLayout.LayoutParams)lblEndLocalTime.LayoutParameters;
                lblEndLocalTimeLayoutParams.RightMargin = 24.DipToPixels();
                lblEndLocalTime.LayoutParameters = lblEndLocalTimeLayoutParams;
            }

            // Subscribed last, after both suggestion adapters exist, because the handler's cases
            // dereference them and every bound widget.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Maps each changed view-model property onto the widgets that show it; names not listed
        /// are ignored. Subject, Location, Description, MeetingUrl, IsAllDay and SelectedCalendar
        /// have no case, so view-model changes to them after binding are not shown, except that the
        /// subject handler reads Subject back after each edit.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.SubjectEmoji):
                    btnEmoji.EmojiText = ViewModel.SubjectEmoji;
                    break;
                case nameof(ViewModel.LocalStartDate):
                    lblStartLocalDate.Text = ViewModel.LocalStartDate;
                    break;
                case nameof(ViewModel.LocalStartTime):
                    lblStartLocalTime.Text = ViewModel.LocalStartTime;
                    break;
                case nameof(ViewModel.LocalEndDate):
                    lblEndLocalDate.Text = ViewModel.LocalEndDate;
                    break;
                case nameof(ViewModel.LocalEndTime):
                    lblEndLocalTime.Text = ViewModel.LocalEndTime;
                    break;
                // A new start moves both start pickers and raises the end picker's minimum date to
                // the start's date, keeping the rule set up in BindToScreen.
                case nameof(ViewModel.AppointmentStartDateTimeVM):
                    dtStart.Date = ViewModel.AppointmentStartDateTimeVM;
                    timeStart.Time = ViewModel.AppointmentStartDateTimeVM;
                    dtEnd.MinimumDate = ViewModel.AppointmentStartDateTimeVM.Date;
                    break;
                case nameof(ViewModel.AppointmentEndDateTimeVM):
                    dtEnd.Date = ViewModel.AppointmentEndDateTimeVM;
                    timeEnd.Time = ViewModel.AppointmentEndDateTimeVM;
                    break;
                case nameof(ViewModel.IsTimeVisible):
                    SetTimeVisible();
                    break;
                case nameof(ViewModel.StartTimeZone):
                    btnSelecTimezoneStart.TimeZone = ViewModel.StartTimeZone;
                    break;
                case nameof(ViewModel.EndTimeZone):
                    btnSelecTimezoneEnd.TimeZone = ViewModel.EndTimeZone;
                    break;
                case nameof(ViewModel.ButtonLocationVisible):
                    btnLocation.Visibility = ViewModel.ButtonLocationVisible.ToVisibility();
                    break;
                case nameof(ViewModel.ButtonMeetingUrlVisible):
                    btnMeetingUrl.Visibility = ViewModel.ButtonMeetingUrlVisible.ToVisibility();
                    break;
                case nameof(ViewModel.IsShowTimeZoneButtonVisible):
                    btnShowTimeZoneStart.Visibility = ViewModel.IsShowTimeZoneButtonVisible.ToVisibility();
                    btnShowTimeZoneEnd.Visibility = ViewModel.IsShowTimeZoneButtonVisible.ToVisibility();
                    break;
                case nameof(ViewModel.IsSelectTimeZoneButtonVisible):
                    var visibility = ViewModel.IsSelectTimeZoneButtonVisible.ToVisibility();
                    btnSelecTimezoneStart.Visibility = visibility;
                    btnSelecTimezoneEnd.Visibility = visibility;
                    layoutStartLocalDateTime.Visibility = visibility;
                    layoutEndLocalDateTime.Visibility = visibility;
                    break;
                // Reselects the spinner entry; this case also runs after the user's own pick, when
                // the spinner already has that position.
                case nameof(ViewModel.ReminderSelected):
                    SetSelectedReminder();
                    break;
                case nameof(ViewModel.IsCalendarEnabled):
                    calendarSpinner.Enabled = ViewModel.IsCalendarEnabled;
                    break;
                case nameof(ViewModel.IsReminderEnabled):
                    reminderSpinner.Enabled = ViewModel.IsReminderEnabled;
                    break;
                case nameof(ViewModel.IsSubjectEnabled):
                    txtSubject.Enabled = ViewModel.IsSubjectEnabled;
                    break;
                case nameof(ViewModel.IsCategoryColorEnabled):
                    btnCategoryColor.Enabled = ViewModel.IsCategoryColorEnabled;
                    break;
                case nameof(ViewModel.IsAllDayEnabled):
                    chkIsAllDay.Enabled = ViewModel.IsAllDayEnabled;
                    break;
                case nameof(ViewModel.IsStartEndDateTimeEnabled):
                    dtStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    dtEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    timeStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    timeEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    btnSelecTimezoneStart.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    btnSelecTimezoneEnd.Enabled = ViewModel.IsStartEndDateTimeEnabled;
                    break;
                case nameof(ViewModel.IsLocationEnabled):
                    txtLocation.Enabled = ViewModel.IsLocationEnabled;
                    break;
                case nameof(ViewModel.IsMeetingUrlEnabled):
                    txtMeetingUrl.Enabled = ViewModel.IsMeetingUrlEnabled;
                    break;
                case nameof(ViewModel.IsDescriptionEnabled):
                    txtDescription.ReadOnly = !ViewModel.IsDescriptionEnabled;
                    break;
                case nameof(ViewModel.ReminderVisible):
                    reminderSpinner.Visibility = ViewModel.ReminderVisible.ToVisibility();
                    break;
                case nameof(ViewModel.EmojiPickerVisible):
                    btnEmoji.Visibility = ViewModel.EmojiPickerVisible.ToVisibility();
                    break;
                case nameof(ViewModel.SubjectVisible):
                    txtSubject.Visibility = ViewModel.SubjectVisible.ToVisibility();
                    break;
                case nameof(ViewModel.CategoryColorVisible):
                    btnCategoryColor.Visibility = ViewModel.CategoryColorVisible.ToVisibility();
                    break;
                case nameof(ViewModel.AllDayVisible):
                    chkIsAllDay.Visibility = ViewModel.AllDayVisible.ToVisibility();
                    break;
                case nameof(ViewModel.StartEndDateTimeVisible):
                    dtStart.Visibility = ViewModel.StartEndDateTimeVisible.ToVisibility();
                    dtEnd.Visibility = ViewModel.StartEndDateTimeVisible.ToVisibility();
                    break;
                case nameof(ViewModel.LocationVisible):
                    txtLocation.Visibility = ViewModel.LocationVisible.ToVisibility();
                    break;
                case nameof(ViewModel.MeetingUrlVisible):
                    txtMeetingUrl.Visibility = ViewModel.MeetingUrlVisible.ToVisibility();
                    break;
                case nameof(ViewModel.DescriptionVisible):
                    txtDescription.Visibility = ViewModel.DescriptionVisible.ToVisibility();
                    break;
                // One colour drives three visuals: the respond control's selected colour, the
                // category button tint and the switch tints.
                case nameof(ViewModel.AppointmentBackgroundColor):
                    SetRepondControlBackgroundColor();
                    SetAppointmentCategoryColor();
                    break;
                case nameof(ViewModel.SubjectSuggestions):
                    SetSubjectSuggestions();
                    break;
                case nameof(ViewModel.LocationSuggestions):
                    SetLocationSuggestions();
                    break;
            }
        }

        private void SetSubjectSuggestions()
        {
            // Replaces the subject adapter's items with the view model's current list.
            subjectSuggestionsAdapter.SetItems(ViewModel.SubjectSuggestions);
        }

        private void SetLocationSuggestions()
        {
            // Replaces the location adapter's items with the view model's current list.
            locationSuggestionsAdapter.SetItems(ViewModel.LocationSuggestions);
        }

        private void SetRepondControlBackgroundColor()
        {
            // Converts the view model's colour to an Android colour for the respond control's
            // selected state.
            var color = ViewModel.AppointmentBackgroundColor.ToPlatformColor();
            respondControl.RespondSelectedColor = color;
        }

        private void SetAppointmentCategoryColor()
        {
            var color = ViewModel.AppointmentBackgroundColor.ToPlatformColor();

            // ValueOf builds a single-colour list, so the category button shows the appointment
            // colour in every state.
            btnCategoryColor.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(color);
            SetCheckboxColors(color);
        }

        /// <summary>
        /// Builds two-state tint lists from the appointment colour: unchecked thumbs use gray_dark
        /// and unchecked tracks gray_light, while a checked thumb and track both take the
        /// appointment colour. For a red appointment, a checked all-day switch shows a red thumb
        /// and track, and an unchecked one shows grey. Any exception goes to
        /// GlobalExceptionHandler.HandleUnexpectedError instead of propagating.
        /// </summary>
        private void SetCheckboxColors(Android.Graphics.Color appointmentColor)
        {
            try
            {
                var uncheckedDarkColor = MainActivity.Instance.Resources.GetColorExt(Resource.Color.gray_dark).ToArgb();
                var uncheckedLightColor = MainActivity.Instance.Resources.GetColorExt(Resource.Color.gray_light).ToArgb();


                // The Android colour converts to its packed ARGB int; index 0 pairs with the
                // unchecked spec in states and index 1 with the checked one.
                int[] colors = new int[]
                {
            uncheckedDarkColor,
            appointmentColor
                };

                int[] tracks = new int[]
                {
            uncheckedLightColor,
            appointmentColor
                };

                // On the first call only, each switch drawable is copied from its constant state
                // and mutated, because drawables loaded from the same resource share state and
                // tinting the shared one could recolour other switches. The copies are put back on
                // both switches and reused on later calls.
                if (chkAllDayThumbDrawable == null)
                {
                    chkAllDayThumbDrawable = chkIsAllDay.ThumbDrawable.GetConstantState().NewDrawable().Mutate();
                    chkAllDayTrackDrawable = chkIsAllDay.TrackDrawable.GetConstantState().NewDrawable().Mutate();

                    chkIsAllDay.ThumbDrawable = chkAllDayThumbDrawable;
                    chkIsAllDay.TrackDrawable = chkAllDayTrackDrawable;

                    chkRecurringThumbDrawable = recurrencyView.chkRecurring.ThumbDrawable.GetConstantState().NewDrawable().Mutate();
                    chkRecurringTrackDrawable = recurrencyView.chkRecurring.TrackDrawable.GetConstantState().NewDrawable().Mutate();

                    recurrencyView.chkRecurring.ThumbDrawable = chkRecurringThumbDrawable;
                    recurrencyView.chkRecurring.TrackDrawable = chkRecurringTrackDrawable;
                }

                // Each tint list pairs states with colours or tracks index by index; the same
                // thumb and track lists are applied to both switches so they always match.
                DrawableCompat.SetTintList(DrawableCompat.Wrap(chkAllDayThumbDrawable), new Android.Content.Res.ColorStateList(states, colors));
                DrawableCompat.SetTintList(DrawableCompat.Wrap(chkAllDayTrackDrawable), new Android.Content.Res.ColorStateList(states, tracks));
                DrawableCompat.SetTintList(DrawableCompat.Wrap(chkRecurringThumbDrawable), new Android.Content.Res.ColorStateList(states, colors));
                DrawableCompat.SetTintList(DrawableCompat.Wrap(chkRecurringTrackDrawable), new Android.Content.Res.ColorStateList(states, tracks));
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        /// <summary>
        /// Looks up where the view model's ReminderSelected sits in the adapter and applies that
        /// position to both the spinner and the adapter; it runs at bind time and on each
        /// ReminderSelected change.
        /// </summary>
        private void SetSelectedReminder()
        {
            var pos = reminderSpinnerAdapter.GetPosition(ViewModel.ReminderSelected);
            reminderSpinner.SetSelection(pos);
            reminderSpinnerAdapter.SelectedItemPosition = pos;
        }

        private void SetTimeVisible()
        {
            // The start and end time pickers are always shown or hidden together.
            bool isVisible = ViewModel.IsTimeVisible;
            timeStart.Visibility = isVisible.ToVisibility();
            timeEnd.Visibility = isVisible.ToVisibility();
        }

        private void RespondControl_Click(RsvpType rsvpType)
        {
            // Passes the chosen response type straight to the view model; unlike most handlers it
            // does not use TryCatch.Run, so an exception from the command reaches the caller.
            ViewModel.OnRespondCommand(rsvpType);
        }

        private void BtnLocation_Click(object? sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                // The sender is cast to ImageButton and stored as MainActivity.Instance.LastAnchor
                // before the command runs, so it is already set while OnLocationCommand executes.
                Android.Widget.ImageButton btn = (Android.Widget.ImageButton)sender;
                MainActivity.Instance.LastAnchor = btn;
                ViewModel.OnLocationCommand();
            });
        }

        private void BtnMeetingUrl_Click(object? sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnMeetingUrlCommand();
            });
        }

        private void BtnTimezone_Click(object? sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnTimezoneButtonCommand();
            });
        }

        private void BtnSelecTimezoneStart_Click(object? sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnSelectStartTimeZoneCommand();
            });
        }

        private void BtnSelecTimezoneEnd_Click(object? sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnSelectEndTimeZoneCommand();
            });
        }

        private void BtnEmoji_Click()
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnEmojiCommand();
            });
        }

        /// <summary>
        /// Sends the typed text through SetSubject and reads Subject back. If the view model stored
        /// a different value, for example "Team mee" for "Team meeting", the box is overwritten
        /// with it; that assignment raises TextChanged again, and the second pass finds the two
        /// values equal and stops.
        /// </summary>
        private void TxtSubject_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            TryCatch.Run(() =>
            {
                string enteredValue = txtSubject.Text;
                ViewModel.SetSubject(enteredValue);

                string valueFromVM = ViewModel.Subject;
                if (valueFromVM != enteredValue)
                {
                    //Truncated probably
                    txtSubject.Text = valueFromVM;
                }
            });
        }

        private void BtnCategoryColor_Click(object sender, EventArgs e)
        {
            TryCatch.Run(() =>
            {
                ViewModel.OnSelectCategoryColorCommand();
            });
        }

        private void CalendarSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            TryCatch.Run(() =>
            {
                // The adapter's indexer maps the spinner position to the calendar, which becomes
                // the view model's SelectedCalendar, and the adapter records the same position.
                var cal = calendarSpinnerAdapter[e.Position];
                ViewModel.SelectedCalendar = cal;
                calendarSpinnerAdapter.SelectedItemPosition = e.Position;
            });
        }

        private void ReminderSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            TryCatch.Run(() =>
            {
                // Same pattern as the calendar spinner: the option at the chosen position becomes
                // ReminderSelected and the adapter records the position.
                var reminderSetting = reminderSpinnerAdapter[e.Position];
                ViewModel.ReminderSelected = reminderSetting;
                reminderSpinnerAdapter.SelectedItemPosition = e.Position;
            });
        }

        private void ChkIsAllDay_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
        {
            TryCatch.Run(() =>
            {
                // Reads the switch's current state, which after this event equals the new value,
                // and stores it in the view model.
                ViewModel.IsAllDay = chkIsAllDay.Checked;
            });
        }

        private void DtStart_DateTimeSelected(DateTime dt)
        {
            // Reached from both the start date picker and the start time picker; it runs without
            // TryCatch.Run, and if the view model raises AppointmentStartDateTimeVM the
            // property-change handler moves both start pickers and the end minimum.
            ViewModel.AppointmentStartDateTimeVM = dt;
        }

        private void DtEnd_DateTimeSelected(DateTime dt)
        {
            // Reached from both the end date picker and the end time picker with the full new end
            // value.
            ViewModel.AppointmentEndDateTimeVM = dt;
        }

        private void TxtLocation_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            TryCatch.Run(() =>
            {
                // The location goes through SetLocation without a read-back, so unlike the subject
                // the box is not rewritten from the view model.
                ViewModel.SetLocation(txtLocation.Text);
            });
        }

        private void TxtDescription_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            TryCatch.Run(() =>
            {
                // The description is assigned directly to the view-model property on every edit.
                ViewModel.Description = txtDescription.Text;
            });
        }
    }
}
