// Stands in for the Google People API (https://content-people.googleapis.com/v1) as XCalendarApp.GoogleProvider
// GoogleApi.GetContacts reads it: people/me/connections with pageSize, personFields, pageToken and
// requestSyncToken/syncToken (changes since the token, deleted contacts marked metadata.deleted).
// Contacts are what clients created with people:createContact, changed with {id}:updateContact
// or removed with {id}:deleteContact (the People API's own calls, which a test uses).
using System.Globalization;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class GooglePeople
{
    public static void Map(WebApplication app)
    {
        var api = app.MapGroup("/v1").RequireHost("content-people.googleapis.com", "people.googleapis.com");

        api.MapGet("/people/me/connections", (HttpRequest request) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.ContactsScope, out var error);
            if (user == null) return error;
            if (string.IsNullOrEmpty(request.Query["personFields"]))
            {
                return GoogleAccounts.Error(400, "badRequest", "personFields mask is required.");
            }
            var pageSize = Math.Clamp(int.TryParse(request.Query["pageSize"], out var size) ? size : 100, 1, 1000);
            string syncToken = request.Query["syncToken"];
            string pageToken = request.Query["pageToken"];
            lock (GoogleAccounts.Lock)
            {
                long since = 0;
                if (!string.IsNullOrEmpty(syncToken) && !GoogleCalendar.ParseToken(syncToken, out since))
                {
                    return GoogleAccounts.Error(400, "failedPrecondition", "Sync token is expired. Clear local cache and retry call without the sync token.");
                }
                long snapshot = GoogleAccounts.CurrentSeq, after = since;
                if (!string.IsNullOrEmpty(pageToken))
                {
                    var parts = pageToken.Split('.');
                    if (parts.Length != 3 || parts[0] != GoogleAccounts.Run || !long.TryParse(parts[1], out snapshot) || !long.TryParse(parts[2], out after))
                    {
                        return GoogleAccounts.Error(400, "invalid", "Invalid page token.");
                    }
                }
                var changed = user.Contacts
                    .Select(c => (Seq: user.ContactSeq[Id(c)], Person: c))
                    .Where(p => p.Seq > after && p.Seq <= snapshot && (syncToken != null || p.Person["metadata"]?["deleted"] == null))
                    .OrderBy(p => p.Seq)
                    .ToList();
                var page = changed.Take(pageSize).ToList();
                var answer = new JsonObject
                {
                    ["connections"] = new JsonArray(page.Select(p => p.Person.DeepClone()).ToArray()),
                    ["totalPeople"] = user.Contacts.Count(c => c["metadata"]?["deleted"] == null),
                    ["totalItems"] = changed.Count
                };
                if (changed.Count > page.Count)
                {
                    answer["nextPageToken"] = $"{GoogleAccounts.Run}.{snapshot}.{page[^1].Seq}";
                }
                else if (syncToken != null || request.Query["requestSyncToken"] == "true")
                {
                    answer["nextSyncToken"] = $"{GoogleAccounts.Run}.{snapshot}";
                }
                return Json.Answer(answer);
            }
        });

        api.MapPost("/people:createContact", async (HttpRequest request) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.ContactsScope, out var error);
            if (user == null) return error;
            var body = await Json.Body(request) ?? new JsonObject();
            lock (GoogleAccounts.Lock)
            {
                var id = Json.NewId().Substring(0, 16);
                var person = new JsonObject { ["resourceName"] = "people/c" + id };
                Fill(person, body, id);
                user.Contacts.Add(person);
                Save(user, person);
                return Json.Answer(person.DeepClone());
            }
        });

        // The update applies each of names, birthdays and emailAddresses present in the body. It
        // does not check the updatePersonFields query parameter or compare the body's etag with
        // the stored one, while the People API requires updatePersonFields and answers 400 when
        // the etag is stale.
        api.MapPatch("/people/{id}:updateContact", async (HttpRequest request, string id) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.ContactsScope, out var error);
            if (user == null) return error;
            var body = await Json.Body(request) ?? new JsonObject();
            lock (GoogleAccounts.Lock)
            {
                var person = Live(user, id);
                if (person == null)
                {
                    return GoogleAccounts.Error(404, "notFound", "Requested entity was not found.");
                }
                Fill(person, body, Id(person));
                Save(user, person);
                return Json.Answer(person.DeepClone());
            }
        });

        api.MapDelete("/people/{id}:deleteContact", (HttpRequest request, string id) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.ContactsScope, out var error);
            if (user == null) return error;
            lock (GoogleAccounts.Lock)
            {
                var person = Live(user, id);
                if (person == null)
                {
                    return GoogleAccounts.Error(404, "notFound", "Requested entity was not found.");
                }
                foreach (var name in new[] { "names", "birthdays", "emailAddresses" })
                {
                    person.Remove(name);
                }
                person["metadata"]["deleted"] = true;
                Save(user, person);
                return Json.Answer(new JsonObject());
            }
        });
    }

    private static string Id(JsonObject person) => Json.Str(person["metadata"]["sources"][0], "id");

    private static JsonObject Live(GoogleUser user, string id)
    {
        return user.Contacts.FirstOrDefault(c => Json.Str(c, "resourceName") == "people/" + id && c["metadata"]?["deleted"] == null);
    }

    /// <summary>Takes names, birthdays and emailAddresses from a request; the first of each is primary.</summary>
    private static void Fill(JsonObject person, JsonObject body, string id)
    {
        var source = new JsonObject { ["type"] = "CONTACT", ["id"] = id };
        // Fields other than these three, such as phoneNumbers or addresses, are not stored in this
        // stub, while the People API keeps them on the contact.
        foreach (var name in new[] { "names", "birthdays", "emailAddresses" })
        {
            if (body[name] is not JsonArray values)
            {
                continue;
            }
            var list = new JsonArray();
            foreach (var value in values.OfType<JsonObject>())
            {
                var item = (JsonObject)value.DeepClone();
                item["metadata"] = new JsonObject { ["primary"] = list.Count == 0, ["source"] = source.DeepClone() };
                if (name == "names" && item["displayName"] == null)
                {
                    item["displayName"] = string.Join(" ", new[] { Json.Str(item, "givenName"), Json.Str(item, "familyName") }.Where(s => !string.IsNullOrEmpty(s)));
                }
                list.Add(item);
            }
            person[name] = list;
        }
    }

    private static void Save(GoogleUser user, JsonObject person)
    {
        var seq = GoogleAccounts.NextSeq();
        var id = Json.Str(person, "resourceName").Substring("people/c".Length);
        var etag = "%" + seq.ToString(CultureInfo.InvariantCulture);
        var deleted = person["metadata"]?["deleted"] != null;
        person["etag"] = etag;
        person["metadata"] = new JsonObject
        {
            ["sources"] = new JsonArray(new JsonObject { ["type"] = "CONTACT", ["id"] = id, ["etag"] = etag, ["updateTime"] = Json.UtcStamp(DateTime.UtcNow) }),
            ["objectType"] = "PERSON"
        };
        if (deleted)
        {
            person["metadata"]["deleted"] = true;
        }
        user.ContactSeq[id] = seq;
    }
}
