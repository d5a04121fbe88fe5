/*
 * Declares the test colors dialog on the Dialog_TestColors layout. OnCreateView looks up and wires
 * nothing, so the layout is shown as inflated, with no handlers attached.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using Button = Android.Widget.Button;
using Switch = Android.Widget.Switch;
using TextView = Android.Widget.TextView;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class TestColorsDialogFragment : DialogFragmentBase<TestColorsDialogVM>
    {
        public TestColorsDialogFragment(TestColorsDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_TestColors, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
        }
    }
}
