/*
 * Adapts JsonUtility's synchronous encode and decode to the OAuth web request serializer
 * interface, which AddProviderBase registers as a singleton.
 */
using BraneLin.Apps.Common.Net.WebRequests;
using XCalendarApp.Common.Json;

namespace XCalendarApp.ProviderBase.OAuth2
{
    public class OAuthJsonWebRequestNewtonSoftSerializer : IOAuthJsonWebRequestSerializer
    {
        public string Encode<T>(T obj)
        {
            return JsonUtility.EncodeJson(obj);
        }

        public T Decode<T>(string json)
        {
            return JsonUtility.DecodeJson<T>(json);
        }
    }
}
