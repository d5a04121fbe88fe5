/*
 * Microsoft sign-in that reuses the shared PKCE flow with the Microsoft settings.
 */
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.MicrosoftGraphProvider;

public class OAuth2MicrosoftSignin : OAuth2SigninPkceBase
{
    public OAuth2MicrosoftSignin(OAuth2MicrosoftSettings oAuth2SettingsMicrosoft, SingleWebRequest singleWebRequest) : base(oAuth2SettingsMicrosoft, singleWebRequest)
    {
    }

    public override string GetSignInUrl(string username)
    {
        // prompt=login makes the sign-in page ask for credentials again instead of reusing an
        // existing browser session.
        return base.GetSignInUrl(username) + "&prompt=login";
    }
}
