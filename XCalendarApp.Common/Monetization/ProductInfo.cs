/*
 * Plain data for a purchasable product, keeping the numeric price and currency alongside the
 * store's preformatted price text.
 */
namespace XCalendarApp.Common.Monetization
{
    public class ProductInfo
    {
        public string ProductId { get; set; }

        public string Description { get; set; }

        public string FormattedPrice { get; set; }

        public decimal Price { get; set; }

        public string Currency { get; set; }
    }
}
