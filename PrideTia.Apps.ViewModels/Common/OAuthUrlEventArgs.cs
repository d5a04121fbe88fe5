using System;

namespace PrideTia.Apps.ViewModels.Common;

/// <summary>
/// Carries a URI that is set once in the constructor.
/// </summary>
public class OAuthUrlEventArgs : EventArgs
{
    public OAuthUrlEventArgs(Uri uri)
    {
        Uri = uri;
    }

    public Uri Uri { get; private set; }
}
