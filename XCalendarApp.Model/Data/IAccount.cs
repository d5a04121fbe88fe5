/*
 * Contract for an account that can be synced. It exposes identity and provider details and its
 * security info, and has lifecycle calls to create, load, initialize, swap credentials and sync.
 * Create takes security info plus account options, and Sync takes a cancellation token and returns
 * an AccountSyncResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.Model.Data
{
    public interface IAccount : IBaseAccount
    {
        Guid AccountID { get; }

        AccountType AccountType { get; }

        string ProviderAccountEMail { get; }

        string ProviderAccountID { get; }

        string AccountDescription { get; }

        AccountSecurityInfo AccountSecurityInfo { get; }

        void Init();

        // Update account internals
        Task UpdateSecurityInfo(AccountSecurityInfo accountSecurityInfo);

        Task Create(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions);

        IAccount Load(Guid accountID);

        Task<AccountSyncResult> Sync(CancellationToken cancelSync, SyncParam syncParam);
    }
}
