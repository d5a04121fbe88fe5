// Stands in for Mono.Android's Android.Icu.Util.Calendar day-of-week constants (1 = Sunday ... 7 = Saturday).
namespace Android.Icu.Util
{
    public static class Calendar
    {
        public const int Sunday = 1;
        public const int Monday = 2;
        public const int Tuesday = 3;
        public const int Wednesday = 4;
        public const int Thursday = 5;
        public const int Friday = 6;
        public const int Saturday = 7;
    }
}
