/*
 * Declares one operation that places text on the clipboard.
 */
namespace BraneLin.Apps.Common.Clipboard;

public interface IClipboardHelper
{
    void AddText(string text);
}
