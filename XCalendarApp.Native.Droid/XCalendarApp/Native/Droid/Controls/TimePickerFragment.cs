/*
 * Dialog fragment that shows a time picker at a default hour and minute, in 24-hour or 12-hour
 * form, and raises TimeSelectedHandler with the chosen time.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;

namespace XCalendarApp.Native.Droid.Controls
{
    public class TimePickerFragment : AndroidX.Fragment.App.DialogFragment, TimePickerDialog.IOnTimeSetListener
    {
        private DateTime defaultTime;
        private bool is24HourView;

        public TimePickerFragment(DateTime defaultTime, bool is24HourView)
        {
            this.defaultTime = defaultTime;
            this.is24HourView = is24HourView;
        }

        public TimePickerFragment()
        {
            // On this path is24HourView stays false, so the picker uses the 12-hour form.
            defaultTime = DateTime.Now;
        }

        public event Action<DateTime> TimeSelectedHandler;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            TimePickerDialog dialog = new TimePickerDialog(Activity, this, defaultTime.Hour, defaultTime.Minute, is24HourView);
            dialog.Window.SetBackgroundDrawableResource(Resource.Drawable.dialog_background);
            return dialog;
        }

        public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
        {
            // The date part comes from defaultTime and the seconds are set to zero, so only the
            // hour and minute change.
            var selectedDate = new DateTime(defaultTime.Year, defaultTime.Month, defaultTime.Day, hourOfDay, minute, 0);
            TimeSelectedHandler?.Invoke(selectedDate);
        }
    }
}
