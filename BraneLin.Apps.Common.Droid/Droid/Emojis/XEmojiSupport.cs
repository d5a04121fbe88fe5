/*
 * Reports whether the device's fonts can draw a given emoji, reusing one Paint created in the
 * constructor for every check.
 */
using Android.Graphics;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.Emojis;
using Paint = Android.Graphics.Paint;
using PaintFlags = Android.Graphics.PaintFlags;

namespace BraneLin.Apps.Common.Droid.Emojis;

class XEmojiSupport : IEmojiSupport
{
    private readonly Paint _paint;

    public XEmojiSupport()
    {
        _paint = new Paint();
    }

    /// <inheritdoc />
    public bool IsEmojiSupported(string emoji)
    {
        // HasGlyph tests the whole string, so multi-code-point emoji are checked as one sequence.
        return _paint.HasGlyph(emoji);
    }
}
