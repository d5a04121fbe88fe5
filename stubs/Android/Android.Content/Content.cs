// Stands in for Mono.Android's Android.Content clipboard, content resolver/provider, shared preferences and the
// dialog button types and click data.
// Host hooks: ContentResolver.App.Contents / ContentFiles / QueryResults hold what content:// URIs answer; SharedPreferences keep
// their values in memory and in DataDirectory/shared_prefs/NAME.json, so that a restarted app finds them
// (SharedPreferencesStore.Get(name) gives a file's values to the host).
using Android.Database;

namespace Android.Content
{
    public class ClipData : Java.Lang.Object
    {
        private readonly List<Item> _items = new List<Item>();

        public ClipData(string label, Item item)
        {
            Label = label;
            _items.Add(item);
        }

        public string Label { get; }

        public Item GetItemAt(int index) => _items[index];

        public static ClipData NewPlainText(string label, string text) => new ClipData(label, new Item(text));

        public class Item : Java.Lang.Object
        {
            public Item(string text) { Text = text; }

            public string Text { get; }
        }
    }

    public class ClipboardManager : Java.Lang.Object
    {
        public ClipData PrimaryClip { get; set; }
    }

    public class ContentResolver : Java.Lang.Object
    {
        internal static ContentResolver App { get; } = new ContentResolver();

        /// <summary>Host hook: the bytes each content:// URI holds (file:// and plain paths read the file).</summary>
        public static Dictionary<string, byte[]> Contents { get; } = new Dictionary<string, byte[]>();

        /// <summary>Host hook: the files that content:// URIs of other apps' providers serve, as they are when opened.</summary>
        public static Dictionary<string, string> ContentFiles { get; } = new Dictionary<string, string>();

        /// <summary>Host hook: the rows a query on a URI answers.</summary>
        public static Dictionary<string, ICursor> QueryResults { get; } = new Dictionary<string, ICursor>();

        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            lock (Contents)
            {
                if (Contents.TryGetValue(uri.ToString(), out var bytes)) return new MemoryStream(bytes, false);
                if (ContentFiles.TryGetValue(uri.ToString(), out var file)) return System.IO.File.OpenRead(file);
            }
            if (uri.Scheme == "file") return System.IO.File.OpenRead(uri.Path);
            throw new FileNotFoundException("No content for " + uri);
        }

        public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // Projection, selection, arguments and sort order are ignored and the registered
            // cursor comes back as is, the same object on each query, where Android's provider
            // filters and sorts the rows.
            lock (QueryResults) return QueryResults.TryGetValue(uri.ToString(), out var cursor) ? cursor : null;
        }
    }

    public interface ISharedPreferences : IDisposable
    {
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor : IDisposable
    {
        bool Commit();
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
    }

    /// <summary>The in-memory preference files of the app, by name. Reading a value of another type than the one
    /// stored throws InvalidCastException, as Android's ClassCastException.</summary>
    public sealed class SharedPreferencesStore : Java.Lang.Object, ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferencesStore> _files = new Dictionary<string, SharedPreferencesStore>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private readonly string _path;

        private SharedPreferencesStore(string path)
        {
            _path = path;
            if (!System.IO.File.Exists(path)) return;
            var stored = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(path));
            foreach (var entry in stored)
            {
                var text = entry.Value[1];
                _values[entry.Key] = entry.Value[0] switch
                {
                    "bool" => bool.Parse(text),
                    "int" => int.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
                    "long" => long.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
                    "float" => float.Parse(text, System.Globalization.CultureInfo.InvariantCulture),
                    _ => (object)text
                };
            }
        }

        private void Save()
        {
            var stored = _values.ToDictionary(kv => kv.Key, kv => kv.Value switch
            {
                bool b => new[] { "bool", b.ToString() },
                int i => new[] { "int", i.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                long l => new[] { "long", l.ToString(System.Globalization.CultureInfo.InvariantCulture) },
                float f => new[] { "float", f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) },
                _ => new[] { "string", (string)kv.Value }
            });
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            System.IO.File.WriteAllText(_path, System.Text.Json.JsonSerializer.Serialize(stored));
        }

        /// <summary>Host hook: the preference file of that name (created empty on first use).</summary>
        public static SharedPreferencesStore Get(string name)
        {
            lock (_files)
            {
                if (!_files.TryGetValue(name, out var file))
                    _files[name] = file = new SharedPreferencesStore(Path.Combine(Context.DataDirectory, "shared_prefs", name + ".json"));
                return file;
            }
        }

        /// <summary>Host hook: a copy of the stored values.</summary>
        public IDictionary<string, object> All
        {
            get { lock (_values) return new Dictionary<string, object>(_values); }
        }

        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private T Read<T>(string key, T defValue)
        {
            lock (_values) return _values.TryGetValue(key, out var v) ? (T)v : defValue;
        }

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);

        private sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            private readonly SharedPreferencesStore _store;
            private readonly Dictionary<string, object> _changes = new Dictionary<string, object>();
            private readonly HashSet<string> _removals = new HashSet<string>();

            public Editor(SharedPreferencesStore store) { _store = store; }

            private ISharedPreferencesEditor Put(string key, object value)
            {
                if (value == null) _removals.Add(key);
                else _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) { _removals.Add(key); return this; }

            public bool Commit()
            {
                lock (_store._values)
                {
                    // Removals go first, then every put, so a key both put and removed in one edit
                    // keeps the put value whatever the call order, where Android keeps only the
                    // later call.
                    foreach (var key in _removals) _store._values.Remove(key);
                    foreach (var change in _changes) _store._values[change.Key] = change.Value;
                    _store.Save();
                }
                _changes.Clear();
                _removals.Clear();
                // Always true: a failed write throws out of Save rather than returning false as on
                // Android.
                return true;
            }
        }
    }

    public abstract class ContentProvider : Java.Lang.Object
    {
    }

    public enum DialogButtonType
    {
        Positive = -1,
        Negative = -2,
        Neutral = -3
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }

        public int Which { get; }
    }
}
