/*
 * Shows help on configuring an account of the given type.
 */
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public interface IAccountHelpInfo
    {
        void ShowHelpConfiguring(AccountType accountType);
    }
}
