/*
 * Exception for failed HTTP calls that keeps request and response details. The setters of
 * RequestUrl, HttpMethod, RequestContent, ResponseContent and StatusCode also copy their values
 * into Exception.Data under fixed keys, so anything that dumps Data shows them. Location,
 * WwwAuthenticate and ReasonPhrase are kept only as properties.
 */
using System;
using System.Net;

namespace XCalendarApp.Common.Net
{
    public class HttpException : Exception
    {
        /// <summary>
        /// Gets or sets the request uri
        /// </summary>
        private string requestUrl;
        public string RequestUrl
        {
            get => requestUrl;
            set
            {
                requestUrl = value;
                SetData("Url", value);
            }
        }

        /// <summary>
        /// Gets or sets the request method
        /// </summary>
        private string httpMethod;
        public string HttpMethod
        {
            get => httpMethod;
            set
            {
                httpMethod = value;
                SetData("HttpMethod", value.ToString());

            }
        }

        /// <summary>
        /// Gets or sets the request content
        /// </summary>
        private string requestContent;
        public string RequestContent
        {
            get => requestContent;
            set
            {
                requestContent = value;
                SetData("RequestContent", value);
            }
        }

        private string responseContent;
        /// <summary>
        /// Gets or sets the response content
        /// </summary>
        public string ResponseContent
        {
            get => responseContent;
            set
            {
                responseContent = value;
                SetData("ResponseContent", value);
            }
        }

        private HttpStatusCode? statusCode;
        public HttpStatusCode? StatusCode
        {
            get => statusCode;
            set
            {
                statusCode = value;
                if (value != null)
                {
                    // Stored as the enum name, e.g. HttpStatusCode.NotFound becomes "NotFound";
                    // clearing the code keeps the key with a null value.
                    SetData("StatusCode", value.ToString());
                }
                else
                {
                    SetData("StatusCode", null);
                }
            }
        }

        public string Location { get; set; }

        public string[] WwwAuthenticate { get; set; }

        public string ReasonPhrase { get; set; }

        public HttpException(string message) : base(message) { }

        public HttpException(string message, Exception innerException) : base(message, innerException) { }

        private void SetData(string key, string val)
        {
            // Updates an existing key instead of calling Add again, which would throw for a
            // duplicate; any other failure is swallowed so that recording details never replaces
            // the original error.
            try
            {
                if (Data.Contains(key))
                {
                    Data[key] = val;
                }
                else
                {
                    Data.Add(key, val);
                }
            }
            catch (Exception) { }
        }

        public bool HasHttpStatusCode(HttpStatusCode statusCode)
        {
            // Returns false when no status was recorded, e.g. after a connection failure that
            // never got a response.
            return StatusCode != null && StatusCode == statusCode;
        }
    }
}
