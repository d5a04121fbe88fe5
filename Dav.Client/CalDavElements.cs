/*
 * Builds the XML elements of WebDAV, CalDAV and CardDAV request bodies, each factory returning a
 * new XElement named by a CalDavNames field. The no-argument forms give empty elements, which go
 * inside a prop element to name the properties a PROPFIND or REPORT should return. The params
 * forms nest their arguments as child content, so calls compose into a whole body, for example
 * Propfind(Prop(CurrentUserPrincipal())) as CardDavServer sends. The names carry namespaces, so
 * LINQ to XML writes the xmlns declarations itself when the tree is serialised.
 */
using System.Xml.Linq;

namespace Dav.Client
{
    class CalDavElements
    {
        public static XElement CurrentUserPrincipal()
        {
            return new XElement(CalDavNames.CurrentUserPrincipal);
        }

        public static XElement CalendarHomeSet()
        {
            return new XElement(CalDavNames.CalendarHomeSet);
        }

        public static XElement CalendarTimeZone()
        {
            return new XElement(CalDavNames.CalendarTimeZone);
        }


        public static XElement AddressbookHomeSet()
        {
            return new XElement(CalDavNames.AddressbookHomeSet);
        }

        public static XElement AddressData()
        {
            return new XElement(CalDavNames.AddressData);
        }
        /// <summary>
        /// Each inner argument is added as content, so XElements become children and strings become
        /// text.
        /// </summary>
        public static XElement AddressbookQuery(params object[] inner)
        {
            return new XElement(CalDavNames.AddressbookQuery, inner);
        }

        public static XElement AddressbookMultiget(params object[] inner)
        {
            return new XElement(CalDavNames.AddressbookMultiget, inner);
        }

        public static XElement Resourcetype()
        {
            return new XElement(CalDavNames.Resourcetype);
        }

        public static XElement Displayname()
        {
            return new XElement(CalDavNames.Displayname);
        }

        /// <summary>
        /// The element built is current-user-privilege-set, the XName held in
        /// CalDavNames.SupportedPrivilegeSet.
        /// </summary>
        public static XElement SupportedPrivilegeSet()
        {
            return new XElement(CalDavNames.SupportedPrivilegeSet);
        }

        public static XElement SyncToken()
        {
            return new XElement(CalDavNames.SyncToken);
        }

        /// <summary>
        /// The value becomes the element's text; the empty overload instead names the property to
        /// request.
        /// </summary>
        public static XElement SyncToken(string val)
        {
            return new XElement(CalDavNames.SyncToken, val);
        }

        public static XElement SyncCollection(params object[] inner)
        {
            return new XElement(CalDavNames.SyncCollection, inner);
        }

        public static XElement SyncLevel(string val)
        {
            return new XElement(CalDavNames.SyncLevel, val);
        }

        public static XElement Href()
        {
            return new XElement(CalDavNames.Href);
        }

        public static XElement Href(string val)
        {
            return new XElement(CalDavNames.Href, val);
        }

        /// <summary>
        /// The Uri is written into the element as its text form.
        /// </summary>
        public static XElement Href(System.Uri val)
        {
            return new XElement(CalDavNames.Href, val);
        }

        public static XElement Limit(int max)
        {
            // Wraps the count in an nresults child, so Limit(50) gives a limit element holding
            // nresults with the text 50.
            return new XElement(CalDavNames.Limit, new XElement(CalDavNames.Nresults, max));
        }

        public static XElement Getetag()
        {
            return new XElement(CalDavNames.Getetag);
        }

        public static XElement Getctag()
        {
            return new XElement(CalDavNames.Getctag);
        }

        public static XElement Getcontenttype()
        {
            return new XElement(CalDavNames.Getcontenttype);
        }

        public static XElement CalendarDescription()
        {
            return new XElement(CalDavNames.CalendarDescription);
        }

        public static XElement CalendarData()
        {
            return new XElement(CalDavNames.CalendarData);
        }

        public static XElement SupportedCalendarComponentSet()
        {
            return new XElement(CalDavNames.SupportedCalendarComponentSet);
        }

        public static XElement CalendarMultiget(params object[] inner)
        {
            return new XElement(CalDavNames.CalendarMultiget, inner);
        }

        public static XElement CalendarQuery(params object[] inner)
        {
            return new XElement(CalDavNames.CalendarQuery, inner);
        }

        public static XElement Propfind(params object[] inner)
        {
            return new XElement(CalDavNames.Propfind, inner);
        }

        public static XElement Prop(params object[] inner)
        {
            return new XElement(CalDavNames.Prop, inner);
        }

        public static XElement Filter(params object[] inner)
        {
            return new XElement(CalDavNames.Filter, inner);
        }

        public static XElement CompFilter(string name, params object[] inner)
        {
            // The name attribute picks the component, and inner filters nest inside it, for
            // example CompFilter("VCALENDAR", CompFilter("VEVENT")) puts an event filter inside a
            // calendar filter.
            return new XElement(CalDavNames.CompFilter, new XAttribute("name", name), inner);
        }

    }
}
