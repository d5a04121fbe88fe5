/*
 * Dialog with a fixed, unlocalized title and no other behavior.
 */
namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class TestColorsDialogVM : DialogVMBase
    {
        public TestColorsDialogVM()
        {
            this.Title = "Test colors";
        }
    }
}
