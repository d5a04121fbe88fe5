/*
 * Contract for creating a new account or reconnecting an existing one from its type, security info
 * and options.
 */
using System.Threading.Tasks;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts;
    
public interface IVMCreateOrReconnectAccount
{
    Task CreateOrReconnectAccount(AccountType accountType, IBaseAccount reconnectAccount, AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions);
}
