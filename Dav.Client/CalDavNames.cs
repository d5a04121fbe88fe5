/*
 * Holds the XML namespaces and qualified element names shared by the request builders and the
 * response parsers, all as static readonly fields. Each XName pairs a namespace URI with a local
 * name, so matching with Descendants depends on that URI and not on the prefix a server chooses; a
 * calendar-home-set in the DAV namespace would not match CalendarHomeSet. Names are grouped by
 * namespace: DAV for core WebDAV, the CalDAV and CardDAV URNs, and the calendarserver namespace
 * for getctag.
 */
using System.Dynamic;
using System.Xml.Linq;

namespace Dav.Client
{
    class CalDavNames
    {
        /// <summary>
        /// Every member is static, so an instance holds no state.
        /// </summary>
        public CalDavNames()
        {

        }

        /// <summary>
        /// The DAV namespace URI is the literal string DAV:, colon included and no path.
        /// </summary>
        public static readonly XNamespace xDav = XNamespace.Get("DAV:");
        public static readonly XNamespace xCalDav = XNamespace.Get("urn:ietf:params:xml:ns:caldav");
        public static readonly XNamespace xApple = XNamespace.Get("http://apple.com/ns/ical/"); 
        public static readonly XNamespace xCardDav = XNamespace.Get("urn:ietf:params:xml:ns:carddav"); 
        public static readonly XNamespace xCalendarServer = XNamespace.Get("http://calendarserver.org/ns/"); 


        public static readonly XName Propfind = xDav.GetName("propfind");
        public static readonly XName Prop = xDav.GetName("prop");
        public static readonly XName CurrentUserPrincipal = xDav.GetName("current-user-principal");
        public static readonly XName Resourcetype = xDav.GetName("resourcetype");
        public static readonly XName Response = xDav.GetName("response");
        /// <summary>
        /// Href serves both to build requests and, in CardDavServer, to read the location inside
        /// each response.
        /// </summary>
        public static readonly XName Href = xDav.GetName("href");
        public static readonly XName Displayname = xDav.GetName("displayname");
        public static readonly XName Collection = xDav.GetName("collection");
        public static readonly XName SyncToken = xDav.GetName("sync-token");
        public static readonly XName SyncLevel = xDav.GetName("sync-level");
        public static readonly XName SyncCollection = xDav.GetName("sync-collection");
        public static readonly XName Getetag = xDav.GetName("getetag");
        public static readonly XName Getcontenttype = xDav.GetName("getcontenttype");
        public static readonly XName Status = xDav.GetName("status");
        public static readonly XName Limit = xDav.GetName("limit");
        public static readonly XName Nresults = xDav.GetName("nresults");
        /// <summary>
        /// This field holds current-user-privilege-set, so CalDavElements.SupportedPrivilegeSet and
        /// any parser using it work with that element.
        /// </summary>
        public static readonly XName SupportedPrivilegeSet = xDav.GetName("current-user-privilege-set");
        public static readonly XName Privilege = xDav.GetName("privilege");
        public static readonly XName NumberOfMatchesWithinLimits = xDav.GetName("number-of-matches-within-limits");

        public static readonly XName SupportedCalendarComponentSet = xCalDav.GetName("supported-calendar-component-set");
        public static readonly XName CalendarHomeSet = xCalDav.GetName("calendar-home-set");
        public static readonly XName Calendar = xCalDav.GetName("calendar");
        public static readonly XName Comp = xCalDav.GetName("comp");
        public static readonly XName CalendarDescription = xCalDav.GetName("calendar-description");
        public static readonly XName CalendarData = xCalDav.GetName("calendar-data");
        public static readonly XName CalendarMultiget = xCalDav.GetName("calendar-multiget");
        public static readonly XName CalendarQuery = xCalDav.GetName("calendar-query");
        public static readonly XName Filter = xCalDav.GetName("filter");
        public static readonly XName CompFilter = xCalDav.GetName("comp-filter");
        public static readonly XName CalendarTimeZone = xCalDav.GetName("calendar-timezone");

        public static readonly XName AddressbookHomeSet = xCardDav.GetName("addressbook-home-set");
        /// <summary>
        /// CardDavServer.GetAddressbooks looks for this element inside a response to tell
        /// addressbooks apart from other collections.
        /// </summary>
        public static readonly XName Addressbook = xCardDav.GetName("addressbook");
        public static readonly XName AddressbookQuery = xCardDav.GetName("addressbook-query");
        public static readonly XName AddressData = xCardDav.GetName("address-data");
        public static readonly XName AddressbookMultiget = xCardDav.GetName("addressbook-multiget");

        /// <summary>
        /// getctag lives in the calendarserver namespace, not in DAV, so it must be requested and
        /// matched with this name.
        /// </summary>
        public static readonly XName Getctag = xCalendarServer.GetName("getctag");

    }
}
