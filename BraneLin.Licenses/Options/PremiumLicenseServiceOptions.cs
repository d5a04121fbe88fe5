namespace BraneLin.Licenses.Options
{
    /// <summary>
    /// Holds only the premium product ID.
    /// </summary>
    public class PremiumLicenseServiceOptions
    {
        /// <summary>
        /// This is the "Product ID" for the product that the Google Play Store requires.
        /// </summary>
        public string PremiumProductId { get; set; }
    }
}
