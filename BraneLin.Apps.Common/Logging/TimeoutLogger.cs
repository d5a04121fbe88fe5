/*
 * Keeps an in-memory trail of timestamped messages and also sends each one to EventIntelliTrace.
 * AddDataToException freezes the trail and copies it into an exception's Data dictionary, so the
 * steps leading up to a failure travel with that exception. GetLastMessage reports the latest
 * step, or null when nothing has been recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.ExceptionHandling;
using static BraneLin.Apps.Common.ExceptionHandling.IntelliTrace;

namespace BraneLin.Apps.Common.Logging;

public class TimeoutLogger
{
    private List<System.Tuple<DateTime, string>> logMessages;
    public TimeoutLogger()
    {
        logMessages = new List<Tuple<DateTime, string>>();
    }

    private bool freezeMessages;
    public bool FreezeMessages
    {
        get => freezeMessages;
        set => freezeMessages = value;
    }

    public void AddMessage(string message)
    {
        EventIntelliTrace.AddInfo(IntelliAction.Event, message);

        // The lock orders concurrent additions. The freeze check sits inside it, so no message
        // slips in after a freeze has been seen.
        lock (this)
        {
            if (!freezeMessages)
            {
                logMessages.Add(new(System.DateTime.Now, message));
            }
        }
    }

    public void AddDataToException(Exception ex)
    {
        // Freezing first stops new messages from being added to the list while it is copied. It
        // also keeps the trail fixed for any later call.
        freezeMessages = true;
        for (int i = 0; i < logMessages.Count; i++)
        {
            try
            {
                var item = logMessages[i];
                // Keys run Log0, Log1 and onward in insertion order, with values in the form
                // "HH:mm:ss.fff: text". The empty catch drops entries that Data.Add rejects, such
                // as a duplicate key on a second call with the same exception.
                ex.Data.Add("Log" + i, item.Item1.ToString("HH:mm:ss.fff") + ": " + item.Item2);
            }
            catch
            {
            }
        }
    }

    public string GetLastMessage()
    {
        if (logMessages != null)
        {
            // LastOrDefault returns null on an empty list because Tuple is a reference type, so an
            // empty trail gives null.
            var logMessage = logMessages.LastOrDefault();
            if (logMessage != null)
            {
                return logMessage.Item2;
            }
        }

        return null;
    }
}
