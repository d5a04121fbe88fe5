// Stands in for Mono.Android's Android.Content.Intent: action, data, type, categories, flags, extras and the
// component (a managed type, ComponentType, which the host uses to deliver the intent).
using Android.Content.PM;

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        NoHistory = 1073741824,
        MultipleTask = 134217728,
        NewTask = 268435456,
        NewDocument = 524288
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionInsert = "android.intent.action.INSERT";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        private Dictionary<string, object> _extras = new Dictionary<string, object>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Intent(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type).Name);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Scheme => Data?.Scheme;

        public string Type { get; private set; }

        public ActivityFlags Flags { get; private set; }

        public ComponentName Component { get; private set; }

        /// <summary>Host hook: the managed activity/receiver/service type the intent was made for.</summary>
        public Type ComponentType { get; private set; }

        /// <summary>Host hook: the extras.</summary>
        public IDictionary<string, object> Extras => _extras;

        public Intent SetAction(string action) { Action = action; return this; }

        /// <summary>
        /// Android's setData also clears any type set before; here the type is kept.
        /// </summary>
        public Intent SetData(Android.Net.Uri uri) { Data = uri; return this; }

        /// <summary>
        /// Android's setType also clears any data set before; here the data is kept.
        /// </summary>
        public Intent SetType(string type) { Type = type; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, bool value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, int[] value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Android.OS.Bundle value) { _extras[name] = value; return this; }

        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v as string : null;
        public bool GetBooleanExtra(string name, bool defaultValue) => _extras.TryGetValue(name, out var v) && v is bool b ? b : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => _extras.TryGetValue(name, out var v) && v is long l ? l : defaultValue;
        public int[] GetIntArrayExtra(string name) => _extras.TryGetValue(name, out var v) ? v as int[] : null;
        public Android.OS.Bundle GetBundleExtra(string name) => _extras.TryGetValue(name, out var v) ? v as Android.OS.Bundle : null;
        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        /// <summary>A copy of this intent whose missing action, data and type come from <paramref name="other"/>, with
        /// its extras added (Android's fillIn with no flags).</summary>
        public Intent FillIn(Intent other)
        {
            // Android's fillIn changes this intent in place and returns a flags mask; this stub
            // leaves this intent unchanged and returns a copy.
            var copy = (Intent)MemberwiseClone();
            copy._extras = new Dictionary<string, object>(_extras);
            copy.Action ??= other.Action;
            // Android fills data and type together, only when this intent has neither; here each
            // is filled on its own.
            copy.Data ??= other.Data;
            copy.Type ??= other.Type;
            foreach (var extra in other._extras) copy._extras[extra.Key] = extra.Value;
            return copy;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser._extras[ExtraIntent] = target;
            if (title != null) chooser._extras[ExtraTitle] = title;
            return chooser;
        }

        /// <summary>The activity that would take the intent: the component if set, otherwise what the package
        /// manager's host table says (see PackageManager.ResolvableActions).</summary>
        public ComponentName ResolveActivity(PackageManager pm) => Component ?? pm.ResolveActivity(this, 0)?.ComponentName;

        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Flags != 0) parts.Add("flg=0x" + ((int)Flags).ToString("x"));
            if (Component != null) parts.Add("cmp=" + Component.ClassName);
            if (_extras.Count > 0) parts.Add("extras={" + string.Join(", ", _extras.Select(kv => kv.Key + "=" + kv.Value)) + "}");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, string className)
        {
            PackageName = context?.PackageName ?? Context.AppPackageName;
            ClassName = className;
        }

        public string PackageName { get; }
        public string ClassName { get; }

        public override bool Equals(object obj) => obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName;
        public override int GetHashCode() => (PackageName + "/" + ClassName).GetHashCode();
        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException() { }
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Label { get; set; }
    }
}
