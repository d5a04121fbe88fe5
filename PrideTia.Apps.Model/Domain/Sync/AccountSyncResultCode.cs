/*
 * Outcome of an account sync: success, authorization error, other errors, cancelled, or not found.
 */
namespace PrideTia.Apps.Model.Domain.Sync;

public enum AccountSyncResultCode
{
  Succes,
  AuthorizationError,
  Errors,
  Cancelled,
  NotFound
}
