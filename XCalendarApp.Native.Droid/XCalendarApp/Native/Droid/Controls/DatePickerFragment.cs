/*
 * Dialog fragment that shows a date picker starting at a default date and raises
 * DateSelectedHandler with the picked date. The picker can be limited to a minimum date and can
 * use a chosen first day of the week. .NET months start at 1 and the Android picker's months start
 * at 0, so the code converts between them in both directions. The dialog is styled with the app's
 * background drawable and colour.
 */
using System;
using Android.App;
using Android.Content;
using XCalendarApp.Native.Droid.Views.Main;
using Android.Graphics;
using AndroidX.Fragment.App;
using Android.OS;
using Android.Widget;
using PrideTia.Apps.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Controls
{
    public class DatePickerFragment : AndroidX.Fragment.App.DialogFragment, DatePickerDialog.IOnDateSetListener
    {
        private DateTime defaultDate;
        private DateTime? minimumDateTime;
        private DayOfWeek firstDayOfWeek;

        public DatePickerFragment(DateTime defaultDate, DateTime? minimumDateTime, DayOfWeek firstDayOfWeek)
        {
            this.defaultDate = defaultDate;
            this.minimumDateTime = minimumDateTime;
            this.firstDayOfWeek = firstDayOfWeek;
        }

        public DatePickerFragment()
        {
            // On this path the minimum date stays null and firstDayOfWeek stays at its default,
            // Sunday.
            defaultDate = DateTime.Today;
        }

        public event Action<DateTime> DateSelectedHandler;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            DatePickerDialog dialog = new DatePickerDialog(Activity, this, defaultDate.Year, defaultDate.Month - 1, defaultDate.Day);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                dialog.DatePicker.FirstDayOfWeek = ConvertToJavaDayOfWeek(firstDayOfWeek);

            if (minimumDateTime != null)
            {
                var datetime = minimumDateTime.Value;

                Java.Util.Calendar c = Java.Util.Calendar.Instance;
                // Clear resets the time fields, so MinDate is midnight at the start of the minimum
                // day in the device time zone. A March minimum date passes month 2 to Set.
                c.Clear();
                c.Set(datetime.Year, datetime.Month - 1, datetime.Day);
                dialog.DatePicker.MinDate = c.TimeInMillis;
            }

            // MainActivity.Instance must be set when the dialog is created, because the background
            // colour comes from its resources.
            var backgroundColor = MainActivity.Instance.Resources.GetColorExt(Resource.Color.colorBackground);
            dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog_background);
            dialog.DatePicker.SetBackgroundColor(backgroundColor);

            return dialog;

        }

        private int ConvertToJavaDayOfWeek(DayOfWeek dayOfWeek)
        {
            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return (int)Android.Icu.Util.Calendar.Sunday;
                case DayOfWeek.Monday:
                    return (int)Android.Icu.Util.Calendar.Monday;
                case DayOfWeek.Tuesday:
                    return (int)Android.Icu.Util.Calendar.Tuesday;
                case DayOfWeek.Wednesday:
                    return (int)Android.Icu.Util.Calendar.Wednesday;
                case DayOfWeek.Thursday:
                    return (int)Android.Icu.Util.Calendar.Thursday;
                case DayOfWeek.Friday:
                    return (int)Android.Icu.Util.Calendar.Friday;
                case DayOfWeek.Saturday:
                    return (int)Android.Icu.Util.Calendar.Saturday;
                default:
                    throw new ArgumentException();
            }
        }

        public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
        {
            // Adds one back to the zero-based month from the picker, so month 0 becomes January.
            var selectedDate = new DateTime(year, monthOfYear + 1, dayOfMonth);

            DateSelectedHandler?.Invoke(selectedDate);
        }
    }
}
