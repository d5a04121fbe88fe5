/*
 * Lists the account types the injected account factory reports as available, without reading
 * anything from the request itself.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Queries.Accounts;

namespace XCalendarApp.QueryHandlers.Handlers.Accounts
{
    internal class AvailableAccountTypesQueryHandler : IRequestHandlerAsync<AvailableAccountTypesQuery, List<AccountType>>
    {
        private readonly IAccountFactory _accountFactory;

        public AvailableAccountTypesQueryHandler(IAccountFactory accountFactory)
        {
            _accountFactory = accountFactory;
        }
        /// <summary>
        /// The factory's task is handed back unawaited, so this method adds no async wrapper of its
        /// own, and the cancellation token goes unused.
        /// </summary>
        public Task<List<AccountType>> Handle(AvailableAccountTypesQuery request, CancellationToken cancellationToken)
        {
            return _accountFactory.GetAvailableAccountTypes();
        }
    }
}
