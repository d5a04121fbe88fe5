/*
 * Rebuilds a System.Uri as an Android Uri piece by piece: scheme, escaped authority, decoded local
 * path, escaped fragment, then each query parameter appended one at a time.
 */
using System;
using BraneLin.Apps.Common.Web;

namespace BraneLin.Apps.Common.Droid.Extensions;

/// <summary>
/// Extensions for uri conversion.
/// </summary>
public static class UriExtensions
{
    /// <summary>
    /// Converts a .NET uri into an Android uri.
    /// </summary>
    public static Android.Net.Uri ToPlatformUri(this System.Uri uri)
    {
        var builder = new Android.Net.Uri.Builder();
        var scheme = uri.Scheme;
        var path = uri.LocalPath;
        var query = uri.Query;

        builder.Scheme(scheme);
        // Authority is read already escaped and set with EncodedAuthority so it is not escaped
        // twice, e.g. user@host:8080.
        var authority = uri.GetComponents(UriComponents.UserInfo | UriComponents.Host | UriComponents.Port, UriFormat.UriEscaped);
        if (!string.IsNullOrEmpty(authority))
            builder.EncodedAuthority(authority);
        // LocalPath is unescaped, and Path lets the builder encode it again.
        if (path != null)
            builder.Path(path);
        var fragment = uri.GetComponents(UriComponents.Fragment, UriFormat.UriEscaped);
        if (!string.IsNullOrEmpty(fragment))
            builder.EncodedFragment(fragment);

        if (!string.IsNullOrEmpty(query))
        {
            // Each pair parsed by UrlParam is appended with AppendQueryParameter, which encodes
            // key and value.
            foreach (var parameter in new UrlParam(query).Parameters)
                builder.AppendQueryParameter(parameter.Key, parameter.Value);
        }

        return builder.Build()!;
    }
}
