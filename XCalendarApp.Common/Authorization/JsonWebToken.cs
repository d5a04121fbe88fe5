/*
 * Splits a dot-separated token into header, payload and signature. It decodes the first two with
 * ConverFromBase64Utf8, deserialises the payload JSON into the requested type, and keeps the
 * signature text as is.
 */
using System;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Json;

namespace XCalendarApp.Common.Authorization
{
  public class JsonWebToken<T>
  {
    public string Header { get; private set; }
    public T PayLoad { get; private set; }
    public string Signature { get; private set; }

    public static JsonWebToken<P> Create<P>(string val)
    {
      // Null or empty input yields null, which GetPayLoad turns into default(T).
      if(string.IsNullOrEmpty(val))
        return null;

      var parts = val.Split('.');
      if (parts.Length != 3)
        throw new ArgumentException("Token bevat geen 3 segmenten");

      JsonWebToken<P> result = new JsonWebToken<P>();
      result.Header = parts[0].ConverFromBase64Utf8();
      result.Signature = parts[2];

      string payload = parts[1].ConverFromBase64Utf8();
      if (payload != null) result.PayLoad = JsonUtility.DecodeJson<P>(payload);
      return result;
    }

    public static T GetPayLoad(string val)
    {
      var result = JsonWebToken<T>.Create<T>(val);
      return result == null ? default(T) : result.PayLoad;
    }
  }
}
