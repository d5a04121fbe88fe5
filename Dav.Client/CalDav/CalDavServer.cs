/*
 * Connects to a CalDAV server and finds the calendars that hold events. Create checks the server
 * with OPTIONS, then sends two PROPFINDs, first for the current user principal and then for the
 * calendar home set, and replaces Url with the home set address. Later relative hrefs are resolved
 * against that address. GetCalendars and GetCalendar share cachedCalendars, which is keyed by href
 * string.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Linq;
using System.Web;
using CalDav;
using System.Threading.Tasks;
using Dav.Client.Common;

namespace Dav.Client.CalDav
{
    public class CalDavServer
    {
        DavCommon Common;
        Uri url;

        public Uri Url
        {
            get { return url; }
            set 
            {
                url = value;
            }
        }
        public HashSet<string> Options { get; private set; }

        public static Task<CalDavServer> Create(string url, IConnection connection)
        {
            return Create(new Uri(url), connection);
        }

        /// <summary>
        /// The order matters: OPTIONS goes to the URL the caller gave, before completeUrl rewrites
        /// Url to the home set.
        /// </summary>
        public static async Task<CalDavServer> Create(Uri url, IConnection connection)
        {
            var server = new CalDavServer(url, connection);
            server.Options = await server.GetOptions();
            await server.completeUrl();
            return server;
        }

        /// <summary>
        /// Entries are added but never removed. An href that is already present keeps its first
        /// calendar object.
        /// </summary>
        private Dictionary<string, CalDavServerCalendar> cachedCalendars = new Dictionary<string, CalDavServerCalendar>();

        private CalDavServer(Uri url , IConnection connection)
        {
            this.connection = connection;
            Common = new DavCommon(connection);
            Url = url;
        }

        public async Task<string> GetCurrentUserPrincipal()
        {

            var res = await Common.Request(Url, "PROPFIND",
              CalDavElements.Propfind(
              CalDavElements.Prop(
                CalDavElements.CurrentUserPrincipal())),
                DavCommon.Depth0);

            var xml = XDocument.Parse(res.ResponseContent);

            // Returns the value of the first href whose direct parent is a current-user-principal
            // element. Returns null when there is no such href.
            foreach (XNode currentUserPrincipalNode in xml.Descendants(CalDavNames.CurrentUserPrincipal))
            {
                foreach (XElement element in xml.Descendants(CalDavNames.Href))
                {
                    if (element.Parent == currentUserPrincipalNode)
                    {
                        return element.Value;
                    }
                }
            }
            return null;

        }

        private async Task completeUrl()
        {
            var userPrincipal = await GetCurrentUserPrincipal();
            var userPrincipalUrl = userPrincipal != null ? new Uri(Url, userPrincipal) : Url;
            var res = await Common.Request(userPrincipalUrl, "PROPFIND",
              CalDavElements.Propfind(
              CalDavElements.Prop(
                CalDavElements.CalendarHomeSet())),
                DavCommon.Depth0);

            var xml = XDocument.Parse(res.ResponseContent);

            // First throws if the response has no href under calendar-home-set, and that makes
            // Create fail.
            var c = xml.Descendants(CalDavNames.CalendarHomeSet).SelectMany(x => x.Descendants(CalDavNames.Href)).First().Value;
            // The home set is resolved against the original Url, not against the principal URL.
            Url = new Uri(Url, c);
        }



        public IConnection Connection
        {
            get { return connection; }
            // The DavCommon is rebuilt so that later requests from this server go through the new
            // connection.
            set { connection = value; Common = new DavCommon(connection); }
        }


        IConnection connection;
        private async Task<HashSet<string>> GetOptions()
        {

            XHttpWebResponse res = await Common.Request(Url, "OPTIONS");
            if (!res.ResponseHeaders.ContainsKey("DAV"))
            {
                throw new Exception("This does not appear to be a valid CalDav server");
            }

            // This is a substring test on the raw DAV header value, which lists the server's
            // compliance classes.
            if (!res.ResponseHeaders["DAV"].Contains("calendar-access"))
            {
                throw new Exception("This does not appear to be a valid CalDav server");
            }

            // The Allow header is upper-cased, split on commas and trimmed. "GET, PROPFIND" gives
            // {"GET","PROPFIND"}, and the set ignores case.
            return new HashSet<string>((res.ResponseHeaders["Allow"] ?? string.Empty).ToUpper()
                         .Split(new[] { ',' })
                         .Select(x => x.Trim()).Distinct(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
        }

        public async Task<List<CalDavServerCalendar>> GetCalendars()
        {
            // Depth1 returns the home set and its direct children, one response element each.
            XHttpWebResponse res = await Common.Request(Url, "PROPFIND", CalDavElements.Propfind(
                   CalDavElements.Prop(
                     CalDavElements.Resourcetype(),
                     CalDavElements.SupportedCalendarComponentSet())),
                    DavCommon.Depth1);


            if (string.IsNullOrEmpty(res.ResponseContent))
            {
                throw new Exception("Unknown home set");
            }
            XDocument doc = XDocument.Parse(res.ResponseContent);
            var x = doc.Descendants(CalDavNames.Response);
            var list = new List<CalDavServerCalendar>();
            var attributeName = XName.Get("name");
            foreach (XElement xElement in x)
            {
                // Keeps only responses that are calendar collections and list a VEVENT component,
                // so calendars with only tasks are skipped.
                if (xElement.Descendants(CalDavNames.Calendar).Count() > 0)
                    if (xElement.Descendants(CalDavNames.Comp).Where(d => d.Attribute(attributeName).Value == "VEVENT").Count() > 0)
                    {
                        var href = xElement.Descendants(CalDavNames.Href).First().Value;
                        if (Url.ToString().Contains("caldav.calendar.yahoo.com"))
                        {
                            // For that host, an encoded percent sign is decoded once, so "%2540"
                            // becomes "%40".
                            href = href.Replace("%25", "%");
                        }
                        // Each calendar is built in turn, and each build is awaited before the
                        // next response is read.
                        CalDavServerCalendar calDavCalendar = await CalDavServerCalendar.Create(this.Common, href, new Uri(Url, href));
                        list.Add(calDavCalendar);
                    }
            }

            foreach (var cal in list)
            {
                var href = cal.Properties.HRef;

                // The key comes from the calendar's Properties.HRef, so existing cache entries are
                // left unchanged.
                if (!cachedCalendars.ContainsKey(href))
                {
                    cachedCalendars.Add(href, cal);
                }
            }

            return list;
        }


        public async Task<CalDavServerCalendar> GetCalendar(string href)
        {
            // On a miss, the calendar is built and cached under the href exactly as the caller
            // passed it.
            if (!cachedCalendars.ContainsKey(href))
            {
                var c = await CalDavServerCalendar.Create(this.Common, href, new Uri(Url, href));
                cachedCalendars.Add(href, c);
            }


            return cachedCalendars[href];
        }

        public bool Supports(string option)
        {
            // Options exists only after Create has run, and lookups ignore case.
            return Options.Contains(option);
        }
    }
}
