/*
 * Test colors dialog that only supplies its layout; OnCreateView binds nothing.
 */
using PrideTia.Apps.ViewModels.Dialogs.Debug;

namespace PrideTia.Apps.Native.Droid.Dialogs.Debug
{
	public class TestColorsDialogFragment : DialogFragmentBase<TestColorsDialogVM>
	{
		public TestColorsDialogFragment ()
			: base (Resource.Layout.DialogTestColors)
		{
		}

		public override void OnCreateView()
		{
		}
	}
}
