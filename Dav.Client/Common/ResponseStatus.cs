/*
 * Parses the numeric code from an HTTP status line and classifies it as success, not found or
 * insufficient storage.
 */
using System;
using System.Globalization;

namespace Dav.Client.Common
{
    public class ResponseStatus
    {
        public int StatusCode { get; private set; }
        public ResponseStatus(string response)
        {
            // The second space-separated token is taken, so "HTTP/1.1 207 Multi-Status" gives
            // "207", which parses to 207; a line with no space or a token under three characters
            // throws.
            var statusline = response.Split(' ')[1];
            statusline = statusline.Substring(0, 3);
            StatusCode = Int32.Parse(statusline, CultureInfo.InvariantCulture);
        }
        public bool IsSucces
        {
            // Any 2xx code counts, 200 through 299.
            get { return StatusCode >= 200 && StatusCode < 300; }
        }
        public bool IsNotFound
        {
            get { return StatusCode == 404; }
        }
        public bool IsInSufficientStorage
        {
            get { return StatusCode == 507; }
        }



        /// <summary>
        /// Each static helper builds a new instance, so a malformed line throws here too.
        /// </summary>
        public static bool IsSuccesResponse(string response)
        {
            var my = new ResponseStatus(response);
            return my.IsSucces;
        }
        public static bool IsNotFoundResponse(string response)
        {
            var my = new ResponseStatus(response);
            return my.IsNotFound;
        }
        public static bool IsInSufficientStorage507(string response)
        {
            var my = new ResponseStatus(response);
            return my.IsInSufficientStorage;
        }
    }
}
