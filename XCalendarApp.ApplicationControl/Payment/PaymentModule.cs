/*
 * Shared purchase flow for store products. It logs each step to analytics, asks the store
 * implementation to buy, and records premium as purchased in application settings when the store
 * reports success or an earlier purchase. Subclasses share the store helper, which is resolved
 * lazily on first use.
 */
using System;
using System.Threading.Tasks;

using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Monetization;
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.ApplicationControl.Payment
{
	public abstract class PaymentModule
	{
		protected static Lazy<IXStorePayment> paymentHelper = new Lazy<IXStorePayment>(() => XDependencyService.Get<IXStorePayment>());

		public static async Task<bool> BuyFeature (string productId)
		{
			try
			{
				DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Payments, AnalyticsEventAction.UIStartBuy, productId);

				BuyResult result = await paymentHelper.Value.BuyFeature(productId);

				if (result.Status == BuyStatus.Succeeded || result.Status == BuyStatus.AlreadyPurchased)
				{
					// Log premium payment transactions only the first time.
					if (result.Status == BuyStatus.Succeeded)
					{
						// Product info is fetched to get the price; the event carries the price
						// scaled by 100 as an int, so 2.50 becomes 250.
						var p = await paymentHelper.Value.GetProductInfo(productId);
						var price = p.Price;
						DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Payments, AnalyticsEventAction.UIBought, productId, (int)(price * 100));
						DallaLinAnalytics.TrackTransaction ("" + result.TransactionId, productId, price, "EUR");			
					}

					if (result.Status == BuyStatus.AlreadyPurchased)
					{
						DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Payments, AnalyticsEventAction.UIAlreadyPurchased, productId);			
					}

					// This is set for whatever productId was bought, not only the premium product.
					Common.Settings.ApplicationSettings.Instance.PremiumPurchased = true;
					return true;
				}
				
				DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Payments, AnalyticsEventAction.UINotBought, productId);
				return false;
			}
			catch
			{
				// this handles the case where user aborted the payment
				DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Payments, AnalyticsEventAction.ErrorBuyingFeature);
				// Rethrown after logging, so callers see the failure rather than false.
				throw;
			}
		}
	}
}
