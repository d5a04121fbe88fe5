/*
 * Outcome of fetching a price: success, no internet, or unknown.
 */
namespace XCalendarApp.Common.Features
{
  public enum PriceRetrievalStatusEnum
  {
    OK,
    NoInternet,
    Unknown
  }
}
