using System.Net;
using System.Text.RegularExpressions;

namespace BraneLin.Apps.Common.Web;

/// <summary>
/// Turns an HTML body (e-mail or appointment notes) into plain text: scripts, styles and comments
/// go, line and block ends become line breaks, tags are dropped and entities decoded.
/// </summary>
public class HtmlToText
{
    private static readonly Regex Hidden = new(@"<(script|style|head)[^>]*>.*?</\1\s*>|<!--.*?-->", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    private static readonly Regex LineBreak = new(@"<br\s*/?>|</(p|div|li|tr|h[1-6])\s*>", RegexOptions.IgnoreCase);
    private static readonly Regex Tag = new(@"<[^>]*>", RegexOptions.Singleline);
    private static readonly Regex Spaces = new(@"[ \t\f\v]+");
    private static readonly Regex BlankLines = new(@"\n{3,}");

    public string Convert(string html)
    {
        if (string.IsNullOrEmpty(html))
            return html;

        var text = html.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\n', ' ');
        text = Hidden.Replace(text, string.Empty);
        text = LineBreak.Replace(text, "\n");
        text = Tag.Replace(text, string.Empty);
        text = WebUtility.HtmlDecode(text).Replace('\u00A0', ' ');
        text = Spaces.Replace(text, " ");
        text = string.Join("\n", text.Split('\n').Select(line => line.Trim()));
        return BlankLines.Replace(text, "\n\n").Trim();
    }
}
