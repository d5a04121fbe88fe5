/*
 * Builds the account-settings dialog model. It resolves the mediator and the navigation manager,
 * fetches all accounts with a GetAccountsQuery, and passes them on as base accounts together with
 * a callback that opens one account's setup.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using System.Linq;
using XCalendarApp.ViewModels.Dialogs.Accounts;
using XCalendarApp.Queries.Model;
using XDependencyService = BraneLin.Apps.Common.DependencyServices.XDependencyService;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public static class AccountSettingsDialogHelper
    {
        public static PrideTia.Apps.ViewModels.Dialogs.Accounts.AccountSettingsDialogVM Create()
        {
            var mediator = XDependencyService.Get<IMediator>();
            var navigationManager = XDependencyService.Get<INavigationManager>();
            return new PrideTia.Apps.ViewModels.Dialogs.Accounts.AccountSettingsDialogVM(
                mediator.Send<GetAccountsQuery, List<XCalendarApp.Model.Data.IAccount>>(
                    new GetAccountsQuery())
                 .Cast<PrideTia.Apps.Model.Domain.Accounts.IBaseAccount>()
                 .ToList(),
                account =>
                {
                    // Each account passed back must be a calendar account, or this cast throws.
                    // The navigation manager used here is the one captured when Create ran.
                    var vm = new SetupAccountDialogVM((XCalendarApp.Model.Data.ICalendarAccount)account, false);
                    navigationManager.Show(vm);
                });
        }
    }
}
