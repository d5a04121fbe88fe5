/*
 * Wraps a Google Analytics plugin instance behind IXGoogleAnalytics. The constructor sets the
 * tracking id, app name and id, the app version taken from IXDiagnostics through the locator, and
 * IP anonymisation, then initialises the tracker. IXDiagnostics must therefore be resolvable
 * before this class is built. Each Track method fetches the plugin's current tracker and sends
 * while holding a lock on it, so sends from different threads are serialised.
 */
using Plugin.GoogleAnalytics.Abstractions;
using Plugin.GoogleAnalytics.Abstractions.Model;
using System;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Analytics
{

  public class XGoogleAnalytics : IXGoogleAnalytics
  {
    private IGoogleAnalytics current;
    public XGoogleAnalytics(IGoogleAnalytics current, string trackingId, string appName)
    {
      try
      {
        this.current = current;
        current.Config.TrackingId = trackingId;
        current.Config.AppId = appName;
        current.Config.AppName = appName;
        var xDiagnostics = XDependencyService.Get<IXDiagnostics>();
        var applicationVersion = xDiagnostics.GetApplicationVersion();
        current.Config.AppVersion = applicationVersion;
        current.Config.AnonymizeIp = true;

        current.InitTracker();
      }
      catch (Exception)
      {
        throw;
      }
    }

    private ITracker GetTracker()
    {
      return this.current.Tracker;
    }

    public void TrackError(string msg, bool fatal)
    {
      var tracker = GetTracker();
      lock (tracker)
      {
        tracker.SendException(msg, fatal);
      }
    }

    public void TrackEvent(string eventCategory, string eventAction, string label = null, int value = 0)
    {
      var tracker = GetTracker();
      lock(tracker)
      {
      tracker.SendEvent(eventCategory, eventAction, label, value);
      }      
    }

    public void TrackTransaction(string transactionId, string productId, decimal prijs, string currencyCode)
    {
      var tracker = GetTracker();
      lock (tracker)
      {
      // The price is scaled by one million and truncated to a long, e.g. 2.99 becomes 2990000.
      Transaction transaction = new Transaction(transactionId, (long)(prijs * 1000000));
      transaction.CurrencyCode = currencyCode;
      transaction.Items.Add(new TransactionItem()
      {
        SKU = productId,
        Name = productId               
      });

      tracker.SendTransaction(transaction);
      }
    }

    public void TrackView(string viewName)
    {
      var tracker = GetTracker();
      lock (tracker)
      {
      tracker.SendView(viewName);
      }
    }
  }

}
