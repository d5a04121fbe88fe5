namespace CalDav.iCalendar
{
    /// <summary>
    /// A VALARM: Action is the ACTION text as written, e.g. "DISPLAY", "AUDIO" or "EMAIL".
    /// </summary>
    public class Alarm
    {
        public string Action { get; set; }
        public string Description { get; set; }
        public Trigger Trigger { get; set; }

        internal Alarm Clone()
        {
            return new Alarm
            {
                Action = Action,
                Description = Description,
                Trigger = Trigger == null ? null : new Trigger { Duration = Trigger.Duration, DateTime = Trigger.DateTime?.Clone() }
            };
        }
    }
}
