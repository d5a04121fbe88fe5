/*
 * Declares conversion of objects to and from JSON text for OAuth web requests.
 */
namespace BraneLin.Apps.Common.Net.WebRequests;

public interface IOAuthJsonWebRequestSerializer
{
	string Encode<T>(T obj);
	T Decode<T>(string json);
}
