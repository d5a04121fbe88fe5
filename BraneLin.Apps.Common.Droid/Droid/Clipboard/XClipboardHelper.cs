/*
 * Puts plain text on the Android system clipboard as the primary clip, replacing what was there.
 */
using BraneLin.Apps.Common.Clipboard;

namespace BraneLin.Apps.Common.Droid.Clipboard;

internal class XClipboardHelper : IClipboardHelper
{
    public void AddText(string text)
    {
        var clipboard = (Android.Content.ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService)!;
        // The first argument is only the clip's label; the copied content is text.
        var clip = Android.Content.ClipData.NewPlainText("bla", text);
        clipboard.PrimaryClip = clip;
    }
}
