/*
 * Two list helpers: removing every element that matches a predicate in place, and comparing two
 * string lists as multisets by sorting copies and checking them position by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Wrapper class for all General extension functions.
    /// </summary>
    public static class IListExtensions
    {
        #region IList

        /// <summary>
        /// Deletes all elements in the list for which the given predicate function returns true.
        /// </summary>
        public static bool DeleteAllWhere<T>(this IList<T> lst, Func<T, bool> predicate)
        {
            bool removed = false;

            // Iterating from the end keeps the indices of items not yet visited valid after
            // RemoveAt; removing index 3 of 5 shifts only the item at index 4, which has already
            // been checked.
            for (int i = lst.Count - 1; i >= 0; i--)
            {
                var item = lst[i];

                if (predicate(item) == true)
                {
                    lst.RemoveAt(i);
                    removed = true;
                }
            }

            return removed;
        }

        #endregion IList

        #region IEnumerable

        /// <summary>
        /// Order is ignored but duplicates count: [a, a, b] and [a, b, b] differ after sorting.
        /// Neither list is modified, and null elements sort first.
        /// </summary>
        public static bool IsEqualTo(this List<string> collection1, List<string> collection2)
        {
            if (collection1.Count != collection2.Count)
                return false;

            var list1 = collection1.OrderBy(i => i).ToList();
            var list2 = collection2.OrderBy(i => i).ToList();

            for (int i = 0; i < list1.Count; i++)
            {
                // Both lists are sorted with the same comparer, so equal multisets line up and
                // this position-by-position value comparison succeeds.
                if (list1[i] != list2[i])
                    return false;
            }

            return true;
        }

        #endregion IEnumerable
    }
}
