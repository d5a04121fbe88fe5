using System;
using BraneLin.Apps.Common.Analytics;
using XCalendarApp.Common.Analytics;

namespace XCalendarApp.Common.Droid.Analytics
{
	/// <summary>
	/// The tracker behind XCalendarApp.Common DallaLinAnalytics: the app's analytics.
	/// </summary>
	public class XGoogleAnalyticsAdapter : IXGoogleAnalytics
	{
		private readonly IAppAnalytics _appAnalytics;

		public XGoogleAnalyticsAdapter(IAppAnalytics appAnalytics)
		{
			_appAnalytics = appAnalytics;
		}

		public void TrackView(string viewName)
		{
			_appAnalytics.TrackView(viewName);
		}

		public void TrackEvent(string eventCategory, string eventAction, string label = null, int value = 0)
		{
			_appAnalytics.TrackEvent(eventCategory, eventAction, label, value);
		}

		public void TrackError(string msg, bool fatal)
		{
			// DallaLinAnalytics has already put the caller, file and line into the message.
			_appAnalytics.TrackError(new Exception(msg), fatal, null, null, 0);
		}

		public void TrackTransaction(string transactionId, string productId, decimal prijs, string currencyCode)
		{
			_appAnalytics.TrackTransaction(transactionId, productId, prijs, currencyCode);
		}
	}
}
