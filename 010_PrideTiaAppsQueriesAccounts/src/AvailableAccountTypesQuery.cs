using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Collections.Generic;

namespace PrideTia.Apps.Queries.Accounts
{
    /// <summary>
    /// This query carries no data and the response is a plain list, not a Task.
    /// </summary>
    public class AvailableAccountTypesQuery:IRequest<List<AccountType>>
    {
    }
}
