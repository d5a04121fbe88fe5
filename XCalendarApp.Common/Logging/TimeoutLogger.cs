/*
 * Keeps a timestamped trail of progress messages that can be attached to an exception's Data when
 * an operation fails. Each message goes to EventIntelliTrace at once and, unless frozen, is also
 * added to the in-memory list. AddDataToException sets the freeze, so messages added afterwards
 * are no longer stored in the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static XCalendarApp.Common.ExceptionHandling.IntelliTrace;

namespace XCalendarApp.Common.Logging
{
    public class TimeoutLogger
    {
        private List<Tuple<DateTime, string>> logMessages;

        private bool freezeMessages;
        public bool FreezeMessages
        {
            get => freezeMessages;
            set => freezeMessages = value;
        }

        public TimeoutLogger()
        {
            logMessages = new List<Tuple<DateTime, string>>();
        }

        public void AddMessage(string message)
        {
            // This is forwarded even when frozen; only the local list honors the freeze.
            EventIntelliTrace.AddInfo(ExceptionHandling.IntelliAction.Event, message);
            lock (this)
            {
                if (!freezeMessages)
                {
                    logMessages.Add(new Tuple<DateTime, string>(DateTime.Now, message));
                }
            }
        }
        public void AddDataToException(Exception ex)
        {
            freezeMessages = true;
            for (int i = 0; i < logMessages.Count; i++)
            {
                try
                {
                    var pair = logMessages[i];
                    // Keys follow list order as Log0, Log1 and so on; an entry whose Add fails,
                    // such as a key already present from an earlier call on the same exception, is
                    // skipped.
                    ex.Data.Add("Log" + i, pair.Item1.ToString("HH:mm:ss.fff") + ": " + pair.Item2);
                }
                catch { }
            }
        }

        public string GetLastMessage()
        {
            if (logMessages != null)
            {
                var message = logMessages.LastOrDefault();
                if (message != null)
                {
                    return message.Item2;
                }
            }
            return null;
        }
    }
}
