/*
 * Requests, through the mediator, an OAuth2 sign-in object for one account type, returned as a
 * Task the caller awaits.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Threading.Tasks;

namespace PrideTia.Apps.Queries.Accounts
{
    public class AccountOAuth2SigninQuery:IRequest<Task<IOAuth2Signin>>
    {
        public AccountType AccountType { get;private set; }
        public AccountOAuth2SigninQuery(AccountType accountType)
        {
            AccountType = accountType;
        }
    }
}
