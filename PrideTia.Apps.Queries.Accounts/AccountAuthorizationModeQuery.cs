/*
 * Requests, through the mediator, the authorization mode for one account type; the response is a
 * Task the caller awaits.
 */
using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Threading.Tasks;

namespace PrideTia.Apps.Queries.Accounts
{
    public class AccountAuthorizationModeQuery:IRequest<Task<AccountAuthorizationMode>>
    {
        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public AccountType AccountType { get;private set; }
        public AccountAuthorizationModeQuery(AccountType accountType)
        {
            AccountType = accountType;
        }
    }

}
