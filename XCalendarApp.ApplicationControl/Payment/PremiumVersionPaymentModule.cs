/*
 * Premium-version wrapper over the shared purchase flow, bound to one fixed product id.
 */
using System.Threading.Tasks;

namespace XCalendarApp.ApplicationControl.Payment
{
	public class PremiumVersionPaymentModule : PaymentModule
	{
		public const string productIdFeaturePremiumVersion = "FeaturePremiumVersion";

		public static bool UserNeedsToBuyPremium()
		{
			// True only for users in the paying group who hold no valid license for the premium
			// product.
			return UserPayment.IsPremiumVersionPayingUser () && !IsPremiumVersionBought ();
		}

		internal static bool IsPremiumVersionBought()
		{
			return paymentHelper.Value.UserHasValidLicense(productIdFeaturePremiumVersion);
		}

		public static async Task<string> GetPremiumVersionPrice()
		{
			var info = await paymentHelper.Value.GetProductInfo(productIdFeaturePremiumVersion);
			// The store's display-ready price string.
			return info.FormattedPrice;
		}

		public static async Task<bool> BuyPremiumVersion()
		{
			return await BuyFeature(productIdFeaturePremiumVersion);
		}
	}
}
