/*
 * Plain data classes that form the JSON body TestGA4 posts to the Google Analytics Measurement
 * Protocol; lowercase property names are kept so they serialize unchanged as JSON keys.
 */
using System.Collections.Generic;

namespace BraneLin.Apps.Common.Analytics.GA4
{
    public class Event
    {
        public string name { get; set; }
        /// <summary>
        /// The @ only lets the C# keyword be used as a name, so the JSON key is params.
        /// </summary>
        public Params @params { get; set; }
    }

    public class Params
    {
        public string content_type { get; set; }
        public List<object> items { get; set; }
        public string currency { get; set; }
        public string transaction_id { get; set; }
        /// <summary>
        /// Nullable, so an unset value is written as JSON null rather than 0.
        /// </summary>
        public double? value { get; set; }
    }

    public class Root
    {
        public string app_instance_id { get; set; }
        public string timestamp_micros { get; set; }
        public bool non_personalized_ads { get; set; }
        public List<Event> events { get; set; }
    }
}
