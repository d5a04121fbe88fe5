using CardDav.vCard;
using Dav.Client.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Dav.Client.CardDav
{
    /// <summary>
    /// One address book collection; construct through Create so its properties are loaded before
    /// use.
    /// </summary>
    public class CardDavServerAddressbook
    {
        public Uri Url { get; private set; }
        public AddressbookProperties Properties { get; private set; } = new AddressbookProperties();

        DavCommon common;

        /// <summary>
        /// Builds the address book and runs the PROPFIND before returning, so a returned instance
        /// always has its properties loaded and has passed the CardDAV check.
        /// </summary>
        public static async Task<CardDavServerAddressbook> Create(DavCommon common, string href, Uri url)
        {
            var addressbook = new CardDavServerAddressbook(common, href, url);
            await addressbook.Initialize();
            return addressbook;
        }

        private CardDavServerAddressbook(DavCommon common, string href, Uri url)
        {
            this.Url = url;
            this.common = common;
            Properties.HRef = href;
        }

        /// <summary>
        /// Reads name and privileges in one Depth 0 PROPFIND. Throws if the resource is not an
        /// address book collection.
        /// </summary>
        private async Task Initialize()
        {
            var response = await common.Request(Url, DavRequestType.PROPFIND,
                CalDavElements.Propfind(CalDavElements.Prop(
                    CalDavElements.Resourcetype(),
                    CalDavElements.Displayname(),
                    CalDavElements.SupportedPrivilegeSet()
                    )
                ), DavCommon.Depth0);

            var element = XDocument.Parse(response.ResponseContent);

            // One resourcetype must hold both a collection and an addressbook child element.
            var isAddressbook = element.Descendants(CalDavNames.Resourcetype).Any(
                r => r.Elements(CalDavNames.Collection).Any()
                    && r.Elements(CalDavNames.Addressbook).Any());

            if (!isAddressbook)
            {
                throw new Exception("This server does not appear to support CARDDAV");
            }

            var displayName = element.Descendants(CalDavNames.Displayname).FirstOrDefault();
            if (displayName != null)
            {
                Properties.Name = displayName.Value;
            }

            Properties.Priviliges = new List<string>();
            foreach (var privilege in element.Descendants(CalDavNames.Privilege))
            {
                var privilegeElement = privilege.Elements().FirstOrDefault();
                if (privilegeElement != null)
                {
                    Properties.Priviliges.Add(privilegeElement.Name.LocalName);
                }
            }
        }

        /// <summary>
        /// Returns added or updated hrefs, deleted hrefs and the new sync token from one
        /// sync-collection REPORT (RFC 6578). A null or empty token asks for all cards.
        /// </summary>
        public async Task<(List<string>, List<string>, string)> GetSyncChanges(string syncToken)
        {
            var addUpdateHrefs = new List<string>();
            var deletedHrefs = new List<string>();

            var response = await common.Request(Url, DavRequestType.REPORT,
                CalDavElements.SyncCollection(
                    CalDavElements.SyncToken(syncToken),
                    CalDavElements.SyncLevel("1"),
                    CalDavElements.Prop(CalDavElements.Getetag())
                    ), DavCommon.Depth0);

            var element = XDocument.Parse(response.ResponseContent);

            // Single throws unless the response has exactly one sync-token element.
            var newSyncToken = element.Descendants(CalDavNames.SyncToken).Single().Value;

            foreach (var xmlResponse in element.Descendants(CalDavNames.Response))
            {
                var href = xmlResponse.Elements(CalDavNames.Href).Single().Value;
                // The address book itself is not a card; suffix comparison matches relative and
                // absolute hrefs alike.
                if (Url.ToString().TrimEnd('/').EndsWith(href.TrimEnd('/')))
                {
                    continue;
                }

                // A removed card comes with a direct 404 status; a changed one usually has no
                // direct status, only its propstat, and counts as a change.
                var status = xmlResponse.Elements(CalDavNames.Status).SingleOrDefault();
                if (status == null || ResponseStatus.IsSuccesResponse(status.Value))
                {
                    addUpdateHrefs.Add(href);
                }
                else if (ResponseStatus.IsNotFoundResponse(status.Value))
                {
                    deletedHrefs.Add(href);
                }
            }

            return (addUpdateHrefs, deletedHrefs, newSyncToken);
        }

        /// <summary>
        /// Fetches the cards for the given hrefs in one addressbook-multiget (RFC 6352 8.7) and
        /// sets each card's HRef. Hrefs the server does not return with data are left out.
        /// </summary>
        public async Task<List<VCard>> GetAllContactContent(List<string> hrefs)
        {
            var queryDocument = CalDavElements.AddressbookMultiget(
                CalDavElements.Prop(CalDavElements.Getetag(), CalDavElements.AddressData()));
            foreach (string href in hrefs)
            {
                queryDocument.Add(CalDavElements.Href(href));
            }

            var response = await common.Request(Url, DavRequestType.REPORT, queryDocument, DavCommon.Depth0);

            var element = XDocument.Parse(response.ResponseContent);
            var retval = new List<VCard>();
            foreach (var responseElement in element.Descendants(CalDavNames.Response))
            {
                try
                {
                    var dataElement = responseElement.Descendants(CalDavNames.AddressData).SingleOrDefault();
                    if (dataElement == null || string.IsNullOrWhiteSpace(dataElement.Value))
                    {
                        continue;
                    }

                    var href = responseElement.Elements(CalDavNames.Href).Single().Value;
                    // One card per resource (RFC 6352 5.1).
                    var card = VCard.Parse(dataElement.Value).First();
                    card.HRef = href;
                    retval.Add(card);
                }
                catch (Exception ex)
                {
                    // One bad card aborts the whole batch, and the raw response XML is attached
                    // for diagnosis.
                    throw new DavException("Carddav error in decoding data", responseElement.ToString(), ex);
                }
            }
            return retval;
        }
    }
}
