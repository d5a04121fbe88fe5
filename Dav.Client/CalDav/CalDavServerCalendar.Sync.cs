using System;
using System.Threading.Tasks;
using Dav.Client.Common;

namespace Dav.Client.CalDav
{
    public partial class CalDavServerCalendar
    {
        /// <summary>
        /// Sends one sync-collection REPORT (RFC 6578) that continues from syncToken; an empty
        /// token asks for all items. With useLimits the server is asked for at most maxFetchLimit
        /// results. A server that refuses the limit with 507 and the
        /// number-of-matches-within-limits condition (with ignore507LimitsCheck, any 507) gets
        /// the same request again without it. The flag returned tells whether limits are still in
        /// use, so the caller stops sending them once refused.
        /// </summary>
        private async Task<(XHttpWebResponse, bool)> RequestSync(string syncToken, int maxFetchLimit, bool useLimits, bool ignore507LimitsCheck)
        {
            var syncCollection = CalDavElements.SyncCollection(
                CalDavElements.SyncToken(syncToken),
                CalDavElements.SyncLevel("1"),
                useLimits ? CalDavElements.Limit(maxFetchLimit) : null,
                CalDavElements.Prop(CalDavElements.Getetag()));

            try
            {
                // The report is defined for Depth 0 only; sync-level 1 selects the members.
                var response = await this.common.Request(Url, DavRequestType.REPORT, syncCollection, DavCommon.Depth0);
                return (response, useLimits);
            }
            catch (Exception ex) when (useLimits
                && ex is IHttpExceptionInfo httpExceptionInfo
                && httpExceptionInfo.HasStatusCode(507)
                && (ignore507LimitsCheck || IsNumberOfMatchesWithinLimitsError(httpExceptionInfo.ResponseData)))
            {
                return await RequestSync(syncToken, maxFetchLimit, false, ignore507LimitsCheck);
            }
        }
    }
}
