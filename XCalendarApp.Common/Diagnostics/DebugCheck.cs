namespace XCalendarApp.Common.Diagnostics
{
    public class DebugCheck
    {
        public static void Assert(bool condition)
        {
            #if DEBUG
            if (!condition)
                System.Diagnostics.Debugger.Break();
            #endif
        }
    }
}
