using System;
using System.Collections.Generic;
using Newtonsoft.Json;
// ReSharper disable InconsistentNaming

namespace XCalendarApp.GoogleProvider.ProviderTypes
{
    /// <summary>
    /// A Google Contact.
    /// </summary>
    public class Contact
    {
        /// <summary>
        /// The unique identifier.
        /// </summary>
        public ContactId id;

        /// <summary>
        /// The contact title.
        /// </summary>
        public ContactTitle title;

        /// <summary>
        /// The updated timestamp.
        /// </summary>
        public ContactUpdated updated;

        /// <summary>
        /// The birthday.
        /// </summary>
        [JsonProperty(PropertyName = "gContact$birthday")]
        public ContactBirthday birthday;

        /// <summary>
        /// The deleted value.
        /// </summary>
        [JsonProperty(PropertyName = "gd$deleted")]
        public ContactDeleted deleted;

        /// <summary>
        /// The e-mail adresses.
        /// </summary>
        [JsonProperty(PropertyName = "gd$email")]
        public List<ContactEMailAddress> EMailAdresses;
    }

    /// <summary>
    ///The unqiue identifier.
    /// </summary>
    public class ContactId
    {
        /// <summary>
        /// Gets or sets the unique identifier. This is called "id". But nested inside the "id" we have the actual unique identifier.
        /// </summary>
        [JsonProperty(PropertyName = "$t")]
        public string value;
    }

    /// <summary>
    /// The title of a contact.
    /// </summary>
    public class ContactTitle
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        [JsonProperty(PropertyName = "$t")]
        public string value;
    }

    /// <summary>
    /// The updated timestamp.
    /// </summary>
    public class ContactUpdated
    {
        /// <summary>
        /// Gets or sets the timestamp. The timestamp is nested in "$t".
        /// </summary>
        [JsonProperty(PropertyName = "$t")]
        public DateTime value;
    }

    /// <summary>
    /// The birthday of a contact.
    /// </summary>
    public class ContactBirthday
    {
        /// <summary>
        /// Gets or sets the birthday. The birthday is nested in "when".
        /// </summary>
        [JsonProperty(PropertyName = "when")]
        public string value;
    }

    /// <summary>
    /// Deleted flag.
    /// </summary>
    public class ContactDeleted
    {
    }

    /// <summary>
    /// An e-mail address.
    /// </summary>
    public class ContactEMailAddress
    {
        /// <summary>
        /// The primary flag.
        /// </summary>
        public bool? primary;

        /// <summary>
        /// The actual e-mail address.
        /// </summary>
        public string address;
    }

    /// <summary>
    /// The contacts feed.
    /// </summary>
    public class ContactsFeed
    {
        /// <summary>
        /// The contacts.
        /// </summary>
        public List<Contact> entry;
    }

    /// <summary>
    /// The contact response.
    /// </summary>
    public class ContactsResponse
    {
        /// <summary>
        /// The version.
        /// </summary>
        public string version;

        /// <summary>
        /// The feed.
        /// </summary>
        public ContactsFeed feed;
    }
}
