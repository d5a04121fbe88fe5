// Stands in for Mono.Android's Java.Util.Calendar and Java.Util.Locale (the parts the app calls).
using System.Globalization;

namespace Java.Util
{
    public class Calendar : Java.Lang.Object
    {
        private DateTime _local = DateTime.Now;

        public static Calendar Instance => new Calendar();

        /// <summary>Milliseconds since 1970-01-01 UTC of the calendar's local date and time.</summary>
        public long TimeInMillis
        {
            get => new DateTimeOffset(DateTime.SpecifyKind(_local, DateTimeKind.Local)).ToUnixTimeMilliseconds();
            set => _local = DateTimeOffset.FromUnixTimeMilliseconds(value).LocalDateTime;
        }

        public void Clear() { _local = new DateTime(1970, 1, 1); }

        /// <summary>Sets year, month (0-based as in Java) and day of month.</summary>
        public void Set(int year, int month, int day) { _local = new DateTime(year, month + 1, day, _local.Hour, _local.Minute, _local.Second); }
    }

    public class Locale : Java.Lang.Object
    {
        private readonly CultureInfo _culture;

        public Locale(CultureInfo culture) { _culture = culture; }

        /// <summary>The current culture of this process, in Java's form (language_COUNTRY).</summary>
        public static Locale Default => new Locale(CultureInfo.CurrentCulture);

        public override string ToString() => _culture.Name.Replace('-', '_');
    }
}
