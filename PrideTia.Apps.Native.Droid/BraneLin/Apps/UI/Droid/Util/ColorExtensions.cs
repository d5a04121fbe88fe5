namespace BraneLin.Apps.UI.Droid.Util;

/// <summary>
/// Converts the platform-neutral colour of the view models into the Android colour and back.
/// </summary>
public static class ColorExtensions
{
    public static global::Android.Graphics.Color ToPlatformColor(this BraneLin.Apps.Common.Drawing.Color color)
    {
        return new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }

    /// <summary>
    /// Same red, green and blue with the given alpha (0 transparent, 255 opaque).
    /// </summary>
    public static global::Android.Graphics.Color WithAlpha(this global::Android.Graphics.Color color, byte alpha)
    {
        return new global::Android.Graphics.Color(color.R, color.G, color.B, alpha);
    }
}
