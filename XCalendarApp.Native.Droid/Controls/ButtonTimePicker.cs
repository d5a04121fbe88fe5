using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.Native.Droid.Views.Main;

namespace Controls
{
    /// <summary>
    /// Picker button for the time of day of a date and time: it shows the time and opens the time
    /// dialog when clicked. A picked time keeps the day of Time.
    /// </summary>
    public class ButtonTimePicker : ButtonPickerBase
    {
        private DateTime time;

        public ButtonTimePicker(Context context) : base(context)
        {
            Initialize();
        }

        public ButtonTimePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonTimePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ButtonTimePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Raised only by a pick in the dialog that changes the time, never by setting Time.
        /// </summary>
        public event Action<DateTime> TimeSelected;

        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
                Text = value.ToTimeFormat();
            }
        }

        private void Initialize()
        {
            Click += ButtonTimePicker_Click;
        }

        private void ButtonTimePicker_Click(object sender, EventArgs e)
        {
            try
            {
                MainActivity.Instance.HideKeyboard();

                // The dialog follows the same 24-hour setting as the text on the button.
                bool is24HourView = ApplicationSettings.Instance.TimeDisplayFormat == BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24;

                var frag = new TimePickerFragment(Time, is24HourView);
                frag.TimeSelectedHandler += Frag_TimeSelectedHandler;
                frag.Show(MainActivity.Instance.SupportFragmentManager, null);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void Frag_TimeSelectedHandler(DateTime newTime)
        {
            try
            {
                var oldTime = Time;

                Time = newTime;

                if (oldTime != newTime)
                {
                    TimeSelected?.Invoke(newTime);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
