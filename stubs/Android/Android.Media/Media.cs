// Stands in for Mono.Android's Android.Media: the default ringtone URIs and audio attributes.
namespace Android.Media
{
    public enum RingtoneType
    {
        Ringtone = 1,
        Notification = 2,
        Alarm = 4
    }

    public static class RingtoneManager
    {
        public static Android.Net.Uri GetDefaultUri(RingtoneType type) => Android.Net.Uri.Parse(type switch
        {
            RingtoneType.Notification => "content://settings/system/notification_sound",
            RingtoneType.Alarm => "content://settings/system/alarm_alert",
            _ => "content://settings/system/ringtone"
        });
    }

    public class AudioAttributes : Java.Lang.Object
    {
    }
}
