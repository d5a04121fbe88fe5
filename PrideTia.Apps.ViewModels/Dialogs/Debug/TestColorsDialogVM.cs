/*
 * Dialog view model that only sets the fixed, unlocalized title "Test colors".
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug;

public class TestColorsDialogVM : DialogVMBase
{
    public TestColorsDialogVM()
    {
        Title = @"Test colors";
    }
}
