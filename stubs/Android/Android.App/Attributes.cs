// Stands in for Mono.Android's manifest attributes (Android.App): plain attributes the host may read to learn the
// app's components, intent filters and meta-data.
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public ConfigChanges ConfigurationChanges { get; set; }
        public string Icon { get; set; }
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataHost { get; set; }
        public string DataMimeType { get; set; }
        public string DataPathPattern { get; set; }
        public string DataScheme { get; set; }
        public string[] DataSchemes { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        /// <summary>
        /// This stub has no Value property, unlike Mono.Android's MetaDataAttribute, which has
        /// Value beside Resource.
        /// </summary>
        public MetaDataAttribute(string name) { Name = name; }

        public string Name { get; }
        public string Resource { get; set; }
    }

    public static class SearchManager
    {
        public const string SuggestColumnText1 = "suggest_text_1";
    }
}
