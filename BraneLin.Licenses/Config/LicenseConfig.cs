/*
 * Per-platform configuration addresses and embedded default JSON for two apps, plus the list this
 * class deserializes into. Each app has one constant for each of Android, iOS and macOS. Each
 * default JSON has the same shape as this class: a LanguageConfigurations array of Language and
 * LicensingFrom pairs.
 */
namespace BraneLin.Licenses.Config
{
    using System.Collections.Generic;

    public class LicenseConfig
    {
        public const string DallaLinAndroidUrl = @"https://oc-config.example/license_config_android.json";
        public const string DallaLinIosUrl = @"https://oc-config.example/license_config_ios.json";
        public const string DallaLinMacOSUrl = @"https://oc-config.example/license_config_macos.json";

        public const string OneTaskAndroidUrl = @"https://ot-config.example/license_config_android.json";
        public const string OneTaskIosUrl = @"https://ot-config.example/license_config_ios.json";
        public const string OneTaskMacOSUrl = @"https://ot-config.example/license_config_macos.json";

        /// <summary>
        /// Lists an "nl" entry and a "*" entry, with dates in the yyyy-MM-ddTHH:mm:ss format
        /// described on LanguageConfig.
        /// </summary>
        public const string DallaLinDefaultJsonConfig = @"
{
  ""LanguageConfigurations"": [
    {
      ""Language"": ""nl"",
      ""LicensingFrom"": ""2020-01-01T00:00:00""
    },
    {
      ""Language"": ""*"",
      ""LicensingFrom"": ""2099-01-01T00:00:00""
    }
  ]
}";

        /// <summary>
        /// Holds only the "*" entry, so no language has an entry of its own here.
        /// </summary>
        public const string OneTaskDefaultJsonConfig = @"
{
  ""LanguageConfigurations"": [
    {
      ""Language"": ""*"",
      ""LicensingFrom"": ""2099-01-01T00:00:00""
    }
  ]
}";

        /// <summary>
        /// Each item maps one Language string to its LicensingFrom date; order follows the JSON
        /// array.
        /// </summary>
        public List<LanguageConfig> LanguageConfigurations { get; set; }
    }
}
