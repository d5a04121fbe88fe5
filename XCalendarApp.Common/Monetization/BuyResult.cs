/*
 * Purchase outcome, succeeded or already owned, with the store transaction id.
 */
namespace XCalendarApp.Common.Monetization
{
  public enum BuyStatus
  {
    Succeeded,
    AlreadyPurchased
  }
  public struct BuyResult
  {
    public BuyStatus Status;
    public string    TransactionId;
  }
}
