/*
 * Binds the shared sign-in base class to the license server's settings and a web request helper;
 * all behavior is inherited.
 */
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;

namespace PrideTia.Licenses;

public class OAuth2LicenseServerSignin : OAuth2SigninPkceBase
{
    public OAuth2LicenseServerSignin(OAuth2LicenseServerSettings oAuth2LicenseServerSettings, SingleWebRequest singleWebRequest)
        : base(oAuth2LicenseServerSettings, singleWebRequest)
    {
    }
}
