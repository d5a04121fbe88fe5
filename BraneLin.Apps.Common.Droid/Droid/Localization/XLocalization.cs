/*
 * Looks up Android string resources by name and caches every result, misses included, in a
 * thread-safe dictionary.
 */
using System.Collections.Concurrent;
using BraneLin.Apps.Common.Localization;

namespace BraneLin.Apps.Common.Droid.Localization;

internal class XLocalization : ILocalization
{
    private readonly ConcurrentDictionary<string, string?> translations = new();

    /// <inheritdoc />
    public string? GetString(string identifier)
    {
        // Null results are cached too, so a missing name is resolved only once; under concurrent
        // calls GetOrAdd may run the factory more than once.
        return translations.GetOrAdd(identifier, (id) =>
        {
            var resId = Android.App.Application.Context.Resources!.GetIdentifier(identifier, "string",
                Android.App.Application.Context.PackageName);
            string? str = null;
            // GetIdentifier returns 0 when no string resource has this name, leaving the result
            // null.
            if (resId > 0)
                str = Android.App.Application.Context.GetString(resId);
            return str;
        });
    }
}
