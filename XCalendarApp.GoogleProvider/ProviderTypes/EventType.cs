/*
 * Holds string constants for the event type values an event may carry; they are internal to this
 * assembly.
 */
using Newtonsoft.Json;

namespace XCalendarApp.GoogleProvider.ProviderTypes
{
    internal static class EventType
    {
        public const string Default = "default";
        public const string OutOfOffice = "outOfOffice";
        public const string FocusTime = "focusTime";
        public const string WorkingLocation = "workingLocation";
    }
}
