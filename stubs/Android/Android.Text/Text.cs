// Stands in for Mono.Android's Android.Text: input types, text-change event data, TextUtils.TruncateAt, and
// Android.Text.Method's key listeners and movement methods.
namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        TextVariationVisiblePassword = 144,
        TextFlagCapSentences = 16384
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public static class TextUtils
    {
        public sealed class TruncateAt : Java.Lang.Object
        {
            private TruncateAt(string name) { Name = name; }

            public string Name { get; }

            /// <summary>
            /// Only End is defined in this stub; Android's TruncateAt also has Start, Middle and
            /// Marquee.
            /// </summary>
            public static TruncateAt End { get; } = new TruncateAt("END");

            public override string ToString() => Name;
        }
    }
}

namespace Android.Text.Method
{
    public interface IKeyListener
    {
    }

    /// <summary>The key listener an editable text view has: it takes typed text.</summary>
    public sealed class TextKeyListener : Java.Lang.Object, IKeyListener
    {
    }

    public interface IMovementMethod
    {
    }

    public sealed class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        private LinkMovementMethod() { }

        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}
