/*
 * Plain data shapes that Newtonsoft.Json maps to and from Google API JSON: error bodies, event
 * patches, people with names, birthdays and emails, reminders, and watch and stop requests and
 * replies. Lowercase member names match JSON keys directly, so renaming one changes the wire
 * format unless a JsonProperty attribute is added. Person nests per-field metadata pointing to a
 * Source, while PersonMetaData lists the sources. The types hold no logic beyond constants for
 * known string values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Text.Json;

namespace XCalendarApp.GoogleProvider.ProviderTypes
{
    /// <summary>
    /// The error object inside GoogleErrorResponse; code is kept as a string, and errors holds one
    /// GoogleErrorDetail per reported problem.
    /// </summary>
    public class GoogleError
    {
        public string code;
        public string message;
        public List<GoogleErrorDetail> errors;
    }

    public class GoogleErrorDetail
    {
        public string domain;
        public string location;
        public string locationType;
        public string message;
        public string reason;
    }

    /// <summary>
    /// Body sent to change an event; null members are written or skipped by the serializer's null
    /// settings, except colorId.
    /// </summary>
    public class PatchEvent
    {
        /// <summary>
        /// Excluded from the serialized body, so the event id must be supplied outside the JSON.
        /// </summary>
        [JsonIgnore]
        public string id { get; set; }
        public string summary { get; set; }
        public string description { get; set; }
        public string location { get; set; }

        /// <summary>
        /// Always written, even as null, regardless of the serializer's NullValueHandling, so a
        /// null value appears in the body as colorId: null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public string colorId { get; set; }
        public EventDateTime start { get; set; }
        public EventDateTime end { get; set; }
        public EventReminder reminders { get; set; }
        public List<EventAttendee> attendees { get; set; }
    }


    public class Person
    {
        public string resourceName { get; set; }
        public string etag { get; set; }
        public PersonMetaData metadata { get; set; }
        public List<PersonName> names { get; set; }
        public List<PersonBirthday> birthdays { get; set; }
        public List<PersonEmailAddress> emailAddresses { get; set; }
    }

    public class PersonMetaData
    {
        public const string OBJECTTYPE_PERSON = "PERSON";

        public List<Source> sources { get; set; }
        public bool deleted { get; set; }
        public string objectType { get; set; }
    }
    public class PersonName
    {
        public FieldMetaData metadata { get; set; }
        public string displayName { get; set; }
        public string givenName { get; set; }
        public string familyName { get; set; }
        public string unstructuredName { get; set; }
    }
    public class PersonBirthday
    {
        public FieldMetaData metadata { get; set; }
        public Date date { get; set; }

        /// <summary>
        /// Unlike the other members, this one is capitalised. Newtonsoft matches property names
        /// case-insensitively when reading, so a text key still fills it, but it is written out as
        /// Text.
        /// </summary>
        public string Text { get; set; }
    }
    public class PersonEmailAddress
    {
        public FieldMetaData metadata { get; set; }
        public string value { get; set; }
        public string type { get; set; }
        public string formattedType { get; set; }
        public string displayName { get; set; }
    }

    public class Date
    {
        /// <summary>
        /// Missing year, month or day keys deserialize as 0, because these members are non-nullable
        /// ints.
        /// </summary>
        public int year { get; set; }
        public int month { get; set; }
        public int day { get; set; }
    }

    public class FieldMetaData
    {
        public bool primary { get; set; }
        public Source source { get; set; }
    }

    public class Source
    {
        public const string SOURCE_TYPE_UNSPECIFIED = "";
        public const string ACCOUNT = "ACCOUNT";
        public const string PROFILE = "PROFILE";
        public const string DOMAIN_PROFILE = "DOMAIN_PROFILE";
        public const string CONTACT = "CONTACT";
        public const string OTHER_CONTACT = "OTHER_CONTACT";
        public const string DOMAIN_CONTACT = "DOMAIN_CONTACT";



        public string type { get; set; }
        public string id { get; set; }
        public string etag { get; set; }
        public string updateTime { get; set; }
    }

    /// <summary>
    /// GetFirstPopupReminder compares against the popup method value while ignoring case. If the
    /// key is absent, minutes defaults to 0.
    /// </summary>
    public class Reminder
    {
        public const string METHOD_EMAIL = "email";
        public const string METHOD_SMS = "sms";
        public const string METHOD_POPUP = "popup";

        public string method { get; set; }
        public int minutes { get; set; }
    }
    public class Stop
    {
        public string id;
        public string resourceId;
    }
    public class User
    {
        public string id { get; set; }
        public string email { get; set; }
    }
    public class WatchRequestParams
    {
        public string ttl;
    }
    public class Watch
    {
        public string id;
        public string token;
        public string type;
        public string address;

        /// <summary>
        /// params is a C# keyword, so the member is named _params and mapped back to the JSON key
        /// params.
        /// </summary>
        [JsonProperty("params")]
        public WatchRequestParams _params;
    }
    public class WatchResponse
    {
        public string kind;
        public string id;
        public string resourceId;
        public string resourceUri;
        public string token;
        public long expiration;
    }
}
