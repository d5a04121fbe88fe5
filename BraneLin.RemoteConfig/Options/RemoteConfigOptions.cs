/*
 * Carries the download URL and fallback JSON for config type T.
 */
namespace BraneLin.RemoteConfig.Options
{
    public class RemoteConfigOptions<T> where T : class
    {
        public string ConfigUrl { get; set; }

        public string DefaultJsonValue { get; set; }
    }
}
