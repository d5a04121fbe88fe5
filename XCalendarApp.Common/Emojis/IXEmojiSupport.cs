/*
 * Platform check for whether a given emoji can be displayed.
 */
namespace XCalendarApp.Common.Emojis
{
  public interface IXEmojiSupport
  {
    bool IsEmojiSupported(string emoji);
  }
}
