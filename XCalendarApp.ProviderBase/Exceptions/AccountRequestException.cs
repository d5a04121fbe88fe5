/*
 * Exception that records the HTTP method, URL, request body and response body of a failed account
 * request, masking any access token in the URL before storing it. The masked URL, the method and
 * the response are also copied into Exception.Data, and ToString appends every non-null field for
 * debugging. HasHttpStatusCode checks a wrapped HttpException for a given status.
 */
using System;
using System.Net;
using System.Text;
using BraneLin.Apps.Common.Net.Exceptions;

namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountRequestException : Exception
    {
        private const string accessTokenParam = "access_token=";

        public string RequestType { get; private set; }

        public string RequestUrl { get; private set; }

        public string RequestData { get; private set; }

        public string ResponseData { get; private set; }

        public string AppointmentData { get; set; }

        public AccountRequestException(string message = "AccountRequestException", string httpMethod = null, string requestUrl = null,
                                        string requestData = null, string responseData = null, Exception innerException = null)
            : base(message, innerException)
        {
            // Without a method, RequestType stays null and ToString leaves it out.
            if (httpMethod != null)
            {
                RequestType = httpMethod;
            }
            // Masking runs before the URL is stored or copied into Data, so the raw token reaches
            // neither.
            this.RequestUrl = RemoveAccessToken(requestUrl);
            this.RequestData = requestData;
            this.ResponseData = responseData;
            // Each value is added to Data even when it is null.
            this.Data.Add("RequestUrl", RequestUrl);
            this.Data.Add("RequestType", RequestType);
            this.Data.Add("ResponseData", ResponseData);
        }

        // intended for debugging
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendLine(base.ToString());
            if (RequestType != null)
            {
                builder.Append("RequestType: ");
                builder.AppendLine(RequestType);
            }
            if (RequestUrl != null)
            {
                builder.Append("RequestUrl: ");
                builder.AppendLine(RequestUrl);
            }
            if (RequestData != null)
            {
                builder.Append("RequestData: ");
                builder.AppendLine(RequestData);
            }
            if (ResponseData != null)
            {
                builder.Append("ResponseData: ");
                builder.AppendLine(ResponseData);
            }
            if(AppointmentData != null)
            {
                builder.Append("AppointmentData: ");
                builder.AppendLine(AppointmentData);
            }
            return builder.ToString();
        }

        public bool HasHttpStatusCode(HttpStatusCode httpStatusCode)
        {
            // Returns false when there is no inner exception or it is not an HttpException.
            var httpException = InnerException as HttpException;
            return (httpException != null && httpException.HasHttpStatusCode(httpStatusCode));
        }

        private string RemoveAccessToken(string url)
        {
            if(url == null)
            {
                return null;
            }
            // Matching ignores case and finds only the first occurrence.
            int pos = url.IndexOf(accessTokenParam, StringComparison.OrdinalIgnoreCase);
            if(pos >= 0)
            {
                var preAccessTokenString = url.Substring(0, pos + accessTokenParam.Length);
                var remainingLength = url.Length - (pos + accessTokenParam.Length);
                if(remainingLength >= 0)
                {
                    // Everything after the parameter name becomes asterisks of equal length, so
                    // "...?access_token=abc&x=1" becomes "...?access_token=*******", which also
                    // hides any later query parameters.
                    url = preAccessTokenString + "".PadRight(remainingLength, '*');
                }
                else
                {
                    url = preAccessTokenString;
                }
            }
            return url;
        }
    }
}
