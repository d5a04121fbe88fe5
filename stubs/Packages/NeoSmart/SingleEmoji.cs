// Stand-in for the NeoSmart.Unicode package (not served): one emoji of the table with its code point sequence, name, group and sort order.
using System.Text;

namespace NeoSmart.Unicode;

public class UnicodeSequence
{
    private readonly int[] _codepoints;

    public UnicodeSequence(params int[] codepoints)
    {
        _codepoints = codepoints;
    }

    public string AsString
    {
        get
        {
            var builder = new StringBuilder();
            foreach (var codepoint in _codepoints)
            {
                builder.Append(char.ConvertFromUtf32(codepoint));
            }
            return builder.ToString();
        }
    }
}

public class SingleEmoji : IComparable<SingleEmoji>
{
    public UnicodeSequence Sequence { get; }
    public string Name { get; }
    public string Group { get; }
    public int SortOrder { get; }

    public SingleEmoji(UnicodeSequence sequence, string name, string group, int sortOrder)
    {
        Sequence = sequence;
        Name = name;
        Group = group;
        SortOrder = sortOrder;
    }

    public int CompareTo(SingleEmoji other)
    {
        return SortOrder.CompareTo(other.SortOrder);
    }
}
