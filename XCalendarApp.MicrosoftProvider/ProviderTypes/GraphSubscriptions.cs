/*
 * JSON models for the Graph /subscriptions endpoint, with each property mapped by Newtonsoft to
 * its camelCase Graph name. A create request fills every field, an update request carries only the
 * new expiry, and answers are read back as id and notification URL.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace XCalendarApp.MicrosoftProvider.ProviderTypes
{
    // Graph /subscriptions ------------

    public class Subscription
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "notificationUrl")]
        public string NotificationURL { get; set; }
    }

    /// <summary>
    /// The subscription as Graph returns it after a create or an update.
    /// </summary>
    public class SubscriptionResponse : Subscription
    {
    }

    public class SubscriptionListResponse
    {
        /// <summary>
        /// Graph wraps list results in a value array, so the subscriptions are read from there.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public List<Subscription> Value { get; set; }
    }

    public class CreateSubscriptionRequest
    {
        [JsonProperty(PropertyName = "changeType")]
        public string ChangeType { get; set; }
        [JsonProperty(PropertyName = "resource")]
        public string Resource { get; set; }
        [JsonProperty(PropertyName = "notificationUrl")]
        public string NotificationUrl { get; set; }
        /// <summary>
        /// Held as a string, so the caller formats the date; nothing here converts it.
        /// </summary>
        [JsonProperty(PropertyName = "expirationDateTime")]
        public string ExpirationDateTime { get; set; }
        [JsonProperty(PropertyName = "latestSupportedTlsVersion")]
        public string LatestSupportedTlsVersion { get; set; }
    }

    public class UpdateSubscriptionRequest
    {
        /// <summary>
        /// An update built from this type carries only the new expiry and leaves every other field
        /// of the subscription alone.
        /// </summary>
        [JsonProperty(PropertyName = "expirationDateTime")]
        public string ExpirationDateTime { get; set; }
    }
}
