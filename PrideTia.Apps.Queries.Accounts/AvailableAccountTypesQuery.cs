using BraneLin.Apps.Common.Mediator;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PrideTia.Apps.Queries.Accounts
{
    /// <summary>
    /// This query carries no data; the response type is a Task, so the caller awaits the list.
    /// </summary>
    public class AvailableAccountTypesQuery:IRequest<Task<List<AccountType>>>
    {
    }
}
