/*
 * Dialog fragment that shows the platform date picker for an optional DateOnly and reports the
 * chosen day through DateSelectedHandler. A null starting date becomes today when the dialog is
 * built. The optional minimum date and first weekday are applied to the picker, and OnDateSet
 * turns the dialog's zero-based month back into a DateOnly. ButtonNullableDatePicker creates one
 * on each tap and listens for the chosen day.
 */
using Android.App;
using Android.OS;
using System;
using AndroidX.Fragment.App;
using Android.Widget;
using BraneLin.Apps.Common.DateTimes;
using DateOnly = System.DateOnly;
using Android.Content;
using Android.Graphics;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Native.Droid;

namespace Controls
{
    public class NullableDatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        //==============================================================================
        #region Private Fields

        private DateOnly? defaultDate;
        /// <summary>
        /// Only the year, month and day are used; the time part has no effect.
        /// </summary>
        private DateTime? minimumDateTime;
        /// <summary>
        /// Null leaves the picker's default first day.
        /// </summary>
        private DayOfWeek? firstDayOfWeek;

        #endregion
        //==============================================================================
        #region Public Events

        public event Action<DateOnly> DateSelectedHandler;

        #endregion
        //==============================================================================
        #region Constructors

        public NullableDatePickerFragment()
        {
        }

        public NullableDatePickerFragment(DateOnly? defaultDate, DateTime? minimumDateTime, DayOfWeek? firstDayOfWeek)
        {
            this.defaultDate = defaultDate;
            this.minimumDateTime = minimumDateTime;
            this.firstDayOfWeek = firstDayOfWeek;
        }

        #endregion
        //==============================================================================
        #region Overriden Methods

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // The fallback is stored in the field, so a later rebuild of the dialog from this
            // instance keeps the same day.
            if (defaultDate is null)
            {
                // DateTime.Now gives the current local time; only its date parts are kept.
                DateTime now = DateTime.Now;
                defaultDate = new DateOnly(now.Year, now.Month, now.Day);
            }

            // Months are zero-based in the platform dialog; a March default date is passed as 2.
            DatePickerDialog picker = new DatePickerDialog(Activity, this, defaultDate.Value.Year, defaultDate.Value.Month - 1, defaultDate.Value.Day);

            // FirstDayOfWeek can only be set from Lollipop (API 21) on.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && firstDayOfWeek != null)
            {
                picker.DatePicker.FirstDayOfWeek = ConvertToJavaDayOfWeek(firstDayOfWeek.Value);
            }

            if (minimumDateTime is object)
            {
                var minDateTime = minimumDateTime.Value;
                var minDateCalendar = Java.Util.Calendar.Instance;
                // Clearing first zeroes the time fields, so MinDate becomes local midnight of the
                // minimum day rather than the current time on that day.
                minDateCalendar.Clear();
                minDateCalendar.Set(minDateTime.Year, minDateTime.Month - 1, minDateTime.Day);

                picker.DatePicker.MinDate = minDateCalendar.TimeInMillis;
            }

            // Set the colors
            Color datePickerBackground = XDependencyService.Get<IMainActivityAccessor>().MainActivity.Resources.GetColorExt(Resource.Color.datetime_dialog_background);

            picker.Window.SetBackgroundDrawableResource(PrideTia.Apps.Native.Droid.Resource.Drawable.bg_datetime_dialog);

            picker.DatePicker.SetBackgroundColor(datePickerBackground);

            return picker;
        }

        #endregion
        //==============================================================================
        #region Private Helper Methods

        private int ConvertToJavaDayOfWeek(DayOfWeek dayOfWeek)
        {
            // Produces Java Calendar's day constants, Sunday 1 through Saturday 7; .NET's
            // DayOfWeek starts at Sunday 0, so each value is one higher.
            return dayOfWeek switch
            {
                DayOfWeek.Sunday => 1,
                DayOfWeek.Monday => 2,
                DayOfWeek.Tuesday => 3,
                DayOfWeek.Wednesday => 4,
                DayOfWeek.Thursday => 5,
                DayOfWeek.Friday => 6,
                DayOfWeek.Saturday => 7,
                _ => throw new ArgumentException()
            };
        }

        #endregion
        //==============================================================================
        #region DatePickerDialog.IOnDateSetListener Implementation

        void DatePickerDialog.IOnDateSetListener.OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Month index 0 from the dialog becomes January (1).
            DateOnly newDate = new DateOnly(year, monthOfYear + 1, dayOfMonth);

            // Raised on every confirmed pick; ButtonNullableDatePicker decides for itself whether
            // the day changed.
            DateSelectedHandler?.Invoke(newDate);
        }

        #endregion
        //==============================================================================
    }
}
