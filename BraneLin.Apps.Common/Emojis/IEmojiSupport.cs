namespace BraneLin.Apps.Common.Emojis;

/// <summary>
/// Can check an emoji if it is possible to display on different platforms.
/// </summary>
public interface IEmojiSupport
{
    /// <summary>
    /// Check if a specific emoji is supported.
    /// </summary>
    bool IsEmojiSupported(string emoji);
}
