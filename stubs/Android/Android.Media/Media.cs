// Stands in for Mono.Android's Android.Media: the default ringtone URIs and audio attributes.
namespace Android.Media
{
    public enum RingtoneType
    {
        Notification = 2
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse("content://settings/system/notification_sound");
    }

    public class AudioAttributes : Java.Lang.Object
    {
    }
}
