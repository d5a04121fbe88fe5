/*
 * Mutable pair of account ID and AccountType; AllAccountsQuery replies with a list of these.
 */
using PrideTia.Apps.Model.Domain.Accounts;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries.Views;

public class AccountViewData
{
	public AccountType AccountType { get; set; }
	public Guid AccountId { get; set; }
}
