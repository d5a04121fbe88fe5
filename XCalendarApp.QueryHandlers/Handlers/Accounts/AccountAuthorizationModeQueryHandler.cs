/*
 * Answers an authorization-mode query by passing the account type from the request to the injected
 * account factory and returning the mode it resolves. The handler keeps no state besides the
 * factory reference, and the cancellation token is accepted but not passed on.
 */
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Queries.Accounts;

namespace XCalendarApp.QueryHandlers.Handlers.Accounts
{
    internal class AccountAuthorizationModeQueryHandler : IRequestHandlerAsync<AccountAuthorizationModeQuery, AccountAuthorizationMode>
    {
        private readonly IAccountFactory _accountFactory;

        public AccountAuthorizationModeQueryHandler(IAccountFactory accountFactory)
        {
            _accountFactory = accountFactory;
        }

        public async Task<AccountAuthorizationMode> Handle(AccountAuthorizationModeQuery request, CancellationToken cancellationToken)
        {
            return await _accountFactory.GetAuthorizationMode(request.AccountType);
        }
    }
}
