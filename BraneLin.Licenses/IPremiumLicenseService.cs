namespace BraneLin.Licenses
{
    using BraneLin.Licenses.Dto;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// Used in combination with <see cref="IInAppBilling" />
    /// </summary>
    public interface IPremiumLicenseService
    {
        /// <remarks>
        /// The app must ensure the startup is only called once!
        /// </remarks>
        Task OnStartup();
        /// <summary>
        /// Checks if premium license is needed for this app by
        /// checking the 'PremiumLicenseAssembly' property.
        /// The 'PremiumLicenseAssembly' can be set using the method:
        /// SettingsProvider.Initialize(...) which is usually done at startup.
        /// This method also checks if the language is not excluded.
        /// </summary>
        bool IsPremiumLicensePurchaseNeeded();
        Task<PremiumProductInfo> GetPremiumProductInfo();
        Task<List<VerifyReceiptDto>> GetPurchaseInfo();
        Task<bool> HasPremiumLicense();
        Task<PremiumPurchaseResult> PurchasePremium();
        Task<bool> RestorePremiumLicense();
        /// <summary>
        /// Synchronous, unlike the other purchase queries.
        /// </summary>
        bool IsPaymentPending { get; }
        Task<bool> CheckPaymentPendingPayed();

        /// <summary>
        /// EventHandler passes only EventArgs, so handlers get no license details.
        /// </summary>
        event EventHandler PremiumLicenseGranted;
    }

    /// <summary>
    /// Values are numbered from zero in declaration order, so inserting a member shifts later
    /// values. Pairs such as UserCancelled/Canceled and PaymentPending/Pending are distinct.
    /// </summary>
    public enum PremiumPurchaseResult
    {
        Purchased,
        Restored,
        AlreadyOwned,
        UserCancelled,
        Canceled,
        Refunded,
        Purchasing,
        Failed,
        Deferred,
        PaymentPending,
        Pending
    }
}
