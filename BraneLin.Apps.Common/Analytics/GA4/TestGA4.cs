/*
 * Builds one fixed select_content event, serializes it to JSON and posts it through the
 * SingleWebRequest that XDependencyService resolves. The API secret and Firebase app id go in the
 * query string, and the event data goes in the body.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.WebRequests;

namespace BraneLin.Apps.Common.Analytics.GA4
{
    public class TestGA4
    {
        public static async Task Send()
        {
            // timestamp_micros is left unset, so it is sent as null.
            var data = new Root()
            {
                app_instance_id = "YOUR_APP_INSTANCE_ID",
                non_personalized_ads = true,
                events = new List<Event>()
                {
                    new Event()
                    {
                        name = "select_content",
                        @params = new Params()
                        {
                            content_type = "testview"
                        }
                    }
                }
            };

            // Default serializer options keep property names as declared and write unset ones,
            // such as items, currency and value, as null.
            string jsonData = JsonSerializer.Serialize(data);
            string apiSecret = "YOUR_API_SECRET";
            string firebaseId = "YOUR_FIREBASE_APP_ID";
            var request = XDependencyService.Get<SingleWebRequest>();
            // Sent with application/json and the default client requirements; because the call is
            // awaited, any exception reaches the caller of Send.
            await request.Post($"https://www.google-analytics.com/mp/collect?api_secret={apiSecret}&firebase_app_id={firebaseId}", jsonData, "application/json", XHttpClientRequirements.Default);
        }
    }
}
