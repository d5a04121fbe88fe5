/*
 * Dialog fragment that shows the platform date picker for a non-null DateTime and reports the
 * chosen day through DateSelectedHandler. A caller builds it with a starting date, an optional
 * minimum and an optional first weekday, then shows it. OnCreateDialog turns these into a
 * DatePickerDialog with this fragment as its listener, and OnDateSet converts the result back into
 * a DateTime at midnight.
 */
using Android.App;
using Android.OS;
using System;
using AndroidX.Fragment.App;
using Android.Content;
using Android.Graphics;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Native.Droid;

namespace Controls
{
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        //==============================================================================
        #region Private Fields

        private DateTime defaultDate;
        /// <summary>
        /// When set, only its year, month and day limit the picker; the time of day is ignored.
        /// </summary>
        private DateTime? minimumDateTime;
        /// <summary>
        /// Null keeps the picker's default first day.
        /// </summary>
        private DayOfWeek? firstDayOfWeek;

        #endregion
        //==============================================================================
        #region Public Events

        public event Action<DateTime> DateSelectedHandler;

        #endregion
        //==============================================================================
        #region Constructors

        public DatePickerFragment()
        {
            // Without arguments the picker starts on today and has no minimum or first-weekday
            // setting.
            defaultDate = DateTime.Today;
        }

        public DatePickerFragment(DateTime defaultDate, DateTime? minimumDateTime, DayOfWeek? firstDayOfWeek)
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
            // The platform dialog counts months from 0, so one is subtracted; a default date in
            // March is passed as month 2.
            DatePickerDialog picker = new DatePickerDialog(Activity, this, defaultDate.Year, defaultDate.Month - 1, defaultDate.Day);

            // DatePicker.FirstDayOfWeek exists only from Lollipop (API 21) on, so older devices
            // skip it.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && firstDayOfWeek != null)
            {
                picker.DatePicker.FirstDayOfWeek = ConvertToJavaDayOfWeek(firstDayOfWeek.Value);
            }

            if (minimumDateTime is object)
            {
                var minDateTime = minimumDateTime.Value;
                var minDateCalendar = Java.Util.Calendar.Instance;
                // Clear resets every field, including hour, minute, second and millisecond, so
                // after Set the calendar holds midnight of that day in the device time zone rather
                // than the current time of day.
                minDateCalendar.Clear();
                minDateCalendar.Set(minDateTime.Year, minDateTime.Month - 1, minDateTime.Day);

                // MinDate takes milliseconds since the Unix epoch, which TimeInMillis supplies.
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
            // Maps to Java's Calendar day constants, which run from Sunday as 1 to Saturday as 7,
            // whereas .NET numbers Sunday as 0.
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
            // Adds the month offset back; month index 11 from the dialog becomes December (12).
            DateTime newDate = new DateTime(year, monthOfYear + 1, dayOfMonth);

            DateSelectedHandler?.Invoke(newDate);
        }

        #endregion
        //==============================================================================
    }
}
