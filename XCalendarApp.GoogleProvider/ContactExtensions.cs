using XCalendarApp.Common.Extensions;
using XCalendarApp.GoogleProvider.ProviderTypes;

namespace XCalendarApp.GoogleProvider
{
    /// <summary>
    /// Helper methods to read Google objects.
    /// </summary>
    public static class ContactExtensions
    {
        /// <summary>
        /// Gets the unique identifier.
        /// </summary>
        /// <param name="contact">
        /// The contact.
        /// </param>
        /// <returns>
        /// The unique identifier.
        /// </returns>
        public static string GetID(this Contact contact)
        {
            // Null contact or missing id node yields null instead of throwing.
            return contact == null || contact.id == null ? null : contact.id.value;
        }

        /// <summary>
        /// Gets the last updated timestamp.
        /// </summary>
        /// <param name="contact">
        /// The contact.
        /// </param>
        /// <returns>
        /// The timestamp.
        /// </returns>
        public static string GetLastUpdated(this Contact contact)
        {
            // A missing contact or updated node yields null rather than a timestamp;
            // ContactUpdated.value is a non-nullable DateTime, so an updated node without "$t"
            // still produces text.
            return contact != null && contact.updated != null ? contact.updated.value.ToRfc3339String() : null;
        }
    }
}
