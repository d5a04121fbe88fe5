/*
 * Binds a security settings dialog to two flags on the shared NetworkSettings instance, reading
 * and writing them there directly. Back simply closes the dialog.
 */
using BraneLin.Apps.Common.Net.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Settings;

public class SecurityOptionsSettingsDialogVM : DialogVMBase
{    
    public SecurityOptionsSettingsDialogVM()
    {
        Title = Localizer.GetString("SecurityOptions");
    }

    public override void OnBackCommand()
    {
        CloseDialog();
    }

    public bool HttpsOnly
    {
        get => NetworkSettings.Instance.HttpsOnly;
        set
        {
            // The setting is written only on an actual change, so rebinding the same value leaves
            // NetworkSettings untouched.
            if (value != NetworkSettings.Instance.HttpsOnly)
                NetworkSettings.Instance.HttpsOnly = value;
        }
    }

    public bool ValidateCertificates
    {
        get => NetworkSettings.Instance.ValidateCertificates;
        set
        {
            if (value != NetworkSettings.Instance.ValidateCertificates)
                NetworkSettings.Instance.ValidateCertificates = value;
        }
    }
}
