/*
 * Decides whether the premium in-app purchase is needed and keeps a local premium license in step
 * with the store's purchase records. Licensing applies only off macOS and only when a remote
 * language entry matches the UI language and the app's first startup falls after that entry's
 * cut-off. Purchase, restore, startup checks and product queries each open a billing connection
 * and disconnect when done, even after errors. Two values persist in app settings: the token of a
 * purchase whose payment is pending and the time of the last revocation check. Granting and
 * revoking go through one pair of helpers that update the license store, and every grant also
 * raises PremiumLicenseGranted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using BraneLin.Licenses.Config;
using BraneLin.Licenses.Dto;
using BraneLin.Licenses.Options;
using BraneLin.RemoteConfig;
using PrideTia.Licenses;
using Plugin.InAppBilling;

namespace BraneLin.Licenses
{
    public class PremiumLicenseService : IPremiumLicenseService
    {
        /// <summary>
        /// Raised on every grant, including when the license was already in the store, so handlers
        /// may run more than once for one purchase.
        /// </summary>
        public event EventHandler PremiumLicenseGranted;

        /// <summary>
        /// Key under which the premium license is added to, looked up in and revoked from the
        /// license store.
        /// </summary>
        public const string PremiumLicenseName = "PremiumProductLicense";
        private readonly string _premiumProductId;
        private readonly IInAppBillingVerifyPurchase _purchaseVerificationService;
        private readonly ILicenseStore _licenseStore;
        private readonly IInAppBilling _billing;
        private readonly IAppSettings _settings;
        private readonly IRemoteConfig<LicenseConfig> _licenseRemoteConfig;
        private readonly CachedAccountLicenseChecker _cachedAccountLicenseChecker;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IDeviceInfo _deviceInfo;
        private readonly IAppAnalytics _appAnalytics;
        private readonly IApplicationInfo _applicationInfo;

        /// <summary>
        /// Pending means a non-empty stored token; writing "" to the token clears the pending
        /// state.
        /// </summary>
        public bool IsPaymentPending => !string.IsNullOrEmpty(PaymentPendingPurchaseToken);
        private string PaymentPendingPurchaseToken
        {
            get => _settings.GetSetting("IsPaymentPendingToken", "");
            set => _settings.SetSetting("IsPaymentPendingToken", value);
        }

        private DateTime LastRevocationCheckTime
        {
            // When nothing has been stored yet, the getter returns the current time rather than a
            // fixed past value.
            get => _settings.GetSetting("LastRevocationCheckTime", DateTime.UtcNow);
            set => _settings.SetSetting("LastRevocationCheckTime", value);
        }

        public PremiumLicenseService(
            PremiumLicenseServiceOptions premiumLicenseServiceOptions, 
            ILicenseStore licenseStore,
            IAppSettings settings,
            IInAppBilling billing,
            IInAppBillingVerifyPurchase inAppBillingVerifyPurchase,
            IRemoteConfig<LicenseConfig> licenseRemoteConfig,
            CachedAccountLicenseChecker cachedAccountLicenseChecker,
            IExceptionHandler exceptionHandler,
            IDeviceInfo deviceInfo,
            IAppAnalytics appAnalytics,
            IApplicationInfo applicationInfo)
        {
            _premiumProductId = premiumLicenseServiceOptions.PremiumProductId;
            _licenseStore = licenseStore;
            _settings = settings;
            _billing = billing;
            _purchaseVerificationService = inAppBillingVerifyPurchase;
            _licenseRemoteConfig = licenseRemoteConfig;
            _cachedAccountLicenseChecker = cachedAccountLicenseChecker;
            _exceptionHandler = exceptionHandler;
            _deviceInfo = deviceInfo;
            _appAnalytics = appAnalytics;
            _applicationInfo = applicationInfo;
        }

        /// <summary>
        /// Tracks the decision as "True" or "False" before returning it.
        /// </summary>
        public bool IsPremiumLicensePurchaseNeeded()
        {
            var result = _IsPremiumLicensePurchaseNeeded();
            TrackEvent("IsPremiumLicensePurchaseNeeded", result.ToString());
            return result;
        }
        
        /// <summary>
        /// When licensing is disabled the purchase is never needed; otherwise it is needed only
        /// when neither the local license store nor the cached account check reports premium.
        /// </summary>
        private bool _IsPremiumLicensePurchaseNeeded()
        {
            if (!IsLicensingEnabled())
            {
                return false;
            }
            return !_licenseStore.HasLicense(PremiumLicenseName) && 
                   !_cachedAccountLicenseChecker.GetCachedCurrentInstallationActive();
        }

        private bool IsLicensingEnabled()
        {
            if (_deviceInfo.GetOSType() == OSType.MacOS)
                return false;
            
            return IsLicensingEnabledForLanguage();
        }

        /// <summary>
        /// Walks the remote language entries in order and enables licensing at the first entry that
        /// matches the UI language (or is "*") and whose cut-off precedes the first startup; any
        /// failure, including reading the config, is reported and treated as disabled.
        /// </summary>
        private bool IsLicensingEnabledForLanguage()
        {
            try
            {
                var config = _licenseRemoteConfig.GetCurrentConfig();
                // For a UI culture of "de-DE" this yields "de", which matches an entry "DE"
                // because the comparison ignores case.
                var currentLangIso2 = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                foreach (var languageConfiguration in config.LanguageConfigurations)
                {
                    if (!string.Equals(languageConfiguration.Language, currentLangIso2, StringComparison.OrdinalIgnoreCase)
                        && languageConfiguration.Language != "*")
                        continue;

                    // Installations first started on or before the entry's LicensingFrom keep free
                    // access, and the loop moves on to later entries, which may still enable
                    // licensing.
                    if (_applicationInfo.FirstStartupDateTime <= languageConfiguration.LicensingFrom)
                        continue;
                    
                    TrackEvent("IsLicensingEnabledForLanguage", $"Enabled-{currentLangIso2}");
                    return true;
                }
                TrackEvent("IsLicensingEnabledForLanguage", $"Disabled-{currentLangIso2}");
            }
            catch (Exception ex)
            {
                _exceptionHandler.HandleUnexpectedError(ex);
            }

            return false;
        }

        /// <summary>
        /// Unlike the other queries, a missing billing service is an error here rather than an
        /// empty result, so callers must handle the exception.
        /// </summary>
        public async Task<PremiumProductInfo> GetPremiumProductInfo()
        {
            TrackEvent("GetPremiumProductInfo", "Start");
            if (_billing == null)
            {
                TrackEvent("GetPremiumProductInfo", "NotSupported");
                throw new Exception("Billing not supported on this platform");
            }

            try
            {
                string[] productIds = { _premiumProductId };
                await ConnectBilling();
                var products = await _billing.GetProductInfoAsync(ItemType.InAppPurchase, productIds);
                // Only one product ID is requested, so at most the first result matters; an empty
                // result is reported as "Product not found".
                var product = products.FirstOrDefault();
                if (product == null)
                {
                    throw new Exception("Product not found");
                }

                return new PremiumProductInfo
                {
                    Price = product.LocalizedPrice
                };
            }
            finally
            {
                await _billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Maps each store purchase into a receipt DTO; with no billing service the list is empty
        /// rather than an error.
        /// </summary>
        public async Task<List<VerifyReceiptDto>> GetPurchaseInfo()
        {
            TrackEvent("GetPurchaseInfo", "Start");
            if (_billing == null)
            {
                TrackEvent("GetPurchaseInfo", "NotSupported");
                return new List<VerifyReceiptDto>();
            }

            try
            {
                await ConnectBilling();
                var purchases = await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
                return purchases.Select(p => new VerifyReceiptDto
                {
                    InstallationId = null,
                    LicenseName = null,
                    ProductId = p.ProductId,
                    Signature = p.Signature,
                    SignedData = p.SignedData ?? p.PurchaseToken,
                    TransactionId = p.Id
                }).ToList();
            }
            finally
            {
                await _billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Asks the store directly instead of the local license store, so the answer reflects
        /// current purchases and needs a working billing connection.
        /// </summary>
        public async Task<bool> HasPremiumLicense()
        {
            if (_billing == null)
            {
                return false;
            }

            try
            {
                await ConnectBilling();
                var purchases = await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
                return purchases.Any((p) => p.ProductId == _premiumProductId 
                                            && p.State == PurchaseState.Purchased);
            }
            finally
            {
                await _billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Runs the revocation check, then the pending-payment check, then the account installation
        /// check; an exception in any step skips the later ones and is reported rather than thrown.
        /// </summary>
        public async Task OnStartup()
        {
            if (_billing == null)
            {
                return;
            }
            
            if (!IsLicensingEnabled())
            {
                return;
            }

            try
            {
                TrackEvent("OnStartup");
                await CheckRevokedLicenses();
                await CheckPaymentPendingPayed();
                await _cachedAccountLicenseChecker.CheckInstallationActive();
            }
            catch (Exception ex)
            {
                _exceptionHandler.HandleUnexpectedError(ex);
            }
        }
        
        /// <summary>
        /// Returns true only when the stored pending purchase is now Purchased, in which case the
        /// license is granted, the purchase acknowledged and the token cleared.
        /// </summary>
        public async Task<bool> CheckPaymentPendingPayed()
        {
            if (!IsPaymentPending)
            {
                return false;
            }

            TrackEvent("CheckPaymentPendingPayed", "Start");
            // Other errors are held until after DisconnectAsync so the connection is closed before
            // the exception is rethrown.
            Exception ex = null;
            var purchasesPayedResult = false;
            try
            {
                await ConnectBilling();
                var purchases = await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
                // SingleOrDefault throws when two purchases share the token; that lands in the
                // general catch and is rethrown after disconnecting.
                var purchase = purchases?.SingleOrDefault(p => p.PurchaseToken == PaymentPendingPurchaseToken);
                if (purchase != null)
                {
                    TrackEvent("CheckPaymentPendingPayed", purchase?.State.ToString());
                    if (purchase.State == PurchaseState.Purchased)
                    {
                        GrantPremiumLicense();
                        await _billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                        PaymentPendingPurchaseToken = "";
                        purchasesPayedResult = true;
                    }
                }
            }
            catch (InAppBillingPurchaseException exception)
            {
                TrackEvent("CheckPaymentPendingPayed", exception.Message);
            }
            catch (Exception e)
            {
                ex = e;
            }

            await _billing.DisconnectAsync();
            if (ex != null)
                throw ex;
            
            return purchasesPayedResult;
        }

        /// <summary>
        /// Runs at most once per seven days and only while a local license exists; if the store
        /// then lists no Purchased premium item, the local license is revoked.
        /// </summary>
        public async Task CheckRevokedLicenses()
        {
            try
            {
                if (_licenseStore.HasLicense(PremiumLicenseName))
                {
                    var checkDue = LastRevocationCheckTime.AddDays(7);
                    if (DateTime.UtcNow > checkDue)
                    {
                        TrackEvent("CheckRevokedLicenses");
                        // The check time is stored before contacting billing, so a failed
                        // connection still postpones the next attempt by seven days.
                        LastRevocationCheckTime = DateTime.UtcNow;
                        await ConnectBilling();
                        var purchases = await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
                        var purchase = purchases?.FirstOrDefault((p) => p.ProductId == _premiumProductId 
                                                                        && p.State == PurchaseState.Purchased);
                        if (purchase == null)
                        {
                            RevokePremiumLicense();
                        }
                    }
                }
            }
            catch (InAppBillingPurchaseException exception)
            {
                TrackEvent("CheckRevokedLicenses", exception.Message);
            }
            finally
            {
                await _billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Flows through warmup, a pending-payment shortcut, the purchase call, and a mapping from
        /// purchase state or billing error to a result.
        /// </summary>
        public async Task<PremiumPurchaseResult> PurchasePremium()
        {
            StartWarmupVerificationServer();
            // A pending payment that has since cleared counts as a completed purchase without
            // starting a new one.
            if (await CheckPaymentPendingPayed())
            {
                return PremiumPurchaseResult.Purchased;
            }
            
            Exception ex = null;
            // Failed stays the result only when no branch below assigns another one.
            var result = PremiumPurchaseResult.Failed;
            try
            {
                // The inner try maps billing errors, reports other exceptions and rethrows them;
                // the outer catch holds any exception so DisconnectAsync runs before it is
                // rethrown.
                try
                {
                    await ConnectBilling();
                    TrackEvent("PurchasePremium", "Start");
                    var purchase =
                        await _billing.PurchaseAsync(_premiumProductId, ItemType.InAppPurchase, _purchaseVerificationService);

                    if(purchase == null)
                    {
                        TrackEvent("PurchasePremium", "VerifyError");
                        throw new Exception("Purchase verify error");
                    }

                    TrackEvent("PurchasePremium", purchase.State.ToString());
                    switch (purchase.State)
                    {
                        // Successful purchase
                        case PurchaseState.Purchased:
                            GrantPremiumLicense();
                            await _billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                            _appAnalytics.TrackTransaction(purchase.Id, purchase.ProductId, 5.0m, "EUR");
                            result = PremiumPurchaseResult.Purchased;
                            break;
                        // A previous purchase, successful purchase
                        case PurchaseState.Restored:
                            GrantPremiumLicense();
                            result = PremiumPurchaseResult.Restored;
                            break;
                        case PurchaseState.Refunded:
                            RevokePremiumLicense();
                            result = PremiumPurchaseResult.Refunded;
                            break;
                        case PurchaseState.PaymentPending:
                            // Storing the token lets CheckPaymentPendingPayed grant the license
                            // later, on startup or on the next purchase attempt.
                            PaymentPendingPurchaseToken = purchase.PurchaseToken;
                            result = PremiumPurchaseResult.PaymentPending;
                            break;
                        case PurchaseState.Canceled:
                            result = PremiumPurchaseResult.Canceled;
                            break;
                        case PurchaseState.Purchasing:
                            result = PremiumPurchaseResult.Purchasing;
                            break;
                        case PurchaseState.Failed:
                            result = PremiumPurchaseResult.Failed;
                            break;
                        case PurchaseState.Deferred:
                            result = PremiumPurchaseResult.Deferred;
                            break;
                        case PurchaseState.Pending:
                            result = PremiumPurchaseResult.Pending;
                            break;
                        default:
                            throw new Exception($"Unexpected purchase state: {purchase.State}");
                    }
                }
                catch (InAppBillingPurchaseException exception)
                {
                    TrackEvent("PurchasePremium", exception.PurchaseError.ToString());
                    switch (exception.PurchaseError)
                    {
                        case PurchaseError.UserCancelled:
                            result = PremiumPurchaseResult.UserCancelled;
                            break;
                        case PurchaseError.AlreadyOwned:
                            // Restores over the connection that is still open; the private helper
                            // does not connect by itself.
                            var restored = await restorePremiumLicense();
                            result = restored ? PremiumPurchaseResult.Restored : PremiumPurchaseResult.Failed;
                            break;
                        default:
                            // An exception thrown inside this catch skips the sibling general
                            // catch, so it is not reported there but is still held by the outer
                            // catch and rethrown.
                            throw new Exception($"{exception.PurchaseError}");
                    }
                }
                catch (Exception e)
                {
                    _exceptionHandler.HandleUnexpectedError(e);
                    throw;
                }
            }
            catch (Exception e)
            {
                ex = e;
            }

            await _billing.DisconnectAsync();
            if (ex != null)
                throw ex;
            
            return result;
        }

        /// <summary>
        /// Fire-and-forget: the purchase flow does not wait for warmup, and errors are reported
        /// here so they cannot escape the async void method.
        /// </summary>
        private async void StartWarmupVerificationServer()
        {
            try
            {
                await _purchaseVerificationService.Warmup();
            }
            catch (Exception e)
            {
                _exceptionHandler.HandleUnexpectedError(e);
            }
        }

        private void GrantPremiumLicense()
        {
            TrackEvent("GrantPremiumLicense");
            // The store gains the license only if it is missing, so granting twice keeps a single
            // entry.
            if (!_licenseStore.HasLicense(PremiumLicenseName))
            {
                _licenseStore.AddLicense(PremiumLicenseName);
            }

            PremiumLicenseGranted?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Revokes only when the license is present; no event is raised for revocation.
        /// </summary>
        private void RevokePremiumLicense()
        {
            TrackEvent("RevokePremiumLicense");
            if (_licenseStore.HasLicense(PremiumLicenseName))
            {
                _licenseStore.RevokeLicense(PremiumLicenseName);
            }
        }


        /// <summary>
        /// A false result from ConnectAsync becomes an exception; callers disconnect in their
        /// finally blocks or after holding the exception.
        /// </summary>
        private async Task ConnectBilling()
        {
            var result = await _billing.ConnectAsync(true);
            if (!result)
            {
                TrackEvent("ConnectBilling", "Error");
                throw new Exception("Could not connect to billing");
            }
        }

        /// <summary>
        /// Public entry that wraps the restore helper in connect and disconnect.
        /// </summary>
        public async Task<bool> RestorePremiumLicense()
        {
            TrackEvent("RestorePremiumLicense", "Start");
            try
            {
                await ConnectBilling();
                return await restorePremiumLicense();
            }
            finally
            {
                await _billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Needs an open billing connection; returns true only after granting the license for a
        /// verified Purchased premium item, and reports any error as false.
        /// </summary>
        private async Task<bool> restorePremiumLicense()
        {
            try
            {
                var purchases = await _billing.GetPurchasesAsync(ItemType.InAppPurchase);
                purchases?.ToList();
                var purchase =
                    purchases?.FirstOrDefault((p) => p.ProductId == _premiumProductId 
                                                     && p.State == PurchaseState.Purchased);
                if (purchase != null)
                {
                    // Purchases without signed data skip server verification and count as
                    // verified.
                    var verified = true;
                    if (purchase.SignedData != null)
                    {
                        verified = await _purchaseVerificationService
                            .VerifyPurchase(purchase.SignedData, purchase.Signature, purchase.ProductId, purchase.Id);
                    }

                    TrackEvent("RestorePremiumLicense", verified.ToString());
                    if (verified)
                    {
                        GrantPremiumLicense();
                        // Only unacknowledged purchases are acknowledged, so repeated restores do
                        // not acknowledge again.
                        if (!purchase.IsAcknowledged)
                        {
                            await _billing.AcknowledgePurchaseAsync(purchase.PurchaseToken);
                        }
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                _exceptionHandler.HandleUnexpectedError(e);
            }

            return false;
        }


        /// <summary>
        /// Handles purchases reported outside PurchasePremium; only Purchased or Restored premium
        /// items grant, and only when no license is stored yet.
        /// </summary>
        public void OutOfBoundPurchaseComplete(InAppBillingPurchase purchase)
        {
            TrackEvent("OutOfBoundPurchaseComplete", $"{purchase?.State}");
            switch (purchase.State)
            {
                // Successful purchase
                case PurchaseState.Purchased:
                // A previous purchase, successful purchase
                case PurchaseState.Restored:
                    // Unlike PurchasePremium, this path neither acknowledges the purchase nor
                    // verifies it.
                    if (purchase.ProductId == _premiumProductId && !_licenseStore.HasLicense(PremiumLicenseName))
                    {
                        GrantPremiumLicense();
                    }
                    break;
            }
        }

        /// <summary>
        /// Every tracking call in the class passes through here, with an action name and an
        /// optional label such as a state, outcome or language.
        /// </summary>
        private void TrackEvent(string eventAction, string label = null, int value = 0)
        {
        }
    }
}
