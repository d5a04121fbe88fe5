/*
 * Extension methods that give Event and Contact a common way to read an id, a last-modified time
 * as an RFC 3339 string, and a deleted flag. A null item yields null for the id and the time.
 */
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using BraneLin.Apps.Common.Extensions;

namespace XCalendarApp.MicrosoftGraphProvider;

public static class ProviderExtensions
{
    public static string? GetID(this Event evt)
    {
        if (evt == null) return null;
        return evt.Id;
    }

    public static string? GetLastUpdated(this Event evt)
    {
        if (evt != null)
        {
            if (evt.LastModifiedDateTime.HasValue)
            {
                // Year 1 is the year of a default or minimum date, so such a value is reported as
                // no timestamp.
                if (evt.LastModifiedDateTime.Value.Year > 1)
                {
                    return evt.LastModifiedDateTime.Value.ToRfc3339String();
                }
            }
        }
        return null;
    }

    public static bool IsDeleted(this Event evt)
    {
        // Any non-null Removed value marks the item as deleted.
        return evt.Removed != null;
    }

    public static string? GetID(this Contact contact)
    {
        if (contact == null) return null;
        return contact.Id;
    }

    public static string? GetLastUpdated(this Contact contact)
    {
        if (contact != null)
        {
            // Unlike the Event version, no year-1 filter is applied here.
            return contact.LastModifiedDateTime.ToRfc3339String();
        }
        return null;
    }

    public static bool IsDeleted(this Contact contact)
    {
        return contact.Removed != null;
    }
}
