namespace PrideTia.Apps.Model.Domain.Sync
{
  public enum SyncResultCode
  {
    /// <summary>
    /// Value 0, so an unset SyncResultCode reads as Succes.
    /// </summary>
    Succes,
    NoNetwork,
    NoInternet,
    AccountErrors,
    Cancelled,
    GeneralErrors,
    /// <summary>
    /// An account's sign-in is no longer accepted; the user has to connect it again.
    /// </summary>
    NeedReauthenticate
  }
}
