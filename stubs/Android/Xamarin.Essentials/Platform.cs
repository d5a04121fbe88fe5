// Stands in for the Android side of Xamarin.Essentials (Platform.Init, missing from the package's netstandard
// build): records the activity Essentials works against.
namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static global::Android.App.Activity CurrentActivity { get; private set; }

        public static void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            CurrentActivity = activity;
        }
    }
}
