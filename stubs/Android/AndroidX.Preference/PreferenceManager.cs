// Stands in for AndroidX Preference's PreferenceManager: the app's default preference file.
using Android.Content;

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => SharedPreferencesStore.Get(context.PackageName + "_preferences");
    }
}
