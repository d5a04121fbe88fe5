/*
 * Pairs a display text with an XColor value, both freely settable.
 */
using XCalendarApp.Common.Colors;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class ColorVM
    {
        public string Text { get; set; }
        public XColor Value { get; set; }
    }
}
