/*
 * Tests premium licensing with the licence services registered the way the Android app registers
 * them. They run against a test billing implementation and against config and sign-in servers.
 * Start builds a new container for a given config URL. Whether a purchase is needed depends on the
 * language of CurrentUICulture, matched against the embedded or the downloaded config. The tests
 * therefore set the culture, and Dispose restores the culture captured when the instance was made.
 */
using System.Globalization;
using System.Net;
using System.Net.Http;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Licenses;
using BraneLin.Licenses.Config;
using BraneLin.RemoteConfig;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using PrideTia.Licenses;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// Premium licence, remote licence config and the licence account, registered as the app does
/// (XCalendarApp.Native.Droid DroidAppLifeCycleController), against the billing stand-in and the stand-in servers.
/// </summary>
public class LicenseTests : IDisposable
{
    // The app's embedded config: licensing for "nl" since 2020, for everyone else from 2099.
    private const string EmbeddedConfig = "{\"LanguageConfigurations\":[{\"Language\":\"nl\",\"LicensingFrom\":\"2020-01-01T00:00:00\"},{\"Language\":\"*\",\"LicensingFrom\":\"2099-01-01T00:00:00\"}]}";
    /// <summary>
    /// The licence services are registered with this product id, and the test purchase carries the
    /// same id.
    /// </summary>
    private const string ProductId = "premium";
    /// <summary>
    /// Captured at construction because the tests change the culture.
    /// </summary>
    private readonly CultureInfo _culture = CultureInfo.CurrentUICulture;

    public void Dispose() => CultureInfo.CurrentUICulture = _culture;

    private static IServiceProvider Start(string configUrl)
    {
        var services = TestPlatform.CommonServices();
        services.AddSingleton<IAppLauncher, TestAppLauncher>();
        services.AddBraneLinLicenseServices(configUrl, EmbeddedConfig, ProductId);
        // Registered as the concrete implementation, so a test can cast it back and add purchases.
        services.AddSingleton<IInAppBilling, InAppBillingImplementation>();
        return TestPlatform.Start(services);
    }

    private static async Task<HttpResponseMessage> Stubs(HttpMethod method, string path, string body = null)
    {
        using var client = new HttpClient();
        var request = new HttpRequestMessage(method, "https://stubs.test" + path);
        // A body is attached only when one is given, so the DELETE call sends none.
        if (body != null)
            request.Content = new StringContent(body);
        return await client.SendAsync(request);
    }

    [Fact]
    public async Task Purchase_IsNotGrantedWhileUnpaid_AndARestoredPurchaseGrantsTheLicence()
    {
        // Dutch matches the embedded "nl" entry, which licenses from 2020, so a purchase is
        // needed.
        CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
        var sp = Start("https://config.example/license_config_android.json");
        var licenses = sp.GetRequiredService<IPremiumLicenseService>();
        Assert.True(licenses.IsPremiumLicensePurchaseNeeded());

        // With nothing in billing, the purchase throws and the restore returns false, leaving the
        // licence still needed.
        await Assert.ThrowsAnyAsync<Exception>(() => licenses.PurchasePremium());
        Assert.False(await licenses.RestorePremiumLicense());
        Assert.True(licenses.IsPremiumLicensePurchaseNeeded());

        var billing = (InAppBillingImplementation)sp.GetRequiredService<IInAppBilling>();
        // A purchased-state entry with the matching product id, which the next restore can find.
        billing.AddPurchaseForTest(new InAppBillingPurchase { Id = "order-1", ProductId = ProductId, State = PurchaseState.Purchased, PurchaseToken = "token-1" });

        Assert.True(await licenses.RestorePremiumLicense());
        Assert.False(licenses.IsPremiumLicensePurchaseNeeded());
    }

    [Fact]
    public async Task LicenceConfig_AppliesPerLanguage_FromTheServer_OrTheEmbeddedConfigWhenTheServerIsDown()
    {
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");

        // Server down: the embedded config stays, which licenses only Dutch users.
        var sp = Start("https://127.0.0.1:1/license_config_android.json");
        // The fetch cannot succeed, so the embedded config stays: en-US falls under "*", which
        // licenses from 2099, so no purchase is needed.
        await sp.GetRequiredService<IRemoteConfig<LicenseConfig>>().CheckConfig();
        Assert.False(sp.GetRequiredService<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded());
        CultureInfo.CurrentUICulture = new CultureInfo("nl-NL");
        // Same container, new culture: the decision is read at call time, so Dutch now needs a
        // purchase.
        Assert.True(sp.GetRequiredService<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded());

        // The served config turns licensing on for every language.
        var served = "{\"LanguageConfigurations\":[{\"Language\":\"*\",\"LicensingFrom\":\"2000-01-01T00:00:00\"}]}";
        // The served config is published first, and the finally block removes it, so no later run
        // finds it left behind.
        Assert.True((await Stubs(HttpMethod.Put, "/config/test_license_config.json", served)).IsSuccessStatusCode);
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");
            // A new container, so the config is fetched from the newly served file.
            sp = Start("https://config.example/test_license_config.json");
            await sp.GetRequiredService<IRemoteConfig<LicenseConfig>>().CheckConfig();
            Assert.True(sp.GetRequiredService<IPremiumLicenseService>().IsPremiumLicensePurchaseNeeded());
        }
        finally
        {
            await Stubs(HttpMethod.Delete, "/config/test_license_config.json");
        }
    }

    [Fact]
    public async Task LicenceAccount_SignInIsRefused()
    {
        var sp = Start("https://config.example/license_config_android.json");
        var service = sp.GetRequiredService<MultiPlatformLicenseService>();

        // The sign-in URL goes to the launcher, and the test reads the single URL it captured.
        await service.StartSignIn();
        var signInUrl = ((TestAppLauncher)sp.GetRequiredService<IAppLauncher>()).OpenedUrls.Single();
        // Redirects are turned off, so the redirect's Location can be handed to OnAuthOpen the way
        // the app's callback would receive it.
        using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var answer = await client.GetAsync(signInUrl);
        Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);

        // The server refuses the sign-in, so OnAuthOpen throws and the account stays disconnected.
        await Assert.ThrowsAsync<OAuthConnectException>(() => service.OnAuthOpen(answer.Headers.Location));
        Assert.False(service.AccountConnected);
    }
}
