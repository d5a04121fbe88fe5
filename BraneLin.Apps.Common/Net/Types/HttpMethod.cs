/*
 * Lists the HTTP verbs that the application's requests can use.
 */
namespace BraneLin.Apps.Common.Net.Types;

public enum HttpMethod
{
	Get,
	Put,
	Post,
	Delete,
	Patch
}
