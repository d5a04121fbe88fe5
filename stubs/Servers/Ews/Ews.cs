// Stands in for Exchange Web Services, https://exchange.test/EWS/Exchange.asmx, as XCalendarApp.ExchangeProvider EwsClient
// calls it: SOAP 1.1 POSTs with Basic credentials (user e-mail address or name, a DOMAIN\ in front
// is dropped; 401 otherwise) answering GetUserOofSettings, FindFolder (the calendar folders under a
// folder), SyncFolderItems, GetItem, CreateItem (calendar items, and the meeting answers AcceptItem,
// TentativelyAcceptItem and DeclineItem), UpdateItem (SetItemField), DeleteItem, ResolveNames (the
// users of this server), Subscribe and Unsubscribe (push subscriptions are kept; nothing is posted
// to their URL) from the in-memory mailbox of EwsMailbox.cs, plus the Autodiscover of the test
// domain (EwsAutodiscover.cs). Test-only control on stubs.test: POST /ews/users?email=&password=
// [&name=] adds a user (or sets the password), POST /ews/folders?user=EMAIL&name=NAME adds a
// calendar folder under the user's calendar (answers its id), GET /ews/items?user=EMAIL lists the
// user's folders and items in EWS XML, GET /ews/subscriptions the subscriptions.
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Stubs.Servers;

/// <summary>
/// Answers SOAP posts on the Exchange host by signing in the caller from Basic credentials, taking
/// the first element of the SOAP Body as the operation and dispatching on its local name to one
/// handler while EwsMailbox.Lock is held, so the handlers run one at a time against the shared
/// mailbox. Each handler reads its request through EwsMailbox's Child, Value and Children helpers
/// and builds one response message per requested id or item through Message and Response. Soap then
/// wraps the answer in an envelope. Unknown operations and unparsable bodies become a client SOAP
/// fault with status 500. Output renders a stored item per ItemShape and is shared by GetItem,
/// SyncFolderItems and the stubs.test item listing.
/// </summary>
public static class Ews
{
    public const string Host = "exchange.test";
    private static readonly XNamespace S = "http://schemas.xmlsoap.org/soap/envelope/";
    private static readonly XNamespace M = "http://schemas.microsoft.com/exchange/services/2006/messages";
    private static readonly XNamespace T = EwsMailbox.T;

    /// <summary>The order of the schema's sequence, in which an item's properties are written.</summary>
    private static readonly string[] Order =
    [
        "Subject", "Sensitivity", "Body", "Attachments", "Importance", "ReminderIsSet", "ReminderMinutesBeforeStart",
        "DisplayCc", "DisplayTo", "LastModifiedTime", "UID", "Start", "End", "IsAllDayEvent", "LegacyFreeBusyStatus",
        "Location", "IsMeeting", "IsCancelled", "IsRecurring", "IsResponseRequested", "CalendarItemType", "MyResponseType",
        "Organizer", "RequiredAttendees", "OptionalAttendees", "Recurrence", "ModifiedOccurrences", "DeletedOccurrences",
        "MeetingTimeZone", "TimeZone", "MeetingWorkspaceUrl", "NetShowUrl"
    ];

    /// <summary>What the Default shape holds of a calendar item.</summary>
    private static readonly string[] DefaultProperties =
    [
        "Subject", "Sensitivity", "Body", "ReminderIsSet", "ReminderMinutesBeforeStart", "DisplayTo", "LastModifiedTime",
        "Start", "End", "IsAllDayEvent", "LegacyFreeBusyStatus", "Location", "IsMeeting", "IsCancelled", "IsRecurring",
        "CalendarItemType", "MyResponseType", "Organizer"
    ];

    public static void Map(WebApplication app)
    {
        app.MapPost("/EWS/Exchange.asmx", async (HttpContext context) =>
        {
            var user = Caller(context.Request);
            if (user == null)
            {
                return Unauthorized(context);
            }
            XElement operation;
            try
            {
                using var reader = new StreamReader(context.Request.Body);
                operation = XDocument.Parse(await reader.ReadToEndAsync()).Root?.Element(S + "Body")?.Elements().FirstOrDefault();
            }
            catch (XmlException ex)
            {
                return Fault("The request is not well-formed XML: " + ex.Message);
            }
            if (operation == null)
            {
                return Fault("The request has no SOAP body.");
            }
            XElement answer;
            lock (EwsMailbox.Lock)
            {
                answer = operation.Name.LocalName switch
                {
                    "GetUserOofSettingsRequest" => GetUserOofSettings(user, operation),
                    "FindFolder" => FindFolder(user, operation),
                    "SyncFolderItems" => SyncFolderItems(user, operation),
                    "GetItem" => GetItem(user, operation),
                    "CreateItem" => CreateItem(user, operation),
                    "UpdateItem" => UpdateItem(user, operation),
                    "DeleteItem" => DeleteItem(user, operation),
                    "ResolveNames" => ResolveNames(operation),
                    "Subscribe" => Subscribe(user, operation),
                    "Unsubscribe" => Unsubscribe(operation),
                    _ => null
                };
            }
            return answer == null ? Fault("The operation " + operation.Name.LocalName + " is not supported.") : Soap(answer);
        }).RequireHost(Host);

        EwsAutodiscover.Map(app);

        app.MapPost("/ews/users", (HttpRequest request) =>
        {
            string email = request.Query["email"];
            string password = request.Query["password"];
            if (string.IsNullOrEmpty(email) || !email.Contains('@') || string.IsNullOrEmpty(password))
            {
                return Results.BadRequest("email and password are required");
            }
            EwsMailbox.AddUser(email, password, request.Query["name"]);
            return Results.NoContent();
        }).RequireHost("stubs.test");

        app.MapPost("/ews/folders", (HttpRequest request) =>
        {
            var user = EwsMailbox.Find(request.Query["user"]);
            string name = request.Query["name"];
            if (user == null || string.IsNullOrEmpty(name))
            {
                return Results.BadRequest("an existing user and a name are required");
            }
            return Results.Text(EwsMailbox.AddFolder(user, name).Id);
        }).RequireHost("stubs.test");

        app.MapGet("/ews/items", (HttpRequest request) =>
        {
            var user = EwsMailbox.Find(request.Query["user"]);
            if (user == null)
            {
                return Results.NotFound();
            }
            var allProperties = new XElement(T + "ItemShape", new XElement(T + "BaseShape", "AllProperties"));
            lock (EwsMailbox.Lock)
            {
                return Xml(new XElement("Folders", user.Folders.Select(f => new XElement("Folder",
                    new XAttribute("Id", f.Id), new XAttribute("Name", f.Name),
                    f.Items.Values.Select(i => Output(i, allProperties)))).ToList()));
            }
        }).RequireHost("stubs.test");

        app.MapGet("/ews/subscriptions", () => Xml(new XElement("Subscriptions", EwsMailbox.AllSubscriptions())))
            .RequireHost("stubs.test");
    }

    /// <summary>The user the request's Basic credentials sign in, or null.</summary>
    public static EwsUser Caller(HttpRequest request)
    {
        string header = request.Headers.Authorization;
        if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        try
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..].Trim()));
            var colon = pair.IndexOf(':');
            return colon < 0 ? null : EwsMailbox.SignIn(pair[..colon], pair[(colon + 1)..]);
        }
        catch (FormatException)
        {
            return null;
        }
    }

    public static IResult Unauthorized(HttpContext context)
    {
        context.Response.Headers.WWWAuthenticate = "Basic realm=\"" + Host + "\"";
        return Results.StatusCode(401);
    }

    public static IResult Xml(XElement root) =>
        Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + root.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8");

    private static IResult Soap(XElement answer)
    {
        answer.Add(new XAttribute(XNamespace.Xmlns + "m", M), new XAttribute(XNamespace.Xmlns + "t", T));
        // Every answer carries the same fixed ServerVersionInfo, whatever RequestServerVersion the
        // request names, whereas a real Exchange server reports its own build.
        return Xml(new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S),
            new XElement(S + "Header", new XElement(T + "ServerVersionInfo",
                new XAttribute("MajorVersion", 15), new XAttribute("MinorVersion", 1), new XAttribute("Version", "V2017_07_11"))),
            new XElement(S + "Body", answer)));
    }

    private static IResult Fault(string text)
    {
        var fault = new XElement(S + "Envelope", new XAttribute(XNamespace.Xmlns + "s", S),
            new XElement(S + "Body", new XElement(S + "Fault",
                new XElement("faultcode", "s:Client"), new XElement("faultstring", text))));
        return Results.Text("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + fault.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", null, 500);
    }

    /// <summary>One response message; its class follows from the code.</summary>
    private static XElement Message(string name, string code = "NoError", string text = null, params object[] content)
    {
        var responseClass = code == "NoError" ? "Success" : code == "ErrorNameResolutionMultipleResults" ? "Warning" : "Error";
        return new XElement(M + name, new XAttribute("ResponseClass", responseClass),
            text == null ? null : new XElement(M + "MessageText", text),
            new XElement(M + "ResponseCode", code),
            responseClass == "Error" ? new XElement(M + "DescriptiveLinkKey", 0) : null,
            content);
    }

    private static XElement Response(string operation, IEnumerable<XElement> messages) =>
        new(M + operation + "Response", new XElement(M + "ResponseMessages", messages.ToList()));

    private static XElement NotFound(string name) => Message(name, "ErrorItemNotFound", "The specified object was not found in the store.");

    private static XElement OccurrenceDeleted(string name) =>
        Message(name, "ErrorCalendarOccurrenceIsDeletedFromRecurrence", "Occurrence with this index was previously deleted from the recurrence.");

    private static XElement IdOnly(EwsItem item) =>
        new(T + "CalendarItem", new XElement(T + "ItemId", new XAttribute("Id", item.Id), new XAttribute("ChangeKey", item.ChangeKey)));

    /// <summary>
    /// The item as the shape asks: IdOnly, Default or AllProperties plus the additional properties,
    /// with the body in the asked type (Best: as stored).
    /// </summary>
    public static XElement Output(EwsItem item, XElement shape)
    {
        var baseShape = EwsMailbox.Value(shape, "BaseShape") ?? "Default";
        var names = baseShape == "AllProperties" ? null : new HashSet<string>(baseShape == "IdOnly" ? [] : DefaultProperties);
        foreach (var field in EwsMailbox.Children(EwsMailbox.Child(shape, "AdditionalProperties"), "FieldURI"))
        {
            names?.Add(((string)field.Attribute("FieldURI") ?? "").Split(':').Last());
        }
        var data = new XElement(item.Data);
        EwsMailbox.Set(data, "LastModifiedTime", item.LastModified.ToString(EwsMailbox.DateFormat, CultureInfo.InvariantCulture));
        var result = IdOnly(item);
        foreach (var element in data.Elements().OrderBy(e => Array.IndexOf(Order, e.Name.LocalName) is var i && i < 0 ? int.MaxValue : i))
        {
            if (names == null || names.Contains(element.Name.LocalName))
            {
                result.Add(element.Name.LocalName == "Body" ? Body(element, EwsMailbox.Value(shape, "BodyType")) : element);
            }
        }
        return result;
    }

    private static XElement Body(XElement body, string wanted)
    {
        var stored = (string)body.Attribute("BodyType") ?? "Text";
        if (wanted == "Text" && stored == "HTML")
        {
            var text = WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(body.Value, "<(br|/p|/div)[^>]*>", "\n", RegexOptions.IgnoreCase), "<[^>]+>", ""));
            return new XElement(T + "Body", new XAttribute("BodyType", "Text"), text.Trim());
        }
        if (wanted == "HTML" && stored == "Text")
        {
            return new XElement(T + "Body", new XAttribute("BodyType", "HTML"), "<html><body>" + WebUtility.HtmlEncode(body.Value) + "</body></html>");
        }
        return body;
    }

    private static XElement GetUserOofSettings(EwsUser user, XElement request)
    {
        var address = EwsMailbox.Value(EwsMailbox.Child(request, "Mailbox"), "Address");
        var mailbox = EwsMailbox.Find(address);
        if (mailbox != user)
        {
            return new XElement(M + "GetUserOofSettingsResponse", mailbox == null
                ? Message("ResponseMessage", "ErrorMailRecipientNotFound", "The SMTP address has no mailbox associated with it.")
                : Message("ResponseMessage", "ErrorAccessDenied", "Access is denied. Check credentials and try again."));
        }
        // Out-of-office is always reported as Disabled with empty replies and a duration from
        // today to tomorrow (UTC), unlike Exchange, which returns the settings stored for the
        // mailbox.
        var today = DateTime.UtcNow.Date;
        return new XElement(M + "GetUserOofSettingsResponse",
            Message("ResponseMessage"),
            new XElement(T + "OofSettings",
                new XElement(T + "OofState", "Disabled"),
                new XElement(T + "ExternalAudience", "All"),
                new XElement(T + "Duration",
                    new XElement(T + "StartTime", today.ToString(EwsMailbox.DateFormat, CultureInfo.InvariantCulture)),
                    new XElement(T + "EndTime", today.AddDays(1).ToString(EwsMailbox.DateFormat, CultureInfo.InvariantCulture))),
                new XElement(T + "InternalReply", new XElement(T + "Message")),
                new XElement(T + "ExternalReply", new XElement(T + "Message"))),
            new XElement(M + "AllowExternalOof", "All"));
    }

    private static XElement FindFolder(EwsUser user, XElement request)
    {
        var idOnly = EwsMailbox.Value(EwsMailbox.Child(request, "FolderShape"), "BaseShape") == "IdOnly";
        return Response("FindFolder", EwsMailbox.Child(request, "ParentFolderIds").Elements().Select(parentId =>
        {
            var parent = EwsMailbox.Folder(user, parentId);
            if (parent == null)
            {
                return Message("FindFolderResponseMessage", "ErrorFolderNotFound", "The specified folder could not be found in the store.");
            }
            var folders = user.Folders.Where(f => f.Parent == parent).ToList();
            return Message("FindFolderResponseMessage", "NoError", null,
                new XElement(M + "RootFolder", new XAttribute("TotalItemsInView", folders.Count), new XAttribute("IncludesLastItemInRange", "true"),
                    new XElement(T + "Folders", folders.Select(f => new XElement(T + "CalendarFolder",
                        new XElement(T + "FolderId", new XAttribute("Id", f.Id), new XAttribute("ChangeKey", "FK" + f.Id[^6..])),
                        idOnly ? null : new object[]
                        {
                            new XElement(T + "DisplayName", f.Name),
                            new XElement(T + "TotalCount", f.Items.Count),
                            new XElement(T + "ChildFolderCount", user.Folders.Count(c => c.Parent == f))
                        })).ToList())));
        }));
    }

    private static XElement SyncFolderItems(EwsUser user, XElement request)
    {
        const string name = "SyncFolderItemsResponseMessage";
        var folder = EwsMailbox.Folder(user, EwsMailbox.Child(request, "SyncFolderId")?.Elements().FirstOrDefault());
        if (folder == null)
        {
            return Response("SyncFolderItems", [Message(name, "ErrorFolderNotFound", "The specified folder could not be found in the store.")]);
        }
        var state = EwsMailbox.Value(request, "SyncState");
        long since = 0;
        if (!string.IsNullOrEmpty(state) && !(state.StartsWith("S", StringComparison.Ordinal)
            && long.TryParse(state[1..], NumberStyles.None, CultureInfo.InvariantCulture, out since) && since <= EwsMailbox.Now))
        {
            return Response("SyncFolderItems", [Message(name, "ErrorInvalidSyncStateData", "Synchronization state data is corrupt or otherwise invalid.")]);
        }
        // A missing or unparsable MaxChangesReturned falls back to 512, and an out-of-range value
        // is clamped into 1..512, where Exchange requires the element and rejects values outside
        // that range.
        var max = int.TryParse(EwsMailbox.Value(request, "MaxChangesReturned"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? Math.Clamp(n, 1, 512) : 512;
        var shape = EwsMailbox.Child(request, "ItemShape");
        var changes = EwsMailbox.Changes(folder, since, max, out var syncState, out var includesLast);
        return Response("SyncFolderItems", [Message(name, "NoError", null,
            new XElement(M + "SyncState", "S" + syncState.ToString(CultureInfo.InvariantCulture)),
            new XElement(M + "IncludesLastItemInRange", includesLast ? "true" : "false"),
            new XElement(M + "Changes", changes.Select(c => c.Kind == "Delete"
                ? new XElement(T + "Delete", new XElement(T + "ItemId", new XAttribute("Id", c.DeletedId)))
                : new XElement(T + c.Kind, Output(c.Item, shape))).ToList()))]);
    }

    private static XElement GetItem(EwsUser user, XElement request)
    {
        const string name = "GetItemResponseMessage";
        var shape = EwsMailbox.Child(request, "ItemShape");
        return Response("GetItem", EwsMailbox.Child(request, "ItemIds").Elements().Select(itemId =>
        {
            var item = EwsMailbox.Resolve(user, itemId, out var deleted);
            return item == null ? NotFound(name) : deleted ? OccurrenceDeleted(name)
                : Message(name, "NoError", null, new XElement(M + "Items", Output(item, shape)));
        }));
    }

    private static XElement CreateItem(EwsUser user, XElement request)
    {
        const string name = "CreateItemResponseMessage";
        var savedIn = EwsMailbox.Child(request, "SavedItemFolderId")?.Elements().FirstOrDefault();
        var folder = savedIn == null ? user.Calendar : EwsMailbox.Folder(user, savedIn);
        var send = (string)request.Attribute("SendMeetingInvitations");
        return Response("CreateItem", EwsMailbox.Child(request, "Items").Elements().Select(element =>
        {
            switch (element.Name.LocalName)
            {
                case "CalendarItem":
                    if (folder == null)
                    {
                        return Message(name, "ErrorFolderNotFound", "The specified folder could not be found in the store.");
                    }
                    var item = EwsMailbox.Create(folder, element, send == "SendOnlyToAll" || send == "SendToAllAndSaveCopy");
                    return Message(name, "NoError", null, new XElement(M + "Items", IdOnly(item)));
                case "AcceptItem":
                case "TentativelyAcceptItem":
                case "DeclineItem":
                    var meeting = EwsMailbox.Resolve(user, EwsMailbox.Child(element, "ReferenceItemId"), out var deleted);
                    if (meeting == null || deleted)
                    {
                        return NotFound(name);
                    }
                    EwsMailbox.Respond(meeting, element.Name.LocalName switch { "AcceptItem" => "Accept", "DeclineItem" => "Decline", _ => "Tentative" });
                    return Message(name, "NoError", null, new XElement(M + "Items"));
                default:
                    return Message(name, "ErrorInvalidItemForOperation", "The item type " + element.Name.LocalName + " is not valid for this operation.");
            }
        }));
    }

    private static XElement UpdateItem(EwsUser user, XElement request)
    {
        const string name = "UpdateItemResponseMessage";
        var send = (string)request.Attribute("SendMeetingInvitationsOrCancellations");
        return Response("UpdateItem", EwsMailbox.Child(request, "ItemChanges").Elements().Select(change =>
        {
            var itemId = change.Elements().FirstOrDefault(e => e.Name.LocalName is "ItemId" or "OccurrenceItemId");
            var item = EwsMailbox.Resolve(user, itemId, out var deleted);
            if (item == null || deleted)
            {
                return item == null ? NotFound(name) : OccurrenceDeleted(name);
            }
            // Only SetItemField changes are applied; AppendToItemField and DeleteItemField entries
            // are passed over without error, whereas Exchange applies them.
            item = EwsMailbox.Update(item, EwsMailbox.Children(EwsMailbox.Child(change, "Updates"), "SetItemField"),
                send == "SendOnlyToAll" || send == "SendToAllAndSaveCopy" || send == "SendOnlyToChanged" || send == "SendToChangedAndSaveCopy");
            return Message(name, "NoError", null, new XElement(M + "Items", IdOnly(item)),
                new XElement(M + "ConflictResults", new XElement(T + "Count", 0)));
        }));
    }

    private static XElement DeleteItem(EwsUser user, XElement request)
    {
        const string name = "DeleteItemResponseMessage";
        var send = (string)request.Attribute("SendMeetingCancellations");
        return Response("DeleteItem", EwsMailbox.Child(request, "ItemIds").Elements().Select(itemId =>
        {
            var item = EwsMailbox.Resolve(user, itemId, out var deleted);
            if (item == null || deleted)
            {
                return item == null ? NotFound(name) : OccurrenceDeleted(name);
            }
            EwsMailbox.Delete(item, send == "SendOnlyToAll" || send == "SendToAllAndSaveCopy");
            return Message(name);
        }));
    }

    /// <summary>
    /// The users whose address is the entry, or whose address or one of whose name's words starts
    /// with it: one is Success, more a Warning, none an Error.
    /// </summary>
    private static XElement ResolveNames(XElement request)
    {
        const string name = "ResolveNamesResponseMessage";
        var entry = (EwsMailbox.Value(request, "UnresolvedEntry") ?? "").Trim();
        if (entry.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
        {
            entry = entry[5..];
        }
        var found = entry.Length == 0 ? [] : EwsMailbox.AllUsers()
            .Where(u => u.Email.StartsWith(entry, StringComparison.OrdinalIgnoreCase)
                || u.Name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Any(w => w.StartsWith(entry, StringComparison.OrdinalIgnoreCase))
                || u.Name.StartsWith(entry, StringComparison.OrdinalIgnoreCase))
            .OrderBy(u => u.Name, StringComparer.OrdinalIgnoreCase).Take(100).ToList();
        if (found.Count == 0)
        {
            return Response("ResolveNames", [Message(name, "ErrorNameResolutionNoResults", "No results were found.")]);
        }
        return Response("ResolveNames", [Message(name, found.Count == 1 ? "NoError" : "ErrorNameResolutionMultipleResults",
            found.Count == 1 ? null : "Multiple results were found.",
            new XElement(M + "ResolutionSet", new XAttribute("TotalItemsInView", found.Count), new XAttribute("IncludesLastItemInRange", "true"),
                found.Select(u => new XElement(T + "Resolution",
                    new XElement(T + "Mailbox",
                        new XElement(T + "Name", u.Name),
                        new XElement(T + "EmailAddress", u.Email),
                        new XElement(T + "RoutingType", "SMTP"),
                        new XElement(T + "MailboxType", "Mailbox")))).ToList()))]);
    }

    private static XElement Subscribe(EwsUser user, XElement request)
    {
        const string name = "SubscribeResponseMessage";
        var subscription = request.Elements().FirstOrDefault();
        var folderIds = EwsMailbox.Child(subscription, "FolderIds")?.Elements().ToList() ?? [];
        if (subscription == null || folderIds.Count == 0 || folderIds.Any(f => EwsMailbox.Folder(user, f) == null))
        {
            return Response("Subscribe", [Message(name, "ErrorFolderNotFound", "The specified folder could not be found in the store.")]);
        }
        if (subscription.Name.LocalName == "PushSubscriptionRequest" && string.IsNullOrEmpty(EwsMailbox.Value(subscription, "URL")))
        {
            return Response("Subscribe", [Message(name, "ErrorInvalidPushSubscriptionUrl", "The push subscription URL is invalid.")]);
        }
        var stored = new XElement(subscription);
        stored.Add(new XAttribute("User", user.Email));
        var id = EwsMailbox.Subscribe(stored);
        return Response("Subscribe", [Message(name, "NoError", null,
            new XElement(M + "SubscriptionId", id),
            new XElement(M + "Watermark", "W" + EwsMailbox.Now.ToString(CultureInfo.InvariantCulture)))]);
    }

    private static XElement Unsubscribe(XElement request)
    {
        const string name = "UnsubscribeResponseMessage";
        return Response("Unsubscribe", [EwsMailbox.Unsubscribe(EwsMailbox.Value(request, "SubscriptionId"))
            ? Message(name)
            : Message(name, "ErrorSubscriptionNotFound", "The specified subscription was not found.")]);
    }
}
