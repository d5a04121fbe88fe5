using System;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Wrapper class for all Array extension functions
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Returns the index of the first element matching the match criterote.
        /// </summary>
        public static int IndexOf<T>(this T[] items, Func<T, bool> matches)
        {
            // Scans from the start and returns -1 when nothing matches or the array is empty.
            for (int i = 0; i < items.Length; i++)
            {
                if (matches(items[i]))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
