/*
 * Store contract: check a product licence, fetch product info, and buy asynchronously.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Common.Monetization
{
  public interface IXStorePayment
  {
    bool UserHasValidLicense(string productId);

    Task<ProductInfo> GetProductInfo(string productId);

    Task<BuyResult> BuyFeature(string productId);
  }
}
