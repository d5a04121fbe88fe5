/*
 * Discovers a CardDAV server's addressbook home set and lists or looks up the addressbooks in it,
 * sending every request through a DavCommon built over the current IConnection. Create builds the
 * instance and then awaits completeUrl, which asks for the current user principal, asks that
 * principal for its addressbook-home-set and replaces Url with the home-set href, so later calls
 * work on the home set. GetAddressbooks and GetAddressbook both fill cachedAddressbooks, keyed by
 * href, and GetAddressbook answers from it without a request once an href is stored.
 */
using Dav.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Dav.Client.CardDav
{
    public class CardDavServer
    {
        DavCommon Common;

        public Uri Url { get; set; }


        public HashSet<string> Options { get; private set; }

        /// <summary>
        /// Entries are only added, never replaced or removed, so a stored addressbook is returned
        /// for its href for the life of this server object.
        /// </summary>
        Dictionary<string, CardDavServerAddressbook> cachedAddressbooks = new Dictionary<string, CardDavServerAddressbook>();

        /// <summary>
        /// The string must be an absolute URI, since new Uri(string) rejects relative text.
        /// </summary>
        public static Task<CardDavServer> Create(string url, IConnection connection)
        {
            return Create(new Uri(url), connection);
        }

        /// <summary>
        /// The constructor is private, so this is how an instance is made; Url is completed before
        /// returning, and a failing request or a home-set response without an href makes the
        /// returned task fail.
        /// </summary>
        public static async Task<CardDavServer> Create(Uri url, IConnection connection)
        {
            var server = new CardDavServer(url, connection);

            await server.completeUrl();

            return server;

        }

        CardDavServer(Uri url, IConnection connection)
        {
            this.connection = connection;

            Common = new DavCommon(connection);

            this.Url = url; 
        }

        public async Task<string> GetCurrentUserPrincipal()
        {
            var res = await Common.Request(Url, DavRequestType.PROPFIND, CalDavElements.Propfind(CalDavElements.Prop(CalDavElements.CurrentUserPrincipal())), DavCommon.Depth0);

            var responseDoc = XDocument.Parse(res.ResponseContent);

            // Only an href whose direct parent is the current-user-principal element counts; the
            // first found wins, and null comes back when there is none, which completeUrl treats
            // as using Url itself.
            foreach (var userPrincipal in responseDoc.Descendants(CalDavNames.CurrentUserPrincipal))
            {
                foreach (var href in responseDoc.Descendants(CalDavNames.Href))
                {
                    if (href.Parent == userPrincipal)
                    {
                        return href.Value;
                    }
                }
            }
            return null;
        }


        async Task completeUrl()
        {
            var principal = await GetCurrentUserPrincipal();
            var finalUrl = principal == null ? Url : new Uri(Url, principal);

            var res = await Common.Request(finalUrl, DavRequestType.PROPFIND, CalDavElements.Propfind(CalDavElements.Prop(CalDavElements.AddressbookHomeSet())), DavCommon.Depth0);
            var responseDoc = XDocument.Parse(res.ResponseContent);

            var hrefNode = responseDoc.Descendants(CalDavNames.AddressbookHomeSet)
                                      .SelectMany(x => x.Descendants(CalDavNames.Href));

            // The home-set href is resolved against the starting Url, not finalUrl; First throws
            // when no href sits under addressbook-home-set.
            this.Url = new Uri(this.Url, hrefNode.First().Value);
        }

        IConnection connection;

        public IConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
                // Common wraps the connection, so it is rebuilt here for later requests to use the
                // new one.
                Common = new DavCommon(connection);
            }
        }

        async Task<HashSet<string>> GetOptions()
        {
            var options = await Common.Request(Url, DavRequestType.OPTIONS);
            if (!options.ResponseHeaders.ContainsKey(HttpHeader.DAV))
            {
                throw new Exception("This does not appear to be a valid Dav server");
            }

            // String.Contains is case-sensitive here, so the DAV header must hold the lowercase
            // word addressbook.
            if (!options.ResponseHeaders[HttpHeader.DAV].Contains("addressbook"))
            {
                throw new Exception("This does not appear to be a valid CardDav server");
            }

            // For example Allow "GET, propfind,GET" becomes the set {GET, PROPFIND}; a missing
            // Allow header gives a set holding one empty string.
            return new HashSet<string>((options.ResponseHeaders[HttpHeader.Allow] ?? "").ToUpper().Split(',').Select(x => x.Trim()).Distinct(), StringComparer.OrdinalIgnoreCase);
        }

        public async Task<List<CardDavServerAddressbook>> GetAddressbooks()
        {
            // Depth 1 covers the home set and its direct children, each reporting its
            // resourcetype.
            var reportResult = await Common.Request(Url, DavRequestType.PROPFIND, CalDavElements.Propfind(CalDavElements.Prop(CalDavElements.Resourcetype())), DavCommon.Depth1);

            if (string.IsNullOrEmpty(reportResult.ResponseContent))
            {
                throw new Exception("Unknown home set");
            }

            var responseDoc = XDocument.Parse(reportResult.ResponseContent)
                                       .Descendants(CalDavNames.Response);

            var addressbooks = new List<CardDavServerAddressbook>();

            foreach (var response in responseDoc)
            {
                // Only responses whose resourcetype holds the CardDAV addressbook element are
                // kept, and the first href in each is taken as its location; addressbooks are
                // created one after another.
                if (response.Descendants(CalDavNames.Addressbook).Count() > 0)
                {
                    var href = response.Descendants(CalDavNames.Href).First().Value;

                    var addressbook = await CardDavServerAddressbook.Create(this.Common, href, new Uri(Url, href));
                    addressbooks.Add(addressbook);
                }
            }

            foreach(var resp in addressbooks)
            {
                var href = resp.Properties.HRef;
                // Keyed by each created addressbook's Properties.HRef; an href already cached
                // keeps its earlier object, yet the newly created one is still returned in the
                // list.
                if (!this.cachedAddressbooks.ContainsKey(href))
                {
                    this.cachedAddressbooks.Add(href, resp);
                }
            }

            return addressbooks;
        }

        public async Task<CardDavServerAddressbook> GetAddressbook(string href)
        {
            // The href argument is used as given, without normalising, so two spellings of one
            // location make two entries.
            if (!this.cachedAddressbooks.ContainsKey(href))
            {
                var resp = await CardDavServerAddressbook.Create(this.Common, href, new Uri(Url, href));

                this.cachedAddressbooks.Add(href, resp);
            }

            return this.cachedAddressbooks[href];
        }

        public bool Supports(string option)
        {
            return Options.Contains(option);
        }
    }
}
