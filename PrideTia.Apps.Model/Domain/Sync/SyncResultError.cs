/*
 * One sync error for display: the affected account, a message with details, and an action with its
 * own details.
 */
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.Model.Domain.Sync;

public class SyncResultError
{
  public IAccountInfo AccountInfo { get; set; }

  public string ErrorMessage { get; set; }

  public string Details { get; set; }

  public string Action { get; set; }

  public string ActionDetails { get; set; }
}
