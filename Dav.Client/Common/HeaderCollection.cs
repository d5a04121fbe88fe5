/*
 * Looks up response headers by name regardless of case, over a wrapped dictionary.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dav.Client.Common
{
    public class HeaderCollection
    {
        Dictionary<string, string> headers = new();

        public HeaderCollection() {}

        public HeaderCollection(Dictionary<string, string> collection)
        {
            this.headers = collection;
        }

        public bool ContainsKey(string key)
        {
            // A header present with a null value reports false here.
            return this[key] != null;
        }

        public string this[string key]
        {
            get
            {
                // Both sides are uppercased, so "allow" finds "Allow"; the scan is linear and the
                // first match wins.
                return headers.Where((kv) => kv.Key.ToUpper() == key.ToUpper()).Select((kv) => kv.Value).FirstOrDefault();
            }
        }
    }
}
