/*
 * Answers an OAuth2 sign-in query by asking the injected account factory for the sign-in object
 * that matches the request's account type. The handler keeps no state besides the factory
 * reference, and the cancellation token is accepted but not forwarded.
 */
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;

using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Queries.Accounts;

namespace XCalendarApp.QueryHandlers.Handlers.Accounts
{
    internal class AccountOAuth2SigninQueryHandler : IRequestHandlerAsync<AccountOAuth2SigninQuery, IOAuth2Signin>
    {
        private readonly IAccountFactory _accountFactory;

        public AccountOAuth2SigninQueryHandler(IAccountFactory accountFactory)
        {
            _accountFactory = accountFactory;
        }

        public async Task<IOAuth2Signin> Handle(AccountOAuth2SigninQuery request, CancellationToken cancellationToken)
        {
            return await _accountFactory.GetOAuth2Signin(request.AccountType);
        }
    }
}
