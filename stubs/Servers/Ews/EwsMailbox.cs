// Stands in for the mailbox store of an Exchange server behind EWS (Ews.cs): users with their
// passwords, their calendar folders, calendar items kept in EWS's own XML form (t:CalendarItem),
// recurring series with their modified and deleted occurrences, meetings delivered into the
// calendars of attendees who have a mailbox here (and their answers back to the organizer), and the
// change numbers that SyncFolderItems answers from. Everything is kept in memory. Each user starts
// with the distinguished folder "calendar"; the user test@exchange.test (password test) is there
// from the start.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;
using System.Xml.Linq;

namespace Stubs.Servers;

public class EwsUser
{
    public string Email;
    public string Password;
    public string Name;

    /// <summary>The first folder is the distinguished folder "calendar".</summary>
    public List<EwsFolder> Folders = new();

    public EwsFolder Calendar => Folders[0];
}

public class EwsFolder
{
    public string Id;
    public string Name;
    public EwsUser Owner;
    public EwsFolder Parent;
    public Dictionary<string, EwsItem> Items = new();
    public List<EwsDeletion> Deleted = new();
}

/// <summary>A removed item, kept so that SyncFolderItems can report it as a Delete.</summary>
public class EwsDeletion
{
    public string ItemId;
    public long CreatedSeq;
    public long Seq;
}

public class EwsItem
{
    public string Id;
    public long CreatedSeq;
    public long Seq;
    public DateTime LastModified;

    /// <summary>The item's properties as t:CalendarItem, without its ItemId.</summary>
    public XElement Data;
    public EwsFolder Folder;

    /// <summary>Set for an occurrence or exception: the series it belongs to.</summary>
    public EwsItem Master;
    public DateTime OriginalStart;

    public string ChangeKey => "CK" + Seq.ToString(CultureInfo.InvariantCulture);
}

public static class EwsMailbox
{
    public static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
    public const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";
    public static readonly object Lock = new();

    private static readonly Dictionary<string, EwsUser> Users = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, EwsItem> Exceptions = new();
    private static readonly Dictionary<string, XElement> Subscriptions = new();
    private static long _seq;

    static EwsMailbox()
    {
        AddUser("test@exchange.test", "test", "Test User");
    }

    public static long Now => _seq;

    public static string NewId() => "AAMk" + Guid.NewGuid().ToString("N");

    public static EwsUser AddUser(string email, string password, string name)
    {
        lock (Lock)
        {
            if (!Users.TryGetValue(email, out var user))
            {
                user = new EwsUser { Email = email };
                user.Folders.Add(new EwsFolder { Id = NewId(), Name = "Calendar", Owner = user });
                Users[email] = user;
            }
            user.Password = password;
            user.Name = string.IsNullOrEmpty(name) ? email.Split('@')[0] : name;
            return user;
        }
    }

    public static EwsUser Find(string email)
    {
        lock (Lock)
        {
            return email != null && Users.TryGetValue(email, out var user) ? user : null;
        }
    }

    public static List<EwsUser> AllUsers()
    {
        lock (Lock)
        {
            return Users.Values.ToList();
        }
    }

    /// <summary>
    /// The user the login names: an e-mail address, or the part before its @ (a DOMAIN\ in front is
    /// dropped); null when there is none or the password is wrong.
    /// </summary>
    public static EwsUser SignIn(string login, string password)
    {
        var name = login.Contains('\\') ? login[(login.IndexOf('\\') + 1)..] : login;
        lock (Lock)
        {
            var user = Find(name) ?? Users.Values.FirstOrDefault(u => u.Email.Split('@')[0].Equals(name, StringComparison.OrdinalIgnoreCase));
            return user != null && user.Password == password ? user : null;
        }
    }

    /// <summary>A calendar folder under the user's calendar, as a user makes one in Outlook.</summary>
    public static EwsFolder AddFolder(EwsUser user, string name)
    {
        lock (Lock)
        {
            var folder = new EwsFolder { Id = NewId(), Name = name, Owner = user, Parent = user.Calendar };
            user.Folders.Add(folder);
            return folder;
        }
    }

    /// <summary>The folder a t:DistinguishedFolderId or t:FolderId names in the user's mailbox.</summary>
    public static EwsFolder Folder(EwsUser user, XElement folderId)
    {
        if (folderId == null)
        {
            return null;
        }
        var id = (string)folderId.Attribute("Id");
        if (folderId.Name.LocalName == "DistinguishedFolderId")
        {
            return id == "calendar" ? user.Calendar : null;
        }
        return user.Folders.FirstOrDefault(f => f.Id == id);
    }

    public static XElement Child(XElement element, string name) => element?.Elements().FirstOrDefault(e => e.Name.LocalName == name);

    public static IEnumerable<XElement> Children(XElement element, string name) =>
        element?.Elements().Where(e => e.Name.LocalName == name) ?? Enumerable.Empty<XElement>();

    public static string Value(XElement element, string name) => Child(element, name)?.Value;

    /// <summary>Puts the property in place of the one of the same name (null removes it).</summary>
    public static void Set(XElement data, string name, object value)
    {
        Child(data, name)?.Remove();
        if (value is XElement element)
        {
            data.Add(new XElement(T + name, element.Attributes(), element.Nodes()));
        }
        else if (value != null)
        {
            data.Add(new XElement(T + name, value is bool b ? (b ? "true" : "false") : value));
        }
    }

    public static DateTime Utc(string text) =>
        DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);

    private static void Touch(EwsItem item)
    {
        item.Seq = ++_seq;
        item.LastModified = DateTime.UtcNow;
    }

    private static XElement MailboxElement(string name, string email) =>
        new(T + "Mailbox",
            new XElement(T + "Name", name),
            new XElement(T + "EmailAddress", email),
            new XElement(T + "RoutingType", "SMTP"),
            new XElement(T + "MailboxType", "Mailbox"));

    private static IEnumerable<XElement> Attendees(XElement data) =>
        Children(Child(data, "RequiredAttendees"), "Attendee").Concat(Children(Child(data, "OptionalAttendees"), "Attendee"));

    private static string AttendeeEmail(XElement attendee) => Value(Child(attendee, "Mailbox"), "EmailAddress");

    /// <summary>
    /// Gives each attendee a routing type and a response (the one it had before for the same
    /// address, else Unknown), as the server keeps them.
    /// </summary>
    private static void NormalizeAttendees(XElement data, Dictionary<string, string> previous)
    {
        foreach (var attendee in Attendees(data).ToList())
        {
            var mailbox = Child(attendee, "Mailbox");
            var email = Value(mailbox, "EmailAddress");
            var known = Find(email);
            var response = previous != null && email != null && previous.TryGetValue(email, out var r) ? r : Value(attendee, "ResponseType") ?? "Unknown";
            attendee.ReplaceNodes(MailboxElement(Value(mailbox, "Name") ?? known?.Name ?? email, email), new XElement(T + "ResponseType", response));
        }
    }

    private static Dictionary<string, string> Responses(XElement data) =>
        Attendees(data).Where(a => AttendeeEmail(a) != null)
            .GroupBy(a => AttendeeEmail(a), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => Value(g.First(), "ResponseType") ?? "Unknown", StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Stores a new calendar item in the folder as its owner's own item (the owner organizes it).
    /// With sendInvitations a meeting is delivered into the calendars of its attendees.
    /// </summary>
    public static EwsItem Create(EwsFolder folder, XElement calendarItem, bool sendInvitations)
    {
        var data = new XElement(T + "CalendarItem", calendarItem.Elements().Where(e => e.Name.LocalName != "ItemId"));
        var user = folder.Owner;
        if (Child(data, "Subject") == null) Set(data, "Subject", "");
        if (Child(data, "Sensitivity") == null) Set(data, "Sensitivity", "Normal");
        if (Child(data, "Importance") == null) Set(data, "Importance", "Normal");
        if (Child(data, "ReminderIsSet") == null) Set(data, "ReminderIsSet", true);
        if (Child(data, "ReminderMinutesBeforeStart") == null) Set(data, "ReminderMinutesBeforeStart", "15");
        if (Child(data, "IsAllDayEvent") == null) Set(data, "IsAllDayEvent", false);
        if (Child(data, "LegacyFreeBusyStatus") == null) Set(data, "LegacyFreeBusyStatus", "Busy");
        Set(data, "UID", Guid.NewGuid().ToString("N").ToUpperInvariant());
        Set(data, "IsCancelled", false);
        Set(data, "MyResponseType", "Organizer");
        Set(data, "Organizer", new XElement("x", MailboxElement(user.Name, user.Email)));
        if (Child(data, "MeetingTimeZone") != null)
        {
            Set(data, "TimeZone", (string)Child(data, "MeetingTimeZone").Attribute("TimeZoneName"));
        }
        NormalizeAttendees(data, null);
        var item = new EwsItem { Id = NewId(), Data = data, Folder = folder };
        Normalize(item);
        Touch(item);
        item.CreatedSeq = item.Seq;
        folder.Items[item.Id] = item;
        if (sendInvitations)
        {
            Deliver(item);
        }
        return item;
    }

    /// <summary>The properties the server works out itself from the others.</summary>
    private static void Normalize(EwsItem item)
    {
        var data = item.Data;
        Set(data, "IsMeeting", Attendees(data).Any());
        Set(data, "IsResponseRequested", Attendees(data).Any());
        Set(data, "CalendarItemType", item.Master != null ? (Exceptions.ContainsKey(item.Id) ? "Exception" : "Occurrence")
            : Child(data, "Recurrence") != null ? "RecurringMaster" : "Single");
        Set(data, "IsRecurring", item.Master != null || Child(data, "Recurrence") != null);
        var required = Children(Child(data, "RequiredAttendees"), "Attendee").Select(a => Value(Child(a, "Mailbox"), "Name")).ToList();
        Set(data, "DisplayTo", required.Count > 0 ? string.Join("; ", required) : null);
    }

    /// <summary>Every item the user has, in all folders.</summary>
    private static IEnumerable<EwsItem> ItemsOf(EwsUser user) => user.Folders.SelectMany(f => f.Items.Values);

    /// <summary>The copies of a meeting in the attendees' calendars (same UID, other owner).</summary>
    private static List<EwsItem> Copies(EwsItem organizerItem)
    {
        var uid = Value(organizerItem.Data, "UID");
        return Users.Values.Where(u => u != organizerItem.Folder.Owner)
            .SelectMany(ItemsOf).Where(i => Value(i.Data, "UID") == uid).ToList();
    }

    /// <summary>
    /// Puts the meeting into the calendar of each attendee with a mailbox here (or brings the copy
    /// there up to date, keeping the attendee's own answer); attendees no longer invited get it
    /// cancelled.
    /// </summary>
    private static void Deliver(EwsItem organizerItem)
    {
        var invited = Attendees(organizerItem.Data).Select(AttendeeEmail).Where(e => e != null).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var copies = Copies(organizerItem);
        foreach (var copy in copies.Where(c => !invited.Contains(c.Folder.Owner.Email)))
        {
            Set(copy.Data, "IsCancelled", true);
            Touch(copy);
        }
        foreach (var email in invited)
        {
            var attendee = Find(email);
            if (attendee == null || attendee == organizerItem.Folder.Owner)
            {
                continue;
            }
            var copy = copies.FirstOrDefault(c => c.Folder.Owner == attendee);
            var myResponse = copy == null ? "NoResponseReceived" : Value(copy.Data, "MyResponseType");
            var data = new XElement(organizerItem.Data);
            Set(data, "ModifiedOccurrences", null);
            Set(data, "MyResponseType", myResponse);
            if (copy == null)
            {
                copy = new EwsItem { Id = NewId(), Folder = attendee.Calendar, Data = data };
                Touch(copy);
                copy.CreatedSeq = copy.Seq;
                attendee.Calendar.Items[copy.Id] = copy;
            }
            else
            {
                copy.Data = data;
                Touch(copy);
            }
        }
    }

    private static string OccurrenceId(EwsItem master, DateTime originalStart) =>
        "OC" + Convert.ToBase64String(Encoding.UTF8.GetBytes(master.Id + "|" + originalStart.Ticks.ToString(CultureInfo.InvariantCulture)));

    /// <summary>
    /// The item a t:ItemId or t:OccurrenceItemId names in the user's mailbox: a stored item, an
    /// exception of a series or an occurrence of one (made up from its series); null when there is
    /// none. deletedOccurrence tells that it names an occurrence deleted from its series.
    /// </summary>
    public static EwsItem Resolve(EwsUser user, XElement itemId, out bool deletedOccurrence)
    {
        deletedOccurrence = false;
        if (itemId == null)
        {
            return null;
        }
        if (itemId.Name.LocalName == "OccurrenceItemId")
        {
            var master = ItemsOf(user).FirstOrDefault(i => i.Id == (string)itemId.Attribute("RecurringMasterId"));
            if (master == null || Child(master.Data, "Recurrence") == null || !int.TryParse((string)itemId.Attribute("InstanceIndex"), out var index) || index < 1)
            {
                return null;
            }
            var start = OccurrenceStarts(master).Skip(index - 1).Select(s => (DateTime?)s).FirstOrDefault();
            return start == null ? null : Occurrence(master, start.Value, out deletedOccurrence);
        }
        var id = (string)itemId.Attribute("Id");
        if (id == null)
        {
            return null;
        }
        var item = ItemsOf(user).FirstOrDefault(i => i.Id == id);
        if (item != null)
        {
            return item;
        }
        if (Exceptions.TryGetValue(id, out var exception))
        {
            return exception.Master.Folder.Owner == user && exception.Master.Folder.Items.ContainsKey(exception.Master.Id) ? exception : null;
        }
        if (id.StartsWith("OC", StringComparison.Ordinal))
        {
            try
            {
                var parts = Encoding.UTF8.GetString(Convert.FromBase64String(id[2..])).Split('|');
                var master = ItemsOf(user).FirstOrDefault(i => i.Id == parts[0]);
                if (master != null)
                {
                    return Occurrence(master, new DateTime(long.Parse(parts[1], CultureInfo.InvariantCulture), DateTimeKind.Utc), out deletedOccurrence);
                }
            }
            catch (FormatException)
            {
            }
        }
        return null;
    }

    /// <summary>The exception for the occurrence that originally started then, or the occurrence itself.</summary>
    private static EwsItem Occurrence(EwsItem master, DateTime originalStart, out bool deleted)
    {
        deleted = Children(Child(master.Data, "DeletedOccurrences"), "DeletedOccurrence").Any(d => Utc(Value(d, "Start")) == originalStart);
        var modified = Children(Child(master.Data, "ModifiedOccurrences"), "Occurrence").FirstOrDefault(o => Utc(Value(o, "OriginalStart")) == originalStart);
        if (modified != null && Exceptions.TryGetValue((string)Child(modified, "ItemId").Attribute("Id"), out var exception))
        {
            return exception;
        }
        var duration = Utc(Value(master.Data, "End")) - Utc(Value(master.Data, "Start"));
        var data = new XElement(master.Data);
        foreach (var name in new[] { "Recurrence", "ModifiedOccurrences", "DeletedOccurrences" })
        {
            Set(data, name, null);
        }
        Set(data, "Start", originalStart.ToString(DateFormat, CultureInfo.InvariantCulture));
        Set(data, "End", (originalStart + duration).ToString(DateFormat, CultureInfo.InvariantCulture));
        var occurrence = new EwsItem
        {
            Id = OccurrenceId(master, originalStart), Data = data, Folder = master.Folder, Master = master,
            OriginalStart = originalStart, Seq = master.Seq, CreatedSeq = master.CreatedSeq, LastModified = master.LastModified
        };
        Normalize(occurrence);
        return occurrence;
    }

    /// <summary>Makes an occurrence an exception of its series, so that it can differ from it.</summary>
    private static EwsItem MakeException(EwsItem occurrence)
    {
        if (Exceptions.ContainsKey(occurrence.Id))
        {
            return occurrence;
        }
        occurrence.Id = NewId();
        Exceptions[occurrence.Id] = occurrence;
        Normalize(occurrence);
        Touch(occurrence);
        return occurrence;
    }

    /// <summary>Writes the exception's times into its series' ModifiedOccurrences.</summary>
    private static void RecordException(EwsItem exception)
    {
        var master = exception.Master;
        var list = Child(master.Data, "ModifiedOccurrences");
        if (list == null)
        {
            master.Data.Add(list = new XElement(T + "ModifiedOccurrences"));
        }
        Children(list, "Occurrence").FirstOrDefault(o => (string)Child(o, "ItemId").Attribute("Id") == exception.Id)?.Remove();
        list.Add(new XElement(T + "Occurrence",
            new XElement(T + "ItemId", new XAttribute("Id", exception.Id), new XAttribute("ChangeKey", exception.ChangeKey)),
            new XElement(T + "Start", Value(exception.Data, "Start")),
            new XElement(T + "End", Value(exception.Data, "End")),
            new XElement(T + "OriginalStart", exception.OriginalStart.ToString(DateFormat, CultureInfo.InvariantCulture))));
        Touch(master);
    }

    /// <summary>
    /// Applies the SetItemField changes to the item (an occurrence becomes an exception of its
    /// series). A new pattern drops the series' exceptions. The organizer's sending brings the
    /// attendees' copies up to date. Returns the item as stored.
    /// </summary>
    public static EwsItem Update(EwsItem item, IEnumerable<XElement> setItemFields, bool send)
    {
        if (item.Master != null)
        {
            item = MakeException(item);
        }
        var previous = Responses(item.Data);
        foreach (var change in setItemFields)
        {
            var name = ((string)Child(change, "FieldURI")?.Attribute("FieldURI") ?? "").Split(':').Last();
            var holder = change.Elements().FirstOrDefault(e => e.Name.LocalName != "FieldURI");
            Set(item.Data, name, Child(holder, name) is XElement value ? (value.HasElements || value.HasAttributes ? value : value.Value) : null);
            if (name == "Recurrence")
            {
                foreach (var modified in Children(Child(item.Data, "ModifiedOccurrences"), "Occurrence"))
                {
                    Exceptions.Remove((string)Child(modified, "ItemId").Attribute("Id"));
                }
                Set(item.Data, "ModifiedOccurrences", null);
                Set(item.Data, "DeletedOccurrences", null);
            }
            if (name == "MeetingTimeZone")
            {
                Set(item.Data, "TimeZone", (string)Child(item.Data, "MeetingTimeZone")?.Attribute("TimeZoneName"));
            }
        }
        NormalizeAttendees(item.Data, previous);
        Normalize(item);
        Touch(item);
        if (item.Master != null)
        {
            RecordException(item);
        }
        else if (send && Value(item.Data, "MyResponseType") == "Organizer")
        {
            Deliver(item);
        }
        return item;
    }

    /// <summary>
    /// Removes the item: a series or single item leaves its folder (the organizer's sending cancels
    /// it in the attendees' calendars), an occurrence or exception is deleted from its series.
    /// </summary>
    public static void Delete(EwsItem item, bool sendCancellations)
    {
        if (item.Master != null)
        {
            var master = item.Master;
            Exceptions.Remove(item.Id);
            Children(Child(master.Data, "ModifiedOccurrences"), "Occurrence")
                .FirstOrDefault(o => (string)Child(o, "ItemId").Attribute("Id") == item.Id)?.Remove();
            var deleted = Child(master.Data, "DeletedOccurrences");
            if (deleted == null)
            {
                master.Data.Add(deleted = new XElement(T + "DeletedOccurrences"));
            }
            deleted.Add(new XElement(T + "DeletedOccurrence", new XElement(T + "Start", item.OriginalStart.ToString(DateFormat, CultureInfo.InvariantCulture))));
            Touch(master);
            return;
        }
        Remove(item);
        if (sendCancellations && Value(item.Data, "MyResponseType") == "Organizer")
        {
            foreach (var copy in Copies(item))
            {
                Set(copy.Data, "IsCancelled", true);
                Touch(copy);
            }
        }
    }

    private static void Remove(EwsItem item)
    {
        foreach (var modified in Children(Child(item.Data, "ModifiedOccurrences"), "Occurrence"))
        {
            Exceptions.Remove((string)Child(modified, "ItemId").Attribute("Id"));
        }
        item.Folder.Items.Remove(item.Id);
        item.Folder.Deleted.Add(new EwsDeletion { ItemId = item.Id, CreatedSeq = item.CreatedSeq, Seq = ++_seq });
    }

    /// <summary>
    /// An attendee's answer (Accept, Tentative or Decline) to the meeting: it is kept as the
    /// attendee's MyResponseType and told to the organizer's meeting; a declined meeting leaves the
    /// attendee's calendar. For an occurrence only the attendee's own copy changes.
    /// </summary>
    public static void Respond(EwsItem item, string response)
    {
        var attendee = item.Folder.Owner;
        if (item.Master != null)
        {
            if (response == "Decline")
            {
                Delete(item, false);
                return;
            }
            item = MakeException(item);
            Set(item.Data, "MyResponseType", response);
            RecordException(item);
            return;
        }
        if (response == "Decline")
        {
            Remove(item);
        }
        else
        {
            Set(item.Data, "MyResponseType", response);
            Touch(item);
        }
        var organizer = Find(Value(Child(Child(item.Data, "Organizer"), "Mailbox"), "EmailAddress"));
        var uid = Value(item.Data, "UID");
        var organizerItem = organizer == null ? null : ItemsOf(organizer).FirstOrDefault(i => Value(i.Data, "UID") == uid && Value(i.Data, "MyResponseType") == "Organizer");
        if (organizerItem != null)
        {
            foreach (var a in Attendees(organizerItem.Data).Where(a => string.Equals(AttendeeEmail(a), attendee.Email, StringComparison.OrdinalIgnoreCase)))
            {
                Set(a, "ResponseType", response);
            }
            Touch(organizerItem);
        }
    }

    /// <summary>
    /// The folder's changes after change number since, oldest first, at most max of them:
    /// Create for items made after it, Update for the others that changed, Delete for known items
    /// that were removed. syncState is where the next call goes on.
    /// </summary>
    public static List<(string Kind, EwsItem Item, string DeletedId)> Changes(EwsFolder folder, long since, int max, out long syncState, out bool includesLast)
    {
        var all = folder.Items.Values.Where(i => i.Seq > since)
            .Select(i => (Seq: i.Seq, Change: (Kind: i.CreatedSeq > since ? "Create" : "Update", Item: i, DeletedId: (string)null)))
            .Concat(folder.Deleted.Where(d => d.Seq > since && d.CreatedSeq <= since)
                .Select(d => (Seq: d.Seq, Change: (Kind: "Delete", Item: (EwsItem)null, DeletedId: d.ItemId))))
            .OrderBy(c => c.Seq).ToList();
        var page = all.Take(max).ToList();
        includesLast = page.Count == all.Count;
        syncState = includesLast ? Math.Max(since, _seq) : page.Last().Seq;
        return page.Select(c => c.Change).ToList();
    }

    public static string Subscribe(XElement request)
    {
        var id = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        Subscriptions[id] = new XElement("Subscription", new XAttribute("Id", id), new XAttribute("Watermark", _seq), request);
        return id;
    }

    public static bool Unsubscribe(string id) => id != null && Subscriptions.Remove(id);

    public static List<XElement> AllSubscriptions()
    {
        lock (Lock)
        {
            return Subscriptions.Values.Select(s => new XElement(s)).ToList();
        }
    }

    /// <summary>Start times (UTC) of the series' occurrences as its pattern gives them, in order.</summary>
    public static IEnumerable<DateTime> OccurrenceStarts(EwsItem master)
    {
        var zone = TimeZoneInfo.Utc;
        try
        {
            var name = (string)Child(master.Data, "MeetingTimeZone")?.Attribute("TimeZoneName");
            if (!string.IsNullOrEmpty(name))
            {
                zone = TimeZoneInfo.FindSystemTimeZoneById(name);
            }
        }
        catch (TimeZoneNotFoundException)
        {
        }
        var start = TimeZoneInfo.ConvertTimeFromUtc(Utc(Value(master.Data, "Start")), zone);
        return MicrosoftRecurrence.Starts(RecurrenceJson(Child(master.Data, "Recurrence")), start, new DateTime(9000, 1, 1))
            .Select(local => TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), zone));
    }

    /// <summary>The EWS recurrence in Graph's patternedRecurrence form, which MicrosoftRecurrence expands.</summary>
    private static JsonObject RecurrenceJson(XElement recurrence)
    {
        var pattern = recurrence?.Elements().FirstOrDefault(e => e.Name.LocalName.EndsWith("Recurrence", StringComparison.Ordinal) && Child(e, "StartDate") == null);
        var range = recurrence?.Elements().FirstOrDefault(e => Child(e, "StartDate") != null);
        var type = pattern?.Name.LocalName.Replace("Recurrence", "") ?? "Daily";
        var days = new JsonArray();
        foreach (var day in (Value(pattern, "DaysOfWeek") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            var names = day switch
            {
                "Day" => Enum.GetNames<DayOfWeek>(),
                "Weekday" => ["Monday", "Tuesday", "Wednesday", "Thursday", "Friday"],
                "WeekendDay" => ["Saturday", "Sunday"],
                _ => new[] { day }
            };
            foreach (var name in names)
            {
                days.Add(name);
            }
        }
        var month = Value(pattern, "Month");
        return new JsonObject
        {
            ["pattern"] = new JsonObject
            {
                ["type"] = char.ToLowerInvariant(type[0]) + type[1..],
                ["interval"] = Value(pattern, "Interval") ?? "1",
                ["month"] = month == null ? null : (DateTime.ParseExact(month, "MMMM", CultureInfo.InvariantCulture).Month).ToString(CultureInfo.InvariantCulture),
                ["dayOfMonth"] = Value(pattern, "DayOfMonth"),
                ["daysOfWeek"] = days,
                ["index"] = Value(pattern, "DayOfWeekIndex")?.ToLowerInvariant()
            },
            ["range"] = new JsonObject
            {
                ["type"] = range?.Name.LocalName switch { "EndDateRecurrence" => "endDate", "NumberedRecurrence" => "numbered", _ => "noEnd" },
                ["startDate"] = Value(range, "StartDate")?[..10],
                ["endDate"] = Value(range, "EndDate")?[..10],
                ["numberOfOccurrences"] = Value(range, "NumberOfOccurrences")
            }
        };
    }
}
