/*
 * Copies a string to the Android system clipboard as plain text, replacing the previous clip.
 */
using Android.Content;
using System;
using XCalendarApp.Common.Clipboard;

namespace XCalendarApp.Common.Droid.Clipboard
{
    public class XClipboardHelper : IXClipboardHelper
    {
        public void AddText(String text)
        {
            ClipboardManager clipboard = (ClipboardManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ClipboardService);
            // The first argument is the clip's label, not its content.
            ClipData clipData = ClipData.NewPlainText("bla", text);
            clipboard.PrimaryClip = clipData;
        }
    }
}
