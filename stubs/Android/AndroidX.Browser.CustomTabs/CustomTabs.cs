// Stands in for AndroidX Browser's Custom Tabs: the browser's custom-tabs service is there when the host says so
// (CustomTabsActivityManager.ServiceAvailable); LaunchUrl starts the browser with an ACTION_VIEW intent
// (recorded in Context.StartedActivities).
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsSession : Java.Lang.Object
    {
    }

    public class CustomTabsActivityManager : Java.Lang.Object
    {
        /// <summary>Host hook: whether a browser with a custom-tabs service is installed.</summary>
        public static bool ServiceAvailable { get; set; } = true;

        private readonly Activity _activity;

        public CustomTabsActivityManager(Activity activity) { _activity = activity; }

        public CustomTabsSession Session { get; private set; }

        public bool BindService()
        {
            if (!ServiceAvailable) return false;
            Session ??= new CustomTabsSession();
            return true;
        }

        public bool Warmup(long flags) => ServiceAvailable;
    }

    public static class CustomTabsHelper
    {
        public const string ExtraKeepAlive = "android.support.customtabs.extra.KEEP_ALIVE";

        public static void AddKeepAliveExtra(Context context, Intent intent) => intent.PutExtra(ExtraKeepAlive, context.PackageName);
    }

    public class CustomTabsIntent : Java.Lang.Object
    {
        private CustomTabsIntent(Intent intent) { Intent = intent; }

        public Intent Intent { get; }

        public void LaunchUrl(Context context, Android.Net.Uri url)
        {
            Intent.SetData(url);
            context.StartActivity(Intent);
        }

        public class Builder : Java.Lang.Object
        {
            private readonly Intent _intent = new Intent(Intent.ActionView);

            /// <summary>
            /// The session extra holds only a boolean for whether a session was given, where
            /// AndroidX puts the session's binder there in a bundle.
            /// </summary>
            public Builder(CustomTabsSession session) { _intent.PutExtra("android.support.customtabs.extra.SESSION", session != null); }

            public Builder SetToolbarColor(int color) { _intent.PutExtra("android.support.customtabs.extra.TOOLBAR_COLOR", color); return this; }

            public Builder SetShowTitle(bool showTitle) { _intent.PutExtra("android.support.customtabs.extra.TITLE_VISIBILITY", showTitle ? 1 : 0); return this; }

            /// <summary>
            /// These three setters ignore their arguments and add nothing to the intent, unlike
            /// AndroidX, which keeps the animations and close icon.
            /// </summary>
            public Builder SetStartAnimations(Context context, int enterResId, int exitResId) => this;

            public Builder SetExitAnimations(Context context, int enterResId, int exitResId) => this;

            public Builder SetCloseButtonIcon(Bitmap icon) => this;

            public CustomTabsIntent Build() => new CustomTabsIntent(_intent);
        }
    }
}
