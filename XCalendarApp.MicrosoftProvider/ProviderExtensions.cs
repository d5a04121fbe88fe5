/*
 * Pulls sync values out of the deserialized event and contact reply types: a bare ID, a
 * last-modified stamp as an RFC 3339 string, a deleted flag, and the delta and skip tokens carried
 * in paging links. Events and contacts get parallel overloads that share the two private helpers,
 * StripID for IDs and GetLinkPart for tokens, so both kinds are parsed the same way.
 */
using System;
using BraneLin.Apps.Common.Extensions;

namespace XCalendarApp.MicrosoftProvider
{
	public static class ProviderExtensions
	{
        /// <summary>
        /// Matched case-insensitively by GetLinkPart, so "$deltaToken=" or "$skiptoken=" in a link
        /// is found as well.
        /// </summary>
        private const string DELTA_TOKEN = "deltatoken=";
        private const string SKIP_TOKEN = "skipToken=";
		/// <summary>
		/// StripID uses the last occurrence of each of these markers to cut the key out of an ID
		/// written as a quoted key in parentheses.
		/// </summary>
		private const string START_ID = @"('";
		private const string END_ID = @"')";

        public static string GetID(this ProviderTypes.Event evt)
        {
            if (evt == null)
            {
                return null;
            }
            return StripID(evt.Id);
        }

        public static string GetLastUpdated(this ProviderTypes.Event evt)
        {
            // A year of 1 means the value is DateTime's default rather than a real stamp, so it is
            // reported as null instead of being formatted.
            if (evt != null
                && evt.LastModifiedDateTime.HasValue
                && (evt.LastModifiedDateTime.Value.Year > 1))
            {
                return evt.LastModifiedDateTime.Value.ToRfc3339String();
            }

            return null;
        }

        public static bool IsDeleted(this ProviderTypes.Event evt)
        {
            // Deletion is deduced from the odata context.
            if (evt.ODataContext == null)
            {
                // We do not have an OData context, so we can't determine if it is deleted.
                return false;
            }

            // If the @odata.context ends with $deletedEntity, then it's a deletion.
            if (evt.ODataContext.EndsWith("$deletedEntity"))
            {
                return true;
            }
            return false;
        }

        public static string GetDeltaToken(this ProviderTypes.SyncEventsResponse rsp)
        {
            return GetLinkPart(rsp.DeltaLink, DELTA_TOKEN);
        }

        public static string GetSkipToken(this ProviderTypes.SyncEventsResponse rsp)
        {
            return GetLinkPart(rsp.NextLink, SKIP_TOKEN);
        }

        public static string GetID(this ProviderTypes.Contact contact)
        {
            if (contact == null)
            {
                return null;
            }
            return StripID(contact.Id);
        }

        public static string GetLastUpdated(this ProviderTypes.Contact contact)
        {
            if (contact != null)
            {
                // LastModifiedDateTime is not nullable here, so a contact whose stamp was never
                // set still yields a formatted default date rather than null.
                return contact.LastModifiedDateTime.ToRfc3339String();
            }

            return null;
        }

        public static bool IsDeleted(this ProviderTypes.Contact evt)
        {
            // Deletion is deduced from the odata context.
            if (evt.ODataContext == null)
            {
                // We do not have an OData context, so we can't determine if it is deleted.
                return false;
            }

            // If the @odata.context ends with $deletedEntity, then it's a deletion.
            if (evt.ODataContext.EndsWith("$deletedEntity"))
            {
                return true;
            }
            return false;
        }

        public static string GetDeltaToken(this ProviderTypes.SyncContactsResponse rsp)
        {
            return GetLinkPart(rsp.DeltaLink, DELTA_TOKEN);
        }

        public static string GetSkipToken(this ProviderTypes.SyncContactsResponse rsp)
        {
            return GetLinkPart(rsp.NextLink, SKIP_TOKEN);
        }

		private static string StripID(string id)
		{
			if (id == null)
			{
				return null;
			}

			// For id "Events('A1')" the marker sits at 6, so startPos becomes 8, the closing
			// marker sits at 10, and Substring(8, 2) returns "A1"; an id with no "('" is returned
			// unchanged.
			int startPos = id.LastIndexOf(START_ID);
			if (startPos >= 0)
			{
				startPos += START_ID.Length;
				int endPos = id.LastIndexOf(END_ID);

				return id.Substring(startPos, endPos - startPos);
			}
			return id;
		}

        private static string GetLinkPart(string link, string tokenName)
		{
            if(link != null)
            {
                // Everything after the token name up to the end of the link is returned, so
                // "...?$deltatoken=abc" gives "abc"; a null link or a link without the token gives
                // null.
                int i = link.IndexOf(tokenName, StringComparison.OrdinalIgnoreCase);
                if(i >= 0)
                {
                    return link.Substring(i + tokenName.Length);
                }
            }

            return null;
		}
	}
}
