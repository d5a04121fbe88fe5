using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using BraneLin.Apps.Common.DateTimes;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.Native.Droid.Views.Main;

namespace Controls
{
    /// <summary>
    /// Picker button for the day of a date and time: it shows the day and opens the date dialog
    /// when clicked. A picked day keeps the time of day of Date.
    /// </summary>
    public class ButtonDatePicker : ButtonPickerBase
    {
        private DateTime date;

        public ButtonDatePicker(Context context) : base(context)
        {
            Initialize();
        }

        public ButtonDatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ButtonDatePicker(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Raised only by a pick in the dialog that changes the day, never by setting Date.
        /// </summary>
        public event Action<DateTime> DateSelected;

        public DateTime Date
        {
            get
            {
                return date;
            }
            set
            {
                date = value;
                Text = value.ToSemiLongDate();
            }
        }

        /// <summary>
        /// Days before this one cannot be picked; only its day counts.
        /// </summary>
        public DateTime? MinimumDate { get; set; }

        private void Initialize()
        {
            Click += ButtonDatePicker_Click;
        }

        private void ButtonDatePicker_Click(object sender, EventArgs e)
        {
            try
            {
                MainActivity.Instance.HideKeyboard();

                var frag = new XCalendarApp.Native.Droid.Controls.DatePickerFragment(Date, MinimumDate, ApplicationSettings.Instance.FirstDayOfWeek);
                frag.DateSelectedHandler += Frag_DateSelectedHandler;
                frag.Show(MainActivity.Instance.SupportFragmentManager, null);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void Frag_DateSelectedHandler(DateTime selectedDate)
        {
            try
            {
                // The dialog gives midnight of the picked day; the time of day stays as it was.
                var newDate = selectedDate.Date + Date.TimeOfDay;
                var oldDate = Date;

                Date = newDate;

                if (oldDate != newDate)
                {
                    DateSelected?.Invoke(newDate);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
