/*
 * Shows and edits an appointment's recurrence settings on Android by keeping the widgets of the
 * RecurrencyView layout in step with an AppointmentRecurrencyVM in both directions. Each
 * constructor inflates the layout and looks up its widgets; BindToScreen must then be called once
 * with a view model before any event can fire. BindToScreen copies every view-model value into the
 * widgets and only then subscribes to both sides, so loading the initial values does not write
 * them back. After that, view-model PropertyChanged events update the matching widgets, and widget
 * events such as text, check, spinner and date changes write the user's input into the view model.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.ViewModels.Views.AppointmentView;

namespace Controls
{
    public class AppointmentRecurrencyView : LinearLayout
    {
        #region Fields
        /// <summary>
        /// Null until BindToScreen runs; every event handler reads it, which is why handlers are
        /// only subscribed inside BindToScreen.
        /// </summary>
        private AppointmentRecurrencyVM ViewModel;
        private TextView txtOccurence;
        /// <summary>
        /// Switch that turns recurrence on or off; unlike the other widgets it is public.
        /// </summary>
        public Switch chkRecurring;
        private AndroidX.GridLayout.Widget.GridLayout grdRecurrency;
        private EditText txtboxRecurrencePatternEvery;
        private StringSpinner spinnerRecurrencePatternEvery;
        private TextView txtRecurrencePatternOn;
        private TextView txtRecurrencePatternOnThe;
        private LinearLayout dayCheckBoxes;
        /// <summary>
        /// Seven day checkboxes; index i pairs with ViewModel.DayCheckBoxes[i] and with the label
        /// txtRecurrencePatternDaychkDays{i}, so the order of the chkDays0..chkDays6 ids must match
        /// the view model's day order.
        /// </summary>
        private AndroidX.AppCompat.Widget.AppCompatCheckBox[] chkDays = new AndroidX.AppCompat.Widget.AppCompatCheckBox[7];
        private StringSpinner ordinalDayCombo;
        private StringSpinner dayOfMonthCombo;
        private TextView txtRecurrencePatternOfTheMonth;
        private TextView txtRecurrencePatternOf;
        private StringSpinner monthOfYearCombo;
        private StringSpinner recurrencyEndCombo;
        private EditText txtboxRecurrencePatternEnds;
        private TextView txtRecurrencePatternInstances;
        private ButtonDatePicker dprRecurrenceEnd;
        #endregion
        #region Constructors

        public AppointmentRecurrencyView(Context context) : base(context)
        {
            Initialize();
        }

        /// <summary>
        /// Used by the Xamarin.Android runtime when it creates a managed wrapper for an existing
        /// Java object; it still inflates and looks up the children like the other constructors.
        /// </summary>
        public AppointmentRecurrencyView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }


        public AppointmentRecurrencyView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public AppointmentRecurrencyView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        
        /// <summary>
        /// Inflating with this view as root attaches the layout's children to this LinearLayout, so
        /// the FindViewById calls that follow search those children; each id must exist in
        /// RecurrencyView or the field stays null.
        /// </summary>
        private void Initialize()
        {
            Inflate(Context, Resource.Layout.RecurrencyView, this);
            txtOccurence = FindViewById<TextView>(Resource.Id.txtRecurrencePatternOccurrence);
            chkRecurring = FindViewById<Switch>(Resource.Id.chkRecurring);
            grdRecurrency = FindViewById<AndroidX.GridLayout.Widget.GridLayout>(Resource.Id.grdRecurrency);
            txtboxRecurrencePatternEvery = FindViewById<EditText>(Resource.Id.txtboxRecurrencePatternEvery);
            spinnerRecurrencePatternEvery = FindViewById<StringSpinner>(Resource.Id.spinnerRecurrencePatternEvery);
            txtRecurrencePatternOn = FindViewById<TextView>(Resource.Id.txtRecurrencePatternOn);
            var defaultColor = txtRecurrencePatternOn.CurrentTextColor;
            txtRecurrencePatternOnThe = FindViewById<TextView>(Resource.Id.txtRecurrencePatternOnThe);
            dayCheckBoxes = FindViewById<LinearLayout>(Resource.Id.dayCheckBoxes);
            chkDays[0] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays0);
            chkDays[1] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays1);
            chkDays[2] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays2);
            chkDays[3] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays3);
            chkDays[4] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays4);
            chkDays[5] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays5);
            chkDays[6] = FindViewById<AndroidX.AppCompat.Widget.AppCompatCheckBox>(Resource.Id.chkDays6);
            ordinalDayCombo = FindViewById<StringSpinner>(Resource.Id.ordinalDayCombo);
            dayOfMonthCombo = FindViewById<StringSpinner>(Resource.Id.dayOfMonthCombo);
            txtRecurrencePatternOfTheMonth = FindViewById<TextView>(Resource.Id.txtRecurrencePatternOfTheMonth);
            txtRecurrencePatternOf = FindViewById<TextView>(Resource.Id.txtRecurrencePatternOf);
            monthOfYearCombo = FindViewById<StringSpinner>(Resource.Id.monthOfYearCombo);
            recurrencyEndCombo = FindViewById<StringSpinner>(Resource.Id.recurrencyEndCombo);
            txtboxRecurrencePatternEnds = FindViewById<EditText>(Resource.Id.txtboxRecurrencePatternEnds);
            txtRecurrencePatternInstances = FindViewById<TextView>(Resource.Id.txtRecurrencePatternInstances);
            dprRecurrenceEnd = FindViewById<ButtonDatePicker>(Resource.Id.dprRecurrenceEnd);
            Orientation = Orientation.Vertical;
        }
        #endregion
        #region Methods

        /// <summary>
        /// Loads view-model state into the widgets, then wires both directions of change. It is
        /// expected to run once per view, because each call adds another set of subscriptions to
        /// the view model and the widgets.
        /// </summary>
        public void BindToScreen(AppointmentRecurrencyVM viewModel)
        {
            ViewModel = viewModel;
            // The day labels are read by fixed index 0..6, so the view model needs at least seven
            // DayCheckBoxes entries here.
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays0).Text = ViewModel.DayCheckBoxes[0].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays1).Text = ViewModel.DayCheckBoxes[1].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays2).Text = ViewModel.DayCheckBoxes[2].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays3).Text = ViewModel.DayCheckBoxes[3].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays4).Text = ViewModel.DayCheckBoxes[4].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays5).Text = ViewModel.DayCheckBoxes[5].Label;
            FindViewById<TextView>(Resource.Id.txtRecurrencePatternDaychkDays6).Text = ViewModel.DayCheckBoxes[6].Label;
            txtOccurence.Visibility = ViewModel.OccurrenceVisibility.ToVisibility();
            // Sets both the switch's visibility and the visibility of this whole view, before the
            // switch's state is loaded.
            SetRecurringVisible();
            chkRecurring.Checked = ViewModel.IsRecurrencyChecked;
            chkRecurring.Enabled = ViewModel.IsRecurrencyEnabled;
            grdRecurrency.Visibility = ViewModel.RecurrencyPatternVisibility.ToVisibility();
            // The number is written as text; for example TimeSpanNumber 2 shows "2". This happens
            // before the TextChanged handler is attached, so it does not write back.
            txtboxRecurrencePatternEvery.Text = ViewModel.TimeSpanNumber.ToString();
            txtboxRecurrencePatternEvery.Enabled = ViewModel.RecurrencyPatternEnabled;
            this.spinnerRecurrencePatternEvery.SetItems(ViewModel.TimeSpanItemsSource, ViewModel.TimeSpanSelectedItem);
            this.spinnerRecurrencePatternEvery.Enabled = ViewModel.RecurrencyPatternEnabled;
            txtRecurrencePatternOn.Visibility = ViewModel.OnTextBlockVisibility.ToVisibility();
            txtRecurrencePatternOnThe.Visibility = ViewModel.OnTheTextBlockVisibility.ToVisibility();
            dayCheckBoxes.Visibility = ViewModel.DayCheckBoxesVisibility.ToVisibility();
            // Loops by the view model's day count while indexing the seven-slot chkDays array, so
            // the two sizes are expected to agree.
            for (int i = 0; i < ViewModel.DayCheckBoxes.Count; i++)
            {
                var d = ViewModel.DayCheckBoxes[i];
                chkDays[i].Checked = d.IsChecked;
            }
            for (int i = 0; i < ViewModel.DayCheckBoxes.Count; i++)
            {
                chkDays[i].Enabled = ViewModel.RecurrencyPatternEnabled;
            }
            ordinalDayCombo.SetItems(ViewModel.OrdinalDayComboItemsSource, ViewModel.OrdinalDayComboSelectedItem);
            // The ordinal-day spinner shares DayOfMonthComboVisibility with the day-of-month
            // spinner, so both appear or hide together.
            ordinalDayCombo.Visibility = ViewModel.DayOfMonthComboVisibility.ToVisibility();
            ordinalDayCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
            dayOfMonthCombo.SetItems(ViewModel.DayOfMonthComboItemsSource, ViewModel.DayOfMonthComboSelectedItem);
            dayOfMonthCombo.Visibility = ViewModel.DayOfMonthComboVisibility.ToVisibility();
            dayOfMonthCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
            txtRecurrencePatternOfTheMonth.Visibility = ViewModel.OfTheMonthTextBlockLabelVisibility.ToVisibility();
            // The "of" label and the month spinner share YearControlsVisibility.
            txtRecurrencePatternOf.Visibility = ViewModel.YearControlsVisibility.ToVisibility();
            monthOfYearCombo.SetItems(ViewModel.MonthComboItemsSource, ViewModel.MonthComboSelectedItem);
            monthOfYearCombo.Visibility = ViewModel.YearControlsVisibility.ToVisibility();
            monthOfYearCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
            recurrencyEndCombo.SetItems(ViewModel.RecurrencyEndItemsSource, ViewModel.RecurrencyEndSelectedItem);
            recurrencyEndCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
            txtboxRecurrencePatternEnds.Text = ViewModel.NumberOfRepititions.ToString();
            // The repetition-count box and its "instances" label share
            // RecurrencyEndInstanceVisibility, while the date picker uses its own
            // RecurrencyEndOnDateVisibility, so the view model decides which end mode is shown.
            txtboxRecurrencePatternEnds.Visibility = ViewModel.RecurrencyEndInstanceVisibility.ToVisibility();
            txtboxRecurrencePatternEnds.Enabled = ViewModel.RecurrencyPatternEnabled;
            txtRecurrencePatternInstances.Visibility = ViewModel.RecurrencyEndInstanceVisibility.ToVisibility();
            dprRecurrenceEnd.Date = ViewModel.EndDate;
            dprRecurrenceEnd.Visibility = ViewModel.RecurrencyEndOnDateVisibility.ToVisibility();
            dprRecurrenceEnd.Enabled = ViewModel.RecurrencyPatternEnabled;
            // View-to-model and model-to-view subscriptions are added only after every widget
            // holds the view model's value, so the Text, Checked and SetItems calls above cannot
            // raise handlers that write into ViewModel.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            for (int i = 0; i < ViewModel.DayCheckBoxes.Count; i++)
            {
                // Each day entry raises its own PropertyChanged, separate from the main view
                // model's event, so it needs its own handler.
                ViewModel.DayCheckBoxes[i].PropertyChanged += AppointmentRecurrencyView_PropertyChanged;
            }
            //register events
            chkRecurring.CheckedChange += ChkRecurring_CheckedChange;
            txtboxRecurrencePatternEvery.TextChanged += TxtboxRecurrencePatternEvery_TextChanged;
            this.spinnerRecurrencePatternEvery.SelectedItemChanged += SpinnerRecurrencePatternEvery_SelectedItemChanged;
        
            ordinalDayCombo.SelectedItemChanged += OrdinalDayCombo_SelectedItemChanged;
            dayOfMonthCombo.SelectedItemChanged += DayOfMonthCombo_SelectedItemChanged;
            monthOfYearCombo.SelectedItemChanged += MonthOfYearCombo_SelectedItemChanged;
            recurrencyEndCombo.SelectedItemChanged += RecurrencyEndCombo_SelectedItemChanged;
            
            txtboxRecurrencePatternEnds.TextChanged += TxtboxRecurrencePatternEnds_TextChanged;
            dprRecurrenceEnd.DateSelected += DprRecurrenceEnd_DateSelected;

            // Same handler for all seven checkboxes; the handler finds which one fired by
            // comparing the sender with the array entries.
            for (int i = 0; i < chkDays.Length; i++)
            {
                chkDays[i].CheckedChange += AppointmentRecurrencyView_CheckedChange;
            }
        }

        /// <summary>
        /// The whole view's visibility is recomputed only here, alongside the switch's visibility.
        /// </summary>
        private void SetRecurringVisible()
        {
            chkRecurring.Visibility = ViewModel.IsRecurrencyVisibility.ToVisibility();
            Visibility = ViewModel.RecurrenceViewVisibility.ToVisibility();
        }

        /// <summary>
        /// Handles a change on a single day entry: the sender is located in DayCheckBoxes by
        /// reference and the checkbox at that index is updated. It runs for any property name
        /// raised by the entry, not only IsChecked.
        /// </summary>
        private void AppointmentRecurrencyView_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var source = ViewModel.DayCheckBoxes.FindIndex(x => x == sender);
            // Writes only when the states differ, so a change that began at the checkbox and has
            // already reached the view model is not pushed back onto the same checkbox.
            if (chkDays[source].Checked != ViewModel.DayCheckBoxes[source].IsChecked)
            {
                chkDays[source].Checked = ViewModel.DayCheckBoxes[source].IsChecked;
            }
        }

        /// <summary>
        /// Maps each view-model property name to the widget or widgets showing it; names with no
        /// case fall to default and change nothing.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewModel.IsRecurrencyChecked):
                    chkRecurring.Checked = ViewModel.IsRecurrencyChecked;
                    break;
                case nameof(ViewModel.IsRecurrencyEnabled):
                    chkRecurring.Enabled = ViewModel.IsRecurrencyEnabled;
                    break;
                case nameof(ViewModel.IsRecurrencyVisibility):
                    SetRecurringVisible();
                    break;
                case nameof(ViewModel.RecurrencyPatternVisibility):
                    grdRecurrency.Visibility = ViewModel.RecurrencyPatternVisibility.ToVisibility();
                    break;
                // One flag enables or disables every pattern input together, including all day
                // checkboxes.
                case nameof(ViewModel.RecurrencyPatternEnabled):
                    txtboxRecurrencePatternEvery.Enabled = ViewModel.RecurrencyPatternEnabled;
                    spinnerRecurrencePatternEvery.Enabled = ViewModel.RecurrencyPatternEnabled;
                    ordinalDayCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
                    dayOfMonthCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
                    monthOfYearCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
                    recurrencyEndCombo.Enabled = ViewModel.RecurrencyPatternEnabled;
                    txtboxRecurrencePatternEnds.Enabled = ViewModel.RecurrencyPatternEnabled;
                    dprRecurrenceEnd.Enabled = ViewModel.RecurrencyPatternEnabled;
                    for (int i = 0; i < ViewModel.DayCheckBoxes.Count; i++)
                    {
                        chkDays[i].Enabled = ViewModel.RecurrencyPatternEnabled;
                    }
                    break;
                case nameof(ViewModel.TimeSpanNumber):
                    var tspan = ViewModel.TimeSpanNumber.ToString();
                    // Text is replaced only when it differs. Setting an EditText's Text raises
                    // TextChanged, which parses and writes TimeSpanNumber again; when the user
                    // types "3", the handler stores 3, and if the view model then raises
                    // TimeSpanNumber the strings "3" and "3" match and the box is left as typed.
                    if (txtboxRecurrencePatternEvery.Text != tspan)
                    {
                        txtboxRecurrencePatternEvery.Text = tspan;
                    }
                    break;
                case nameof(ViewModel.TimeSpanSelectedItem):
                    spinnerRecurrencePatternEvery.SetSelectedItem(ViewModel.TimeSpanSelectedItem);
                    break;
                case nameof(ViewModel.OnTextBlockVisibility):
                    txtRecurrencePatternOn.Visibility = ViewModel.OnTextBlockVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.OnTheTextBlockVisibility):
                    txtRecurrencePatternOnThe.Visibility = ViewModel.OnTheTextBlockVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.DayCheckBoxesVisibility):
                    dayCheckBoxes.Visibility = ViewModel.DayCheckBoxesVisibility.ToVisibility();
                    break;
                // When the ordinal list is replaced, the current selection is kept if the new list
                // contains an item equal to it under ==; otherwise the first item is selected.
                // First throws InvalidOperationException if the new list is empty.
                case nameof(ViewModel.OrdinalDayComboItemsSource):
                    var ordinalItems = ViewModel.OrdinalDayComboItemsSource;
                    var selected = ordinalItems.FirstOrDefault(i => i == ViewModel.OrdinalDayComboSelectedItem);
                    selected = selected ?? ordinalItems.First();
                    ordinalDayCombo.SetItems(ordinalItems, selected);
                    break;
                case nameof(ViewModel.OrdinalDayComboSelectedItem):
                    ordinalDayCombo.SetSelectedItem(ViewModel.OrdinalDayComboSelectedItem);
                    break;
                case nameof(ViewModel.DayOfMonthComboVisibility):
                    ordinalDayCombo.Visibility = ViewModel.DayOfMonthComboVisibility.ToVisibility();
                    dayOfMonthCombo.Visibility = ViewModel.DayOfMonthComboVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.DayOfMonthComboSelectedItem):
                    dayOfMonthCombo.SetSelectedItem(ViewModel.DayOfMonthComboSelectedItem);
                    break;
                case nameof(ViewModel.OfTheMonthTextBlockLabelVisibility):
                    txtRecurrencePatternOfTheMonth.Visibility = ViewModel.OfTheMonthTextBlockLabelVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.YearControlsVisibility):
                    txtRecurrencePatternOf.Visibility = ViewModel.YearControlsVisibility.ToVisibility();
                    monthOfYearCombo.Visibility = ViewModel.YearControlsVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.MonthComboSelectedItem):
                    monthOfYearCombo.SetSelectedItem(ViewModel.MonthComboSelectedItem);
                    break;
                case nameof(ViewModel.RecurrencyEndSelectedItem):
                    recurrencyEndCombo.SetSelectedItem(ViewModel.RecurrencyEndSelectedItem);
                    break;
                // Same guard as TimeSpanNumber: the repetition text is only replaced when its
                // string differs, which avoids re-raising TextChanged with the same value.
                case nameof(ViewModel.NumberOfRepititions):
                    var numofrep = ViewModel.NumberOfRepititions.ToString();
                    if (txtboxRecurrencePatternEnds.Text != numofrep)
                    {
                        txtboxRecurrencePatternEnds.Text = numofrep;
                    }
                    break;
                case nameof(ViewModel.RecurrencyEndInstanceVisibility):
                    txtboxRecurrencePatternEnds.Visibility = ViewModel.RecurrencyEndInstanceVisibility.ToVisibility();
                    txtRecurrencePatternInstances.Visibility = ViewModel.RecurrencyEndInstanceVisibility.ToVisibility();
                    break;
                case nameof(ViewModel.EndDate):
                    dprRecurrenceEnd.Date = ViewModel.EndDate;
                    break;
                case nameof(ViewModel.RecurrencyEndOnDateVisibility):
                    dprRecurrenceEnd.Visibility = ViewModel.RecurrencyEndOnDateVisibility.ToVisibility();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies the switch state into the view model; any exception thrown while the view model
        /// reacts is passed to GlobalExceptionHandler.HandleUnexpectedErrorFatal instead of leaving
        /// the Android callback.
        /// </summary>
        private void ChkRecurring_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.IsRecurrencyChecked = chkRecurring.Checked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
            
        }

        /// <summary>
        /// Parses the whole text on every edit. For example "12" sets TimeSpanNumber to 12, while
        /// "", "-" or "abc", or a value beyond Int32 such as "99999999999", fails TryParse and
        /// leaves the view model unchanged, so the box can show text the model does not hold.
        /// </summary>
        private void TxtboxRecurrencePatternEvery_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (Int32.TryParse(txtboxRecurrencePatternEvery.Text, out int n))
                {
                    ViewModel.TimeSpanNumber = n;
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
            
        }

        /// <summary>
        /// The cast expects the spinner to hold TimespanModel items, the kind passed in from
        /// TimeSpanItemsSource in BindToScreen.
        /// </summary>
        private void SpinnerRecurrencePatternEvery_SelectedItemChanged(object obj)
        {
            TimespanModel item = (TimespanModel)obj;
            ViewModel.TimeSpanSelectedItem = item;
            
        }

        /// <summary>
        /// Finds the sender's index in chkDays by reference and copies that checkbox's state into
        /// the matching day entry, which may then raise the per-day PropertyChanged handled above.
        /// </summary>
        private void AppointmentRecurrencyView_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                var source = chkDays.ToList().FindIndex(x => x == sender);
                ViewModel.DayCheckBoxes[source].IsChecked = chkDays[source].Checked; 
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Expects OrdinalDayModel items, as loaded from OrdinalDayComboItemsSource.
        /// </summary>
        private void OrdinalDayCombo_SelectedItemChanged(object obj)
        {
            OrdinalDayModel item = (OrdinalDayModel)obj;
            ViewModel.OrdinalDayComboSelectedItem = item;
            
        }

        /// <summary>
        /// Expects DayOfMonthModel items, as loaded from DayOfMonthComboItemsSource.
        /// </summary>
        private void DayOfMonthCombo_SelectedItemChanged(object obj)
        {
            DayOfMonthModel item = (DayOfMonthModel)obj;
            ViewModel.DayOfMonthComboSelectedItem = item;
        }

        /// <summary>
        /// Expects MonthModel items, as loaded from MonthComboItemsSource.
        /// </summary>
        private void MonthOfYearCombo_SelectedItemChanged(object obj)
        {
            MonthModel item = (MonthModel)obj;
            ViewModel.MonthComboSelectedItem = item;
        }

        /// <summary>
        /// Expects RecurrencyEndModel items; the view model can react by changing which end-mode
        /// widgets are visible.
        /// </summary>
        private void RecurrencyEndCombo_SelectedItemChanged(object obj)
        {
            RecurrencyEndModel item = (RecurrencyEndModel)obj;
            ViewModel.RecurrencyEndSelectedItem = item;
        }

        /// <summary>
        /// Same parsing as the "every" box: for example "5" sets NumberOfRepititions to 5, while
        /// empty or non-numeric text leaves the stored count unchanged.
        /// </summary>
        private void TxtboxRecurrencePatternEnds_TextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            try
            {
                if (Int32.TryParse(txtboxRecurrencePatternEnds.Text, out int n))
                {
                    ViewModel.NumberOfRepititions = n;
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Passes the picked date straight to the view model; if the view model raises EndDate, the
        /// case above writes it back to the picker's Date.
        /// </summary>
        private void DprRecurrenceEnd_DateSelected(DateTime newDate)
        {
            ViewModel.EndDate = newDate;
        }
        #endregion
    }
}
