/*
 * Parses query parameters from a URL into a map of lowercased names to URL-decoded values, looked
 * up without regard to case.
 */
using System.Net;

namespace BraneLin.Apps.Common.Web;

public class UrlParam
{
    public UrlParam(Uri url) : this(url.ToString())
    {
    }


    public IReadOnlyDictionary<string, string> Parameters => _parameters;

    private Dictionary<string, string> _parameters = new Dictionary<string, string>();

    public UrlParam(string url)
    {
        var i = url.IndexOf('?', StringComparison.Ordinal);
        if (i < 0)
        {
            i = url.IndexOf('#', StringComparison.Ordinal);
        }
        else if (url.IndexOf('#', i) >= 0)
        {
            url = url.Substring(0, url.IndexOf('#', i));
        }

        if (i >= 0)
        {
            url = url.Substring(i + 1); //ignore rest of url
        }

        var p = url.Split('&');

        foreach (var ip in p)
        {
            var v = ip.Split('=');

            // Pieces without '=' are skipped, only the text between the first and second '=' is
            // kept, and a repeated name keeps its last value.
            if (v.Length > 1)
            {
                var name = v[0].ToLower();
                var value = WebUtility.UrlDecode(v[1]);
                if (_parameters.ContainsKey(name))
                {
                    _parameters[name] = value;
                    continue;
                }

                _parameters.Add(name, value);
            }
        }
    }

    public bool Contains(string name)
    {
        name = name.ToLower(); //ignore case
        return _parameters.ContainsKey(name);
    }

    public string? Get(string name)
    {
        name = name.ToLower(); //Just ignore case
        if (_parameters.ContainsKey(name))
            return _parameters[name];

        return null;
    }
}
