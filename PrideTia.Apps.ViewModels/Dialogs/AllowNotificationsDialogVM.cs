/*
 * Dialog view model whose only behaviour is setting its title to the localized "Reminders" string.
 */
namespace PrideTia.Apps.ViewModels.Dialogs;

public class AllowNotificationsDialogVM : DialogVMBase
{
    public AllowNotificationsDialogVM()
    {
        Title = Localizer.GetString("Reminders");
    }
}
