/*
 * Checks whether the task app is installed and asks the user to install it or to connect a task
 * account, using localized text and services from XDependencyService. AskForOneTaskInstallation
 * shows a download-or-cancel question and opens the store page only when the answer is positive.
 * AskForOneTaskConfiguration looks up the configured accounts through the mediator before asking
 * anything. It lets the caller go on when a TaskApp account exists or the user declines, and stops
 * it after the connect-account wizard has been shown.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.Common;
using System.Threading.Tasks;

namespace XCalendarApp.ViewModels.Common;

internal class OneTaskUtil
{
    public static Task<bool> TaskFeatureFlagEnabled()
    {
        return Installations.IsOneTaskInstalled();
    }

    public static async Task AskForOneTaskInstallation()
    {
        ILocalizer localizer = XDependencyService.Get<ILocalizer>();
        // ShowQuestion resolves to true for the first button (btnDownload), so only that choice
        // opens the store URL; cancelling does nothing.
        if (await XDependencyService.Get<IXAlertService>().ShowQuestion(localizer.GetString("msgTaskAppNotInstalled"), localizer.GetString("titleInstallTaskApp"), localizer.GetString("btnDownload"), localizer.GetString("btnCancel")))
        {
            await XDependencyService.Get<IAppLauncher>().OpenUrl("https://www.taskapp.example/download/store");
        }
    }

    public static async Task<bool> AskForOneTaskConfiguration()
    {
        ILocalizer localizer = XDependencyService.Get<ILocalizer>();

        // The account list is fetched synchronously through the mediator; any account of type
        // TaskApp counts as configured, so no prompt appears when one exists.
        if (!XDependencyService.Get<IMediator>().Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()).Any((IAccount a) => a.AccountType == AccountType.TaskApp))
        {
            if (await XDependencyService.Get<IXAlertService>().ShowQuestionYesNo(localizer.GetString("msgTaskAppProviderNotConfigured"), localizer.GetString("titleTaskAppProviderNotConfigured")))
            {
                // The wizard is created for AccountType.TaskApp, and ShowAndWait keeps the method
                // suspended until the dialog is closed.
                DialogVMBase connnectAccountWizard = await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(AccountType.TaskApp, null);
                await XDependencyService.Get<INavigationManager>().ShowAndWait(connnectAccountWizard);
                // Returns false after the wizard however it ended, so the caller must not continue
                // this time even if an account was just added.
                return false;
            }
        }
        // Reached when an account already exists or when the user answered no to connecting one;
        // both let the caller proceed.
        return true;
    }
}
