/*
 * Opens the first-startup dialog, which behaves exactly like the theme selection dialog it derives
 * from and adds nothing of its own.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using XCalendarApp.Native.Droid.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Startup
{
    public class FirstStartupDialogFragment : SelectThemeDialogFragment
    {
        public FirstStartupDialogFragment() : base()
        {
        }
    }
}
