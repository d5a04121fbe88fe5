/*
 * Fixed-size ring buffers of timestamped action records, with two shared ten-slot instances, one
 * for events and one for SQL. AddInfo overwrites the oldest slot under a lock on the array, and
 * ToString renders a header line plus the non-empty entries, newest first. GlobalExceptionHandler
 * stores that text in an exception's Data when it handles an error.
 */
using System;

namespace XCalendarApp.Common.ExceptionHandling
{
    public class IntelliTrace
    {
        public static IntelliTrace EventIntelliTrace { get; } = new IntelliTrace(10);
        public static IntelliTrace SqlIntelliTrace { get; } = new IntelliTrace(10);

        const string TimeFormat = "HH:mm:ss.fffffff";

        private IntelliInfo[] Info;
        /// <summary>
        /// Index of the most recently written slot; it starts at 0 while slot 0 is still empty, so
        /// the first write lands in slot 1.
        /// </summary>
        private int currentIndex;

        public int Size { get; protected set; }


        public IntelliTrace(int size)
        {
            Size = size;
            currentIndex = 0;
            Info = new IntelliInfo[Size];
        }

        public void AddInfo(IntelliAction action, string info)
        {
            try
            {
                lock (Info)
                {
                    var time = DateTime.Now;
                    // Advances with wraparound: with Size 10, index 9 moves to 0, overwriting the
                    // oldest entry once the buffer is full.
                    int nextIndex = (currentIndex + 1) % Size;
                    // IntelliInfo is a struct, so these assignments write into the array slot
                    // itself rather than into a copy.
                    Info[nextIndex].Time = time;
                    Info[nextIndex].Action = action;
                    Info[nextIndex].Info = info;
                    currentIndex = nextIndex;
                }
            }
            catch (Exception)
            {
                //Do nothing. Cannot handle exception with exception handler - recursion issues.
            }
        }

        public override string ToString()
        {
            // Locks the same array as AddInfo, so a snapshot never sees a half-written entry.
            lock (Info)
            {
                string res = DateTime.Now.ToString(TimeFormat) + "-Start IntelliTrace" + Environment.NewLine;
                // Visits every slot once, from the newest entry back to the oldest. Slots whose
                // Action is None are skipped.
                for (int i = currentIndex + Size; i > currentIndex; i--)
                {
                    var it = Info[i % Size];
                    if (it.Action != IntelliAction.None)
                    {
                        res += Info[i % Size].ToString() + Environment.NewLine;
                    }
                }
                return res;
            }

        }

        /// <summary>
        /// Value type stored inline in the array; a slot that was never written holds default Time
        /// and Action and a null Info.
        /// </summary>
        private struct IntelliInfo
        {
            public DateTime Time { get; set; }
            public IntelliAction Action { get; set; }
            public string Info { get; set; }


            public override string ToString()
            {
                return Time.ToString(TimeFormat) + "-" + Action.ToString() + "-" + Info;
            }
        }

    }
}
