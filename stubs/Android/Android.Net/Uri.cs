// Stands in for Mono.Android's Android.Net.Uri: an immutable URI reference kept as its text, parsed as Android's
// StringUri does (hierarchical "scheme://authority/path?query#fragment" or opaque "scheme:part"), and
// Uri.Builder with Android's encoding and path rules.
using System.Text;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, Android.OS.IParcelable, IComparable<Uri>
    {
        private readonly string _text;

        private Uri(string text) { _text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        /// <summary>An opaque URI: scheme ":" encoded scheme-specific part ["#" fragment].</summary>
        public static Uri FromParts(string scheme, string ssp, string fragment) =>
            new Uri(scheme + ":" + Encode(ssp, "@:/?") + (fragment != null ? "#" + Encode(fragment, null) : ""));

        private int SchemeEnd
        {
            get
            {
                for (int i = 0; i < _text.Length; i++)
                {
                    var c = _text[i];
                    if (c == ':') return i;
                    if (c == '/' || c == '?' || c == '#') return -1;
                }
                return -1;
            }
        }

        public string Scheme => SchemeEnd > 0 ? _text.Substring(0, SchemeEnd) : null;

        private string EncodedSsp
        {
            get
            {
                var start = SchemeEnd + 1;
                var hash = _text.IndexOf('#', start);
                return hash < 0 ? _text.Substring(start) : _text.Substring(start, hash - start);
            }
        }

        public bool IsOpaque => SchemeEnd > 0 && !EncodedSsp.StartsWith("/", StringComparison.Ordinal);

        public bool IsHierarchical => !IsOpaque;

        public string SchemeSpecificPart => Decode(EncodedSsp);

        public string EncodedAuthority
        {
            get
            {
                if (IsOpaque) return null;
                var ssp = EncodedSsp;
                if (!ssp.StartsWith("//", StringComparison.Ordinal)) return null;
                var end = ssp.IndexOfAny(new[] { '/', '?' }, 2);
                return end < 0 ? ssp.Substring(2) : ssp.Substring(2, end - 2);
            }
        }

        public string Authority => Decode(EncodedAuthority);

        public string Host
        {
            get
            {
                var authority = Authority;
                if (authority == null) return null;
                var at = authority.LastIndexOf('@');
                var host = at >= 0 ? authority.Substring(at + 1) : authority;
                var colon = host.LastIndexOf(':');
                return colon >= 0 && !host.EndsWith("]", StringComparison.Ordinal) ? host.Substring(0, colon) : host;
            }
        }

        public string EncodedPath
        {
            get
            {
                if (IsOpaque) return null;
                var ssp = EncodedSsp;
                var start = 0;
                if (ssp.StartsWith("//", StringComparison.Ordinal))
                {
                    start = ssp.IndexOfAny(new[] { '/', '?' }, 2);
                    if (start < 0) return "";
                }
                var query = ssp.IndexOf('?', start);
                return query < 0 ? ssp.Substring(start) : ssp.Substring(start, query - start);
            }
        }

        public string Path => Decode(EncodedPath);

        public string EncodedQuery
        {
            get
            {
                if (IsOpaque) return null;
                var ssp = EncodedSsp;
                var query = ssp.IndexOf('?');
                return query < 0 ? null : ssp.Substring(query + 1);
            }
        }

        public string Query => Decode(EncodedQuery);

        public string Fragment
        {
            get
            {
                var hash = _text.IndexOf('#');
                return hash < 0 ? null : Decode(_text.Substring(hash + 1));
            }
        }

        public IList<string> PathSegments =>
            (EncodedPath ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public string GetQueryParameter(string key)
        {
            // An opaque URI gives null here; Android's getQueryParameter throws
            // UnsupportedOperationException.
            var query = EncodedQuery;
            if (query == null) return null;
            foreach (var pair in query.Split('&'))
            {
                var eq = pair.IndexOf('=');
                var name = Decode(eq < 0 ? pair : pair.Substring(0, eq));
                if (name == key) return eq < 0 ? "" : Decode(pair.Substring(eq + 1).Replace('+', ' '));
            }
            return null;
        }

        public override string ToString() => _text;
        public override bool Equals(object obj) => obj is Uri u && u._text == _text;
        public override int GetHashCode() => _text.GetHashCode();
        public int CompareTo(Uri other) => string.CompareOrdinal(_text, other?._text);

        /// <summary>Android's Uri.encode: letters, digits, "_-!.~'()*" and the allowed characters stay, the rest
        /// is UTF-8 percent-encoded.</summary>
        public static string Encode(string s, string allow)
        {
            if (s == null) return null;
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                var c = (char)b;
                if (b < 128 && (char.IsLetterOrDigit(c) || "_-!.~'()*".IndexOf(c) >= 0 || (allow != null && allow.IndexOf(c) >= 0))) sb.Append(c);
                else sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        public static string Encode(string s) => Encode(s, null);

        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public sealed class Builder : Java.Lang.Object
        {
            private string _scheme, _authority, _path, _fragment, _opaque;
            private readonly StringBuilder _query = new StringBuilder();

            public Builder() { }

            public Builder Scheme(string scheme) { _scheme = scheme; return this; }

            public Builder Authority(string authority) { _opaque = null; _authority = Encode(authority, "@:"); return this; }

            public Builder EncodedAuthority(string authority) { _opaque = null; _authority = authority; return this; }

            public Builder OpaquePart(string opaquePart) { _opaque = Encode(opaquePart, "@:/?"); return this; }

            public Builder Path(string path) { _opaque = null; _path = Encode(path, "/"); return this; }

            public Builder EncodedPath(string path) { _opaque = null; _path = path; return this; }

            /// <summary>Adds "/" + the encoded segment (no second "/" when the path already ends with one).</summary>
            public Builder AppendPath(string newSegment)
            {
                _opaque = null;
                var segment = Encode(newSegment);
                _path = string.IsNullOrEmpty(_path) ? "/" + segment : _path.EndsWith("/", StringComparison.Ordinal) ? _path + segment : _path + "/" + segment;
                return this;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                _opaque = null;
                if (_query.Length > 0) _query.Append('&');
                // A null value leaves "key=" here; Android's builder writes the text null.
                _query.Append(Encode(key)).Append('=').Append(Encode(value));
                return this;
            }

            public Builder Fragment(string fragment) { _fragment = Encode(fragment); return this; }

            public Builder EncodedFragment(string fragment) { _fragment = fragment; return this; }

            /// <summary>With a scheme or an authority the path is made absolute, as Android's builder does.</summary>
            public Uri Build()
            {
                var sb = new StringBuilder();
                if (_scheme != null) sb.Append(_scheme).Append(':');
                // Android throws UnsupportedOperationException for an opaque part without a
                // scheme; here the part is used as it stands.
                if (_opaque != null)
                {
                    sb.Append(_opaque);
                }
                else
                {
                    if (_authority != null) sb.Append("//").Append(_authority);
                    var path = _path ?? "";
                    if ((_scheme != null || _authority != null) && path.Length > 0 && !path.StartsWith("/", StringComparison.Ordinal)) path = "/" + path;
                    sb.Append(path);
                    if (_query.Length > 0) sb.Append('?').Append(_query);
                }
                if (_fragment != null) sb.Append('#').Append(_fragment);
                return new Uri(sb.ToString());
            }
        }
    }
}
