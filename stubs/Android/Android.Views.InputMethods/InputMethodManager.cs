// Stands in for Mono.Android's Android.Views.InputMethods.InputMethodManager: records whether the soft keyboard is
// shown (host hook IsKeyboardShown; the host sets it when text is typed).
using Android.OS;

namespace Android.Views.InputMethods
{
    [Flags]
    public enum HideSoftInputFlags
    {
        NotAlways = 2
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>Host hook: whether the soft keyboard is up.</summary>
        public bool IsKeyboardShown { get; set; }

        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsKeyboardShown;
            IsKeyboardShown = false;
            return wasShown;
        }
    }
}
