/*
 * Platform contract for placing text on the clipboard.
 */
namespace XCalendarApp.Common.Clipboard
{
  public interface IXClipboardHelper
  {
    void AddText(string text);
  }
}
