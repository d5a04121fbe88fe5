/*
 * Reports whether an emoji can be drawn by asking one Android Paint, created per instance, whether
 * its font has a glyph for the whole string.
 */
using Android.Graphics;
using XCalendarApp.Common.Emojis;

namespace XCalendarApp.Common.Droid.Emojis
{
    public class XEmojiSupport : IXEmojiSupport
    {
        private readonly Paint _paint;

        public XEmojiSupport()
        {
            _paint = new Paint();
        }
        
        public bool IsEmojiSupported(string emoji)
        {
            return _paint.HasGlyph(emoji);
        }
    }
}
