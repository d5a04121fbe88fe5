// Stands in for Mono.Android's Android.Provider: the settings actions and the contacts contract names the app uses.
namespace Android.Provider
{
    /// <summary>
    /// Holds the settings action strings and contacts contract names as constants; the contacts
    /// content URI is parsed once.
    /// </summary>
    public static class Settings
    {
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionRequestScheduleExactAlarm = "android.settings.REQUEST_SCHEDULE_EXACT_ALARM";
    }

    public static class ContactsContract
    {
        public static class Contacts
        {
            public static Android.Net.Uri ContentUri { get; } = Android.Net.Uri.Parse("content://com.android.contacts/contacts");
        }

        public static class ContactsColumns
        {
            public const string DisplayName = "display_name";
        }

        public static class CommonDataKinds
        {
            public static class Email
            {
                public const string ContentType = "vnd.android.cursor.dir/email_v2";

                public static class InterfaceConsts
                {
                    public const string Data1 = "data1";
                }
            }
        }
    }
}
