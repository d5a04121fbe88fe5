// Stands in for Mono.Android's Android.OS.Bundle: a key/value map.
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public Bundle() { }

        public ICollection<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;

        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutLong(string key, long value) => _values[key] = value;
        public void PutFloat(string key, float value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;

        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int v ? v : defaultValue;
        public long GetLong(string key, long defaultValue = 0) => Get(key) is long v ? v : defaultValue;
        public float GetFloat(string key, float defaultValue = 0) => Get(key) is float v ? v : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool v ? v : defaultValue;

        public override string ToString() => "Bundle[" + string.Join(", ", _values.Select(kv => kv.Key + "=" + kv.Value)) + "]";
    }
}

namespace Android.OS
{
    public interface IBinder
    {
    }

    public interface IParcelable
    {
    }
}
