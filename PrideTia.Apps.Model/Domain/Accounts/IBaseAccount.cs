/*
 * Read-only contract for a stored account: its id, type, description, provider email and security
 * details; ToAccountInfo maps it to IAccountInfo.
 */
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.Model.Domain.Accounts;

public interface IBaseAccount
{
  Guid AccountID { get; }

  AccountType AccountType { get; }

  string AccountDescription { get; }

  string ProviderAccountEMail { get; }

  AccountSecurityInfo AccountSecurityInfo { get; }
}
