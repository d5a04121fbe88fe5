// Stands in for Mono.Android's Android.Widget.DatePicker and TimePicker: they hold the value the user sets
// (host hooks UpdateDate / Hour, Minute); the date is kept at or after MinDate.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class DatePicker : FrameLayout
    {
        private DateTime _date = DateTime.Today;
        private long _minDate = long.MinValue;

        public DatePicker(Context context) : base(context) { }

        public DatePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Year => _date.Year;

        /// <summary>0-based, as in Java.</summary>
        public int Month => _date.Month - 1;

        public int DayOfMonth => _date.Day;

        /// <summary>1 = Sunday ... 7 = Saturday.</summary>
        public int FirstDayOfWeek { get; set; } = 1;

        public DateTime DateTime
        {
            get => _date;
            set => SetDate(value.Date);
        }

        /// <summary>Milliseconds since 1970 (UTC) of the earliest date.</summary>
        public long MinDate
        {
            get => _minDate;
            set
            {
                _minDate = value;
                SetDate(_date);
            }
        }

        public void UpdateDate(int year, int month, int dayOfMonth) => SetDate(new DateTime(year, month + 1, dayOfMonth));

        private void SetDate(DateTime date)
        {
            if (_minDate != long.MinValue)
            {
                var min = DateTimeOffset.FromUnixTimeMilliseconds(_minDate).LocalDateTime.Date;
                if (date < min) date = min;
            }
            _date = date;
        }
    }

    public class TimePicker : FrameLayout
    {
        public TimePicker(Context context) : base(context) { }

        public TimePicker(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int Hour { get; set; }

        public int Minute { get; set; }

        public bool Is24HourView { get; set; }
    }
}
