// Stands in for Mono.Android's Android.App notifications: Notification.Builder keeps what it is given,
// NotificationManager records the channels and the notifications posted (host hooks Active, History,
// NotificationsEnabled, Importance).
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Service.Notification;

namespace Android.App
{
    [Flags]
    public enum NotificationDefaults
    {
        Sound = 1,
        Vibrate = 2
    }

    public enum NotificationImportance
    {
        None = 0,
        Default = 3,
        High = 4
    }

    public enum NotificationPriority
    {
        High = 1
    }

    public enum NotificationVisibility
    {
        Private = 0,
        Public = 1
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Bitmap LargeIcon { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public string Category { get; internal set; }
        public NotificationDefaults Defaults { get; internal set; }
        public int Priority { get; internal set; }
        public long[] Vibrate { get; internal set; }
        public int LightColor { get; internal set; }
        public int Color { get; internal set; }
        public NotificationVisibility Visibility { get; internal set; }
        public long When { get; internal set; }
        public bool ShowWhen { get; internal set; }
        public bool UsesChronometer { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool OnlyAlertOnce { get; internal set; }

        public override string ToString() => $"{Title}: {Text}";

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new Notification();

            public Builder(Context context) { }

            public Builder(Context context, string channelId) { _n.ChannelId = channelId; }

            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap b) { _n.LargeIcon = b; return this; }
            public Builder SetContentIntent(PendingIntent intent) { _n.ContentIntent = intent; return this; }
            public Builder SetCategory(string category) { _n.Category = category; return this; }
            public Builder SetDefaults(NotificationDefaults defaults) { _n.Defaults = defaults; return this; }
            public Builder SetPriority(int pri) { _n.Priority = pri; return this; }
            public Builder SetVibrate(long[] pattern) { _n.Vibrate = pattern; return this; }
            /// <summary>
            /// Only the color is kept and the on and off times are ignored, unlike Android, which
            /// stores them on the notification.
            /// </summary>
            public Builder SetLights(int argb, int onMs, int offMs) { _n.LightColor = argb; return this; }
            public Builder SetColor(int argb) { _n.Color = argb; return this; }
            public Builder SetVisibility(NotificationVisibility visibility) { _n.Visibility = visibility; return this; }
            public Builder SetWhen(long when) { _n.When = when; return this; }
            public Builder SetShowWhen(bool show) { _n.ShowWhen = show; return this; }
            public Builder SetUsesChronometer(bool b) { _n.UsesChronometer = b; return this; }
            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetOnlyAlertOnce(bool onlyAlertOnce) { _n.OnlyAlertOnce = onlyAlertOnce; return this; }

            public Notification Build() => (Notification)_n.MemberwiseClone();
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public NotificationVisibility LockscreenVisibility { get; set; }
        public int LightColor { get; set; }
        public bool Vibrates { get; private set; }
        public bool Lights { get; private set; }
        public long[] VibrationPattern { get; private set; }
        public Android.Net.Uri Sound { get; private set; }

        public void EnableVibration(bool vibration) { Vibrates = vibration; }
        public void EnableLights(bool lights) { Lights = lights; }
        public void SetVibrationPattern(long[] vibrationPattern) { VibrationPattern = vibrationPattern; }
        /// <summary>
        /// The audio attributes are ignored here; Android keeps them on the channel.
        /// </summary>
        public void SetSound(Android.Net.Uri sound, AudioAttributes audioAttributes) { Sound = sound; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new Dictionary<string, NotificationChannel>();

        /// <summary>Host hook: the notifications shown now, by (tag, id).</summary>
        public List<StatusBarNotification> Active { get; } = new List<StatusBarNotification>();

        /// <summary>Host hook: every notification posted, in order.</summary>
        public List<StatusBarNotification> History { get; } = new List<StatusBarNotification>();

        /// <summary>Host hook: the user's switch for the app's notifications.</summary>
        public bool NotificationsEnabled { get; set; } = true;

        /// <summary>Host hook: the app's notification importance.</summary>
        public NotificationImportance Importance { get; set; } = NotificationImportance.Default;

        /// <summary>Host hook: the channels created.</summary>
        public IReadOnlyCollection<NotificationChannel> Channels { get { lock (_channels) return _channels.Values.ToList(); } }

        /// <summary>From Android 13 on, also false while POST_NOTIFICATIONS is not granted.</summary>
        public bool AreNotificationsEnabled() => NotificationsEnabled &&
            (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Tiramisu || Android.Content.PM.PackageManager.GrantedPermissions.Contains(Manifest.Permission.PostNotifications));

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
            {
                // A channel whose id already exists is kept unchanged here; Android updates the
                // name and description when a channel is created again with the same id.
                if (!_channels.ContainsKey(channel.Id)) _channels[channel.Id] = channel;
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels) return _channels.TryGetValue(channelId, out var channel) ? channel : null;
        }

        public void Notify(string tag, int id, Notification notification)
        {
            // The notification is posted whatever NotificationsEnabled says and whether or not its
            // channel was created; on Android 8 and later a notification for a missing channel is
            // not shown, and none are shown while the app's notifications are off.
            var posted = new StatusBarNotification(tag, id, notification);
            lock (Active)
            {
                Active.RemoveAll(n => n.Tag == tag && n.Id == id);
                Active.Add(posted);
                History.Add(posted);
            }
        }

        public void Cancel(string tag, int id)
        {
            lock (Active) Active.RemoveAll(n => n.Tag == tag && n.Id == id);
        }

        public StatusBarNotification[] GetActiveNotifications()
        {
            lock (Active) return Active.ToArray();
        }
    }
}

namespace Android.Service.Notification
{
    /// <summary>A posted notification .</summary>
    public class StatusBarNotification : Java.Lang.Object
    {
        internal StatusBarNotification(string tag, int id, Android.App.Notification notification)
        {
            Tag = tag;
            Id = id;
            Notification = notification;
        }

        public string Tag { get; }
        public int Id { get; }
        public Android.App.Notification Notification { get; }
    }
}
