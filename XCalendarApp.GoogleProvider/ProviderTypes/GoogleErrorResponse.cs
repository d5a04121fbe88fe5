/*
 * Top-level shape of an error body, wrapping a GoogleError under the key error.
 */
namespace XCalendarApp.GoogleProvider.ProviderTypes
{ 
    public class GoogleErrorResponse
    {
        public GoogleError error { get; set; }
    }
}
