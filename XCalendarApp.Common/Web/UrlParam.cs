/*
 * Splits a URL's query string, or its fragment when there is no '?', into a map keyed by
 * lowercased name, which Contains and Get search after lowercasing the name they are given.
 */
namespace XCalendarApp.Common.Web
{
    using System;
    using System.Collections.Generic;
    using System.Net;

    public class UrlParam
    {
        private Dictionary<string, string> parameters;

        public UrlParam(string url)
        {
            this.parameters = new Dictionary<string, string>();

            var questionMark = url.IndexOf('?');
            if (questionMark < 0)
            {
                questionMark = url.IndexOf('#');
            }
            else if (url.IndexOf('#', questionMark) >= 0)
            {
                url = url.Substring(0, url.IndexOf('#', questionMark));
            }

            // When neither '?' nor '#' occurs, the whole string is parsed, so "a=1&b=2" yields two
            // pairs.
            if (questionMark >= 0)
            {
                url = url.Substring(questionMark + 1);
            }

            foreach (var pair in url.Split('&'))
            {
                // Pairs without '=' are skipped; in "a=b=c" only "b" is kept, and keys are not
                // URL-decoded.
                var parts = pair.Split('=');
                if (parts.Length > 1)
                {
                    var key = parts[0].ToLower();
                    var val = System.Net.WebUtility.UrlDecode(parts[1]);
                    // A repeated name keeps its last value: "x=1&x=2" gives "2".
                    if (this.parameters.ContainsKey(key))
                    {
                        this.parameters[key] = val;
                    }
                    else
                    {
                        this.parameters.Add(key, val);
                    }
                }
            }
        }

        public bool Contains(string name)
        {
            name = name.ToLower();
            return this.parameters.ContainsKey(name);
        }

        public string Get(string name)
        {
            name = name.ToLower();
            if (this.parameters.ContainsKey(name))
            {
                return this.parameters[name];
            }

            return null;
        }
    }
}
