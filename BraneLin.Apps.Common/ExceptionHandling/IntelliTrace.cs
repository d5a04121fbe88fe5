/*
 * Keeps the most recent entries, each an action plus a text, in a fixed-size ring buffer and
 * renders them newest first as text for exception data. The two shared instances, one for events
 * and one for SQL, hold ten entries each.
 */
namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class IntelliTrace
    {
        public static IntelliTrace EventIntelliTrace { get; } = new IntelliTrace(10);

        public static IntelliTrace SqlIntelliTrace { get; } = new IntelliTrace(10);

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

        private const string TimeFormat = "HH:mm:ss.fffffff";

        public int Size { get; protected set; }

        private IntelliInfo[] Info;
        /// <summary>
        /// Slot of the newest entry; AddInfo writes to the slot after it, so the first entry goes
        /// to slot 1.
        /// </summary>
        private int currentIndex;

        public IntelliTrace(int size)
        {
            Size = size;
            currentIndex = 0;
            this.Info = new IntelliInfo[Size];
        }

        public void AddInfo(IntelliAction action, string info)
        {
            try
            {
                // Locking the array keeps writers and ToString, which reads the same slots, from
                // running at the same time.
                lock (Info)
                {
                    DateTime now = DateTime.Now;
                    int next = (currentIndex + 1) % Size;

                    Info[next].Time = now;
                    Info[next].Action = action;
                    Info[next].Info = info;

                    currentIndex = next;
                }
            }
            catch (Exception)
            {
            }
        }

        public override string ToString()
        {
            lock (Info)
            {
                string result = DateTime.Now.ToString(TimeFormat) + "-Start IntelliTrace" + Environment.NewLine;
                // Walks backwards over one full lap: with Size 10 and currentIndex 3, i runs from
                // 13 down to 4 and visits slots 3, 2, 1, 0, 9 … 4, newest to oldest; entries whose
                // Action is None are left out.
                for (int i = currentIndex + Size; i > currentIndex; i--)
                {
                    IntelliInfo info = Info[i % Size];
                    if (info.Action != IntelliAction.None)
                    {
                        result = result + Info[i % Size].ToString() + Environment.NewLine;
                    }
                }

                return result;
            }
        }
    }
}
