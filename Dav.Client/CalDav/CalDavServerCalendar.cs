/*
 * Wraps one CalDAV calendar collection on a server, reached through a DavCommon that sends the
 * HTTP requests. Create builds the object and runs a Depth 0 PROPFIND that fills Properties and
 * decides whether the server offers sync tokens, ctags or both. Callers then detect changes in one
 * of two ways: with GetSyncChanges, which loops sync REPORTs and returns changed hrefs, deleted
 * hrefs and the newest token, or with GetCalendarCTag and GetAllETags. They fetch the changed
 * items with GetAllEventContent and write back through Add, Update and Delete. Event bodies are
 * parsed and produced by the iCalendar Serializer, and resource URIs are resolved relative to Url.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Dav.Client.Common;
using System.Xml.Linq;
using CalDav.iCalendar;
using System.Text.RegularExpressions;
using CardDav.vCard;

namespace Dav.Client.CalDav
{
    public partial class CalDavServerCalendar
    {
        /// <summary>
        /// Collection URL; event hrefs are resolved against it, and multistatus entries are
        /// compared with it to drop the collection's own entry.
        /// </summary>
        public Uri Url { get; private set; }
        /// <summary>
        /// Filled by Initialize from the PROPFIND reply, except HRef, which the private constructor
        /// sets.
        /// </summary>
        public CalendarProperties Properties { get; private set; } = new CalendarProperties();
        public DavCommon common { get; private set; }
        /// <summary>
        /// True only when the PROPFIND returned a non-empty sync-token; Initialize requires at
        /// least one of this and SupportsCTag.
        /// </summary>
        public bool SupportsSyncToken { get; private set; }
        public bool SupportsCTag { get; private set; }

        /// <summary>
        /// Leaves Url and common null and runs no PROPFIND; Create is the path that sets both and
        /// loads Properties.
        /// </summary>
        public CalDavServerCalendar()
        {
        }

        /// <summary>
        /// Construction is split this way because the PROPFIND in Initialize is asynchronous and
        /// cannot run in a constructor. Exceptions from Initialize propagate, so a calendar that
        /// lacks the calendar resource type or both change-tracking properties is never returned.
        /// </summary>
        public static async Task<CalDavServerCalendar> Create(DavCommon common, string href, Uri url)
        {
            var calendar = new CalDavServerCalendar(common, href, url);
            await calendar.Initialize();
            return calendar;
        }

        private CalDavServerCalendar(DavCommon common, string href, Uri url)
        {
            this.Url = url;
            this.common = common;
            Properties.HRef = href;
        }

        private async Task Initialize()
        {
            // Depth 0 asks only about the collection itself, not its member events.
            var response = await this.common.Request(Url, "PROPFIND",
                CalDavElements.Propfind(CalDavElements.Prop(
                    CalDavElements.Resourcetype(), 
                    CalDavElements.Displayname(),
                    CalDavElements.CalendarDescription(),
                    CalDavElements.SyncToken(),
                    CalDavElements.SupportedPrivilegeSet(),
                    CalDavElements.CalendarTimeZone(),
                    CalDavElements.Getctag()
                    )
                ), DavCommon.Depth0);

            // Each property is looked up anywhere in the multistatus reply and the first match
            // wins; an absent property leaves the current value untouched.
            var element = XDocument.Parse(response.ResponseContent);
            var descripiton = element.Descendants(CalDavNames.CalendarDescription).FirstOrDefault();
            var displayName = element.Descendants(CalDavNames.Displayname).FirstOrDefault();
            var timezone = element.Descendants(CalDavNames.CalendarTimeZone).FirstOrDefault();

            if (displayName != null)
            {
                Properties.Name = displayName.Value;
            }
            if (descripiton != null)
            {
                Properties.Description = descripiton.Value;
            }
            if (timezone != null)
            {
                // The calendar-timezone property holds VCALENDAR text, so only the TZID parsed
                // from it is kept.
                Properties.TimeZoneId = GetTimeZoneId(timezone.Value); 
            }

            // The resource type must contain both a collection and a calendar element; for
            // example, a plain WebDAV folder with only collection fails here.
            var collectionInfo = element.Descendants(CalDavNames.Resourcetype).Any(
                r => r.Elements(CalDavNames.Collection).Any()
                    && r.Elements(CalDavNames.Calendar).Any());

            if (!collectionInfo)
            {
                throw new Exception("This server does not appear to support CALDAV");
            }

            var syncToken = element.Descendants(CalDavNames.SyncToken).FirstOrDefault();
            // An element that is present but empty counts as unsupported.
            SupportsSyncToken = !String.IsNullOrEmpty(syncToken?.Value);
            var ctag = element.Descendants(CalDavNames.Getctag).FirstOrDefault();
            SupportsCTag = !String.IsNullOrEmpty(ctag?.Value);

            if (!SupportsSyncToken && !SupportsCTag)
            {
                throw new Exception("CalDav Server does not support sync-token or ctag");
            }
            
            // Each privilege element is expected to wrap the privilege as its first child node, so
            // a privilege holding a read element yields "read"; the cast assumes that node is an
            // element.
            Properties.Priviliges = new List<string>();
            foreach (var node in element.Descendants(CalDavNames.Privilege).ToList())
            {
                var xElement = (XElement)node.FirstNode;
                Properties.Priviliges.Add(xElement.Name.LocalName);
            }
        }

        /// <summary>
        /// Returns null when the text is empty, when it parses to no calendar, or when the calendar
        /// has no time zone list; otherwise it returns the TZID of the first time zone in the first
        /// calendar.
        /// </summary>
        private string GetTimeZoneId(string calendarTimeZoneData)
        {
            if (String.IsNullOrEmpty(calendarTimeZoneData))
            {
                return null;
            }
            Calendar calendarData;
            using (var reader = new StringReader(calendarTimeZoneData))
            {
                var serializer = new global::CalDav.iCalendar.Serializer();
                calendarData = serializer.Deserialize<CalendarCollection>(reader).FirstOrDefault();
            }

            if (calendarData == null)
            {
                return null;
            }

            var timeZones = calendarData.TimeZones;
            if (timeZones == null)
            {
                return null;
            }
            var timeZone = timeZones.FirstOrDefault();
            return timeZone?.TZID;
        }

        /// <summary>
        /// True when the reply XML carries a number-of-matches-within-limits element; content that
        /// is not well-formed XML yields false instead of throwing.
        /// </summary>
        private bool IsNumberOfMatchesWithinLimitsError(string responseContent)
        {
            try
            {
                return XDocument.Parse(responseContent).Descendants(CalDavNames.NumberOfMatchesWithinLimits).Any();
            } catch (Exception ex)
            {
                // simply ignore exception and return false
                return false;
            }
        }

        /// <summary>
        /// Returns the hrefs to fetch, the hrefs removed on the server, and the sync token to store
        /// for the next call. A 507 status on any entry marks the result as truncated, so the
        /// request is repeated with the token just received.
        /// </summary>
        public async Task<(List<string>, List<string>, string)> GetSyncChanges(string syncToken, bool ignore507LimitsCheck = false)
        {
            var addUpdateHrefs = new List<string>();
            var deletedHrefs = new List<string>();

            // we need to loop as the server may limit the returned data and due to this limitation we can't
            // easily determine if we have all the data we need or not when we return maxed data from server
            bool useLimits = true; 
            // Page size passed to RequestSync, which also returns the useLimits flag used for the
            // next round.
            int maxFetchLimit = 100;
            int loopCount = 0;
            bool limitedData;
            do {
                limitedData = false;

                (XHttpWebResponse response, useLimits) = await RequestSync(syncToken, maxFetchLimit, useLimits, ignore507LimitsCheck);            
                
                var element = XDocument.Parse(response.ResponseContent);
                var xmlResponses = element.Descendants(CalDavNames.Response);

                // Each round continues from the token the previous reply returned; Single throws
                // unless the reply holds exactly one sync-token.
                syncToken = element.Descendants(CalDavNames.SyncToken).Single().Value;

                foreach (var xmlResponse in xmlResponses)
                {
                    var href = xmlResponse.Elements(CalDavNames.Href).Single().Value;
                    if (Url.ToString().TrimEnd('/').EndsWith(href.TrimEnd('/')))
                    {
                        // don't need this one
                        continue;
                    }

                    var status = xmlResponse.Elements(CalDavNames.Status).SingleOrDefault();
                    // An entry without a status counts as added or updated, while a 404 status
                    // marks a deletion.
                    if (status == null || ResponseStatus.IsSuccesResponse(status.Value))
                    {
                        addUpdateHrefs.Add(href);
                    }

                    if (status != null && ResponseStatus.IsNotFoundResponse(status.Value))
                    {
                        deletedHrefs.Add(href);
                    }

                    if (status != null && ResponseStatus.IsInSufficientStorage507(status.Value))
                    {
                        limitedData = true;
                    }
                }
                // The loop ends after the first round without a 507, or after at most 501 rounds
                // because loopCount is checked after incrementing.
                loopCount++;
            } while (loopCount <= 500 && limitedData != false);

            return (addUpdateHrefs, deletedHrefs, syncToken);
        }

        /// <summary>
        /// Reads the collection's current getctag with a Depth 0 PROPFIND; Single throws if the
        /// reply has no getctag element or several.
        /// </summary>
        public async Task<string> GetCalendarCTag()
        {
            var response = await this.common.Request(Url, "PROPFIND",
                CalDavElements.Propfind(CalDavElements.Prop(
                    CalDavElements.Displayname(),
                    CalDavElements.Getctag()
                    )
                ), DavCommon.Depth0);

            var element = XDocument.Parse(response.ResponseContent);
            var ctag = element.Descendants(CalDavNames.Getctag).Single().Value;
            return ctag;
        }

        /// <summary>
        /// Lists (href, etag) pairs for the events in the collection via a Depth 1 calendar-query
        /// REPORT filtered to VCALENDAR components.
        /// </summary>
        public async Task<List<(string, string)>> GetAllETags()
        {
            // XMLNS: urn:ietf:params:xml:ns:caldav  and XMLNS: DAV:
            var queryDocument = CalDavElements.CalendarQuery(CalDavElements.Prop(CalDavElements.Getetag()),
                CalDavElements.Filter(CalDavElements.CompFilter("VCALENDAR")));

            var response = await common.Request(Url, "REPORT", queryDocument, DavCommon.Depth1);

            var element = XDocument.Parse(response.ResponseContent);
            var responses = element.Descendants(CalDavNames.Response);

            var retval = new List<(string, string)>();
            foreach (var responseElement in responses)
            {
                // Entries whose status is not a success are skipped before the etag check, so only
                // successful entries must carry an etag.
                var status = responseElement.Descendants(CalDavNames.Status).Single().Value;
                if (!ResponseStatus.IsSuccesResponse(status))
                {
                    continue;
                }

                var href = responseElement.Descendants(CalDavNames.Href).Single().Value;
                var dataElement = responseElement.Descendants(CalDavNames.Getetag).SingleOrDefault();
                if (dataElement == null)
                {
                    throw new Exception("Missing ETag in calendar");
                }

                // Server may return the root resource as well, lets make sure that is skipped
                // Peform a check like this as some servers don't return a leading slash 
                // part of href, and we might have full url to the item
                if (Url.ToString().TrimEnd('/').EndsWith(href.TrimEnd('/')))
                {
                    continue;
                }

                // Duplicates may happen, just ignore any dups while loading data
                if (retval.Any(t => t.Item1 == href && t.Item2 == dataElement.Value))
                {
                    continue;
                }

                retval.Add((href, dataElement.Value));
            }
            return retval;
        }

        /// <summary>
        /// Downloads the listed resources in one calendar-multiget REPORT and groups each
        /// resource's master event with its recurrence overrides.
        /// </summary>
        public async Task<List<EventAndModifications>> GetAllEventContent(List<string> hrefs)
        {
            var queryDocument = CalDavElements.CalendarMultiget(
                CalDavElements.Prop(CalDavElements.Getetag(), CalDavElements.CalendarData()));
            foreach (string href in hrefs)
            {
                // Each href is added as a child of the multiget element, naming one resource the
                // server is asked to return.
                queryDocument.Add(CalDavElements.Href(href));
            }

            var response = await common.Request(Url, "REPORT", queryDocument, DavCommon.Depth1);

            var element = XDocument.Parse(response.ResponseContent);
            var responses = element.Descendants(CalDavNames.Response);
            var retval = new List<EventAndModifications>();
            var serializer = new global::CalDav.iCalendar.Serializer();
            foreach (var responseElement in responses)
            {
                try
                {
                    var status = responseElement.Descendants(CalDavNames.Status).Single().Value;
                    if (!ResponseStatus.IsSuccesResponse(status))
                    {
                        continue;
                    }

                    var href = responseElement.Descendants(CalDavNames.Href).Single().Value;
                    var eTag = responseElement.Descendants(CalDavNames.Getetag).SingleOrDefault()?.Value;
                    var dataElement = responseElement.Descendants(CalDavNames.CalendarData).Single();

                    Calendar cal;
                    using (StringReader reader = new StringReader(dataElement.Value))
                    {

                        cal = serializer.Deserialize<CalendarCollection>(reader).FirstOrDefault();
                    }
                    if (cal != null)
                    {
                        var eventAndModifications = new EventAndModifications();
                        // The master is the single event without a RecurrenceID; a resource with
                        // more than one such event throws, and a resource with none is left out of
                        // the result.
                        var eventMaster = cal.Events.SingleOrDefault(e => e.RecurrenceID == null);
                        if (eventMaster != null)
                        {
                            eventMaster.HRef = href;
                            eventMaster.ETag = eTag;
                            eventAndModifications.Master = eventMaster;
                            eventAndModifications.Modifications =
                                cal.Events.Where(e => e.UID == eventAndModifications.Master.UID && e.RecurrenceID != null).ToList();
                            retval.Add(eventAndModifications);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any parse or shape error is rethrown with the raw response XML attached, so
                    // one bad resource stops the whole batch.
                    throw new DavException("Caldav error in decoding data", responseElement.ToString(), ex);
                }
            }
            return retval;
        }

        public async Task<global::CalDav.iCalendar.Event> Add(global::CalDav.iCalendar.Event newEvent, EventAndModifications allEventData, bool writeTimeZones)
        {
            newEvent.UID = Guid.NewGuid().ToString();
            newEvent.LastModified = DateTime.UtcNow;
            newEvent.Sequence = 1; // a bit of a guess here, but not sure why several apps need this for new item, maybe it smells
            var headers = new Dictionary<string, string> ();
            // If-None-Match * makes the server refuse the PUT when a resource already exists at
            // that URI.
            headers["If-None-Match"] = "*";

            var eventUri = new Uri(Url, newEvent.UID + ".ics");
            string eTag = await PutEvent(eventUri, allEventData, headers, writeTimeZones);

            // Only the path is stored; it resolves against Url again in Update and Delete.
            newEvent.HRef = eventUri.AbsolutePath;
            newEvent.ETag = eTag;
            return newEvent;
        }

        public async Task<global::CalDav.iCalendar.Event> Update(global::CalDav.iCalendar.Event updatedEvent, EventAndModifications allEventData, bool writeTimeZones)
        {
            updatedEvent.LastModified = DateTime.UtcNow;
            // Bumps SEQUENCE; for example, null becomes 1 and 3 becomes 4.
            updatedEvent.Sequence = (updatedEvent.Sequence ?? 0) + 1;
            var headers = new Dictionary<string, string>();

            // Master.HRef may be a path or an absolute URI, and either one resolves against Url.
            var eventUri = new Uri(Url, allEventData.Master.HRef);
            string eTag = await PutEvent(eventUri, allEventData, headers, writeTimeZones);

            updatedEvent.ETag = eTag;
            return updatedEvent;
        }

        /// <summary>
        /// Serializes the master and its overrides into one VCALENDAR, PUTs it as text/calendar,
        /// and returns the ETag response header, or null if the server sends none.
        /// </summary>
        private async Task<string> PutEvent(Uri eventUri, EventAndModifications newEvent, Dictionary<string, string> headers, bool writeTimeZones)
        {
            Calendar calendar = new Calendar();
            var timezonesUsed = new List<string>();
            calendar.Events.Add(newEvent.Master);

            // Passes the start and end time zone of the master and of each override to
            // AddIfNotExists, building the list used for the optional time zone entries.
            timezonesUsed.AddIfNotExists(newEvent.Master.Start?.TimeZone);
            timezonesUsed.AddIfNotExists(newEvent.Master.End?.TimeZone);

            foreach (var exception in newEvent.Modifications)
            {
                calendar.Events.Add(exception);

                timezonesUsed.AddIfNotExists(exception.Start?.TimeZone);
                timezonesUsed.AddIfNotExists(exception.End?.TimeZone);
            }

            if (writeTimeZones)
            {
                foreach (string tz in timezonesUsed)
                {
                    // Each time zone entry written carries only its TZID.
                    calendar.TimeZones.Add(new global::CalDav.iCalendar.TimeZone() { TZID = tz });
                }
            }

            string iCalendarData;
            using (MemoryStream ms = new MemoryStream())
            {
                Serialize(ms, calendar, null);
                byte[] bytes = ms.ToArray();

                // The serializer is given a null encoding, and the resulting bytes are read back
                // as UTF-8.
                iCalendarData = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }

            XHttpWebResponse response = await common.Request(eventUri, "PUT", "text/calendar", iCalendarData, headers);
            if (response.ResponseHeaders.ContainsKey("ETag"))
            {
                return response.ResponseHeaders["ETag"];
            }
            else
            {
                return null;
            }
        }

        private static void Serialize(Stream stream, Calendar ical, Encoding encoding = null)
        {
            var serializer = new global::CalDav.iCalendar.Serializer();

            serializer.Serialize(stream, ical, encoding);
        }

        /// <summary>
        /// Sends DELETE, with no body or precondition header, to the event's href resolved against
        /// Url.
        /// </summary>
        public async Task Delete(global::CalDav.iCalendar.Event deleteEvent)
        {
            var eventUri = new Uri(Url, deleteEvent.HRef);
            await common.Request(eventUri, "DELETE", null, null, null);
        }

        public CalendarCollection GetObject(string uid)
        {
            var response = common.Request(Url, "REPORT",
                CalDavElements.CalendarMultiget(
                CalDavElements.Prop(CalDavElements.Getetag(), CalDavElements.CalendarData()),
                CalDavElements.Href(new Uri(Url, uid + ".ics"))),
                DavCommon.Depth1);
            return null;
        }
    }
}
