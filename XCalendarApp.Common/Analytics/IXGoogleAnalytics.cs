namespace XCalendarApp.Common.Analytics
{
  /// <summary>
  /// Analytics sink used by DallaLinAnalytics, resolved through the locator.
  /// </summary>
  public interface IXGoogleAnalytics
  {
    void TrackView(string viewName);
    void TrackEvent(string eventCategory, string eventAction, string label = null, int value = 0);
    void TrackError(string msg, bool fatal);
    void TrackTransaction(string transactionId, string productId, decimal prijs, string currencyCode);
  }
}
