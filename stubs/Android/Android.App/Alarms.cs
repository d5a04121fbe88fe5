// Stands in for Mono.Android's Android.App.AlarmManager and PendingIntent: alarms are recorded (host hook
// AlarmManager.Alarms) and fired by the host (FireDue), which sends their pending intents: a broadcast creates the
// receiver type of the intent and calls OnReceive, an activity intent goes to Context.StartActivity.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3
    }

    [Flags]
    public enum PendingIntentFlags
    {
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> _live = new List<PendingIntent>();

        private PendingIntent(string kind, int requestCode, Intent intent)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = intent;
        }

        /// <summary>"activity" or "broadcast".</summary>
        public string Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; private set; }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("activity", requestCode, intent, flags);

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("broadcast", requestCode, intent, flags);

        /// <summary>Android keeps one pending intent per (kind, request code, intent without extras): CancelCurrent
        /// replaces it, UpdateCurrent gives it the new extras, otherwise the existing one is returned.</summary>
        private static PendingIntent Get(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (_live)
            {
                var existing = _live.FirstOrDefault(p => p.Kind == kind && p.RequestCode == requestCode && FilterEquals(p.Intent, intent));
                if (existing != null && (flags & PendingIntentFlags.CancelCurrent) != 0)
                {
                    _live.Remove(existing);
                    existing.IsCanceled = true;
                    existing = null;
                }
                if (existing != null)
                {
                    if ((flags & PendingIntentFlags.UpdateCurrent) != 0) existing.Intent = intent;
                    return existing;
                }
                var created = new PendingIntent(kind, requestCode, intent);
                _live.Add(created);
                return created;
            }
        }

        internal static bool FilterEquals(Intent a, Intent b) =>
            a.Action == b.Action && a.DataString == b.DataString && a.Type == b.Type && a.ComponentType == b.ComponentType;

        public bool IsCanceled { get; private set; }

        /// <summary>Delivers the intent as the system does.</summary>
        public void Send() => Send(null);

        /// <summary>Delivers the intent completed by <paramref name="fillIn"/> (Intent.FillIn).</summary>
        public void Send(Intent fillIn)
        {
            if (IsCanceled) throw new CanceledException();
            var context = Application.Context;
            var intent = fillIn == null ? Intent : Intent.FillIn(fillIn);
            switch (Kind)
            {
                case "broadcast":
                    if (intent.ComponentType != null && typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType))
                        ((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType)).OnReceive(context, intent);
                    else
                        context.SendBroadcast(intent);
                    break;
                default:
                    context.StartActivity(intent);
                    break;
            }
        }

        public override bool Equals(object obj) => obj is PendingIntent p && p.Kind == Kind && p.RequestCode == RequestCode && FilterEquals(p.Intent, Intent);

        public override int GetHashCode() => HashCode.Combine(Kind, RequestCode, Intent.Action, Intent.DataString, Intent.ComponentType);

        public class CanceledException : Exception
        {
        }
    }

    public class AlarmManager : Java.Lang.Object
    {
        /// <summary>Host hook: the alarms set, one per pending intent.</summary>
        public List<Alarm> Alarms { get; } = new List<Alarm>();

        /// <summary>Host hook: whether the app may set exact alarms.</summary>
        public bool ExactAlarmsAllowed { get; set; } = true;

        public bool CanScheduleExactAlarms() => ExactAlarmsAllowed;

        private void Set(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation, bool exact, bool allowWhileIdle)
        {
            lock (Alarms)
            {
                Alarms.RemoveAll(a => a.Operation.Equals(operation));
                Alarms.Add(new Alarm(type, triggerAtMillis, intervalMillis, operation, exact, allowWhileIdle));
            }
        }

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, 0, operation, true, false);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Set(type, triggerAtMillis, 0, operation, true, true);

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) => Set(type, triggerAtMillis, intervalMillis, operation, false, false);

        public void Cancel(PendingIntent operation)
        {
            lock (Alarms) Alarms.RemoveAll(a => a.Operation.Equals(operation));
        }

        /// <summary>Host hook: fires the alarms that are due (all alarms when <paramref name="all"/>), in trigger order;
        /// a repeating alarm is set again one interval later. Returns the alarms fired.</summary>
        public IList<Alarm> FireDue(bool all = false)
        {
            List<Alarm> due;
            lock (Alarms)
            {
                due = Alarms.Where(a => all || a.IsDue).OrderBy(a => a.TriggerAtUtc).ToList();
                foreach (var alarm in due)
                {
                    Alarms.Remove(alarm);
                    if (alarm.IntervalMillis > 0)
                        Alarms.Add(new Alarm(alarm.Type, alarm.TriggerAtMillis + alarm.IntervalMillis, alarm.IntervalMillis, alarm.Operation, alarm.Exact, alarm.AllowWhileIdle));
                }
            }
            foreach (var alarm in due) alarm.Operation.Send();
            return due;
        }

        public sealed class Alarm
        {
            internal Alarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation, bool exact, bool allowWhileIdle)
            {
                Type = type;
                TriggerAtMillis = triggerAtMillis;
                IntervalMillis = intervalMillis;
                Operation = operation;
                Exact = exact;
                AllowWhileIdle = allowWhileIdle;
            }

            public AlarmType Type { get; }
            public long TriggerAtMillis { get; }
            public long IntervalMillis { get; }
            public PendingIntent Operation { get; }
            public bool Exact { get; }
            public bool AllowWhileIdle { get; }

            /// <summary>When the alarm goes off, in UTC (elapsed-realtime alarms counted from the host's start).</summary>
            public DateTime TriggerAtUtc => Type is AlarmType.Rtc or AlarmType.RtcWakeup
                ? DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).UtcDateTime
                : DateTime.UtcNow.AddMilliseconds(TriggerAtMillis - SystemClock.ElapsedRealtime());

            public bool IsDue => TriggerAtUtc <= DateTime.UtcNow;

            public override string ToString() => $"{Type} at {TriggerAtUtc:u}{(IntervalMillis > 0 ? $" every {IntervalMillis} ms" : "")}: {Operation.Kind} {Operation.Intent}";
        }
    }
}
