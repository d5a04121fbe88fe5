/*
 * Exceptions for HTTP failures. HttpException keeps request and response details in properties and
 * mirrors the URL, method, bodies and status code into Exception.Data. Those details therefore
 * travel with the exception to any code that reads only Data.
 */
using System;
using System.Net;

namespace BraneLin.Apps.Common.Net.Exceptions;

public class HttpAuthenticationFailureException : Exception
{
    public HttpAuthenticationFailureException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

public class HttpException : Exception
{
    public HttpException(string message) : base(message)
    {
    }

    public HttpException(string message, Exception innerException) : base(message, innerException)
    {
    }

    // Assign exception data to Exception.Data dictionary
    void SetData(string key, string val)
    {
        // An existing key is overwritten rather than added, so setting a property twice does not
        // throw. Any failure while storing is swallowed, so the property assignment still
        // succeeds.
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
        catch (Exception) {}
    }

    string requestUrl;
    public string RequestUrl
    {
        get => requestUrl;
        set
        {
            requestUrl = value;

            SetData("Url", value);
        }
    }

    string httpMethod;
    public string HttpMethod
    {
        get => httpMethod;
        set
        {
            httpMethod = value;

            SetData("HttpMethod", value.ToString());
        }
    }

    string requestContent;
    public string RequestContent
    {
        get => requestContent;
        set
        {
            requestContent = value;

            SetData("RequestContent", value);
        }
    }

    string responseContent;
    public string ResponseContent
    {
        get => responseContent;
        set
        {
            responseContent = value;
            
            SetData("ResponseContent", value);
        }
    }

    HttpStatusCode? statusCode;
    public HttpStatusCode? StatusCode
    {
        get => statusCode;
        set
        {
            statusCode = value;

            if (value.HasValue)
            {
                SetData("StatusCode", value.Value.ToString());
            }
            else
            {
                // A null status is stored as a null value under "StatusCode" rather than removing
                // the key.
                SetData("StatusCode", null);
            }
        }
    }

    /// <summary>
    /// Location, WwwAuthenticate and ReasonPhrase are plain properties and are not copied into
    /// Data.
    /// </summary>
    public string Location { get; set; }
    public string[] WwwAuthenticate { get; set; }
    public string ReasonPhrase { get; set; }

    /// <summary>
    /// A null StatusCode compares unequal to every code, so this returns false when no response was
    /// received.
    /// </summary>
    public bool HasHttpStatusCode(HttpStatusCode statusCode)
    {
        return StatusCode == statusCode;
    }
}
