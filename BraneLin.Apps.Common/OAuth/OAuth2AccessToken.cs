/*
 * Plain data holder for an OAuth 2 token response, with fields named like the standard snake_case
 * response keys.
 */
namespace BraneLin.Apps.Common.OAuth
{
    public class OAuth2AccessToken
    {
        public string token_type;
        public int expires_in;
        public string scope;
        public string access_token;
        public string id_token;
        public string refresh_token;
        public string authentication_token;
    }
}
