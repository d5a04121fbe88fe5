using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Wrapper class for all generic extension functions of System.Collections.ObjectModel.Collection.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Deletes all elements in the collection for which the given predicate function returns true.
        /// </summary>
        public static bool DeleteAllWhere<T>(this Collection<T> col, Func<T, bool> predicate)
        {
            bool removed = false;

            // Walks backwards so RemoveAt does not shift indices still to be visited. Returns true
            // if at least one item was removed.
            for (int i = col.Count - 1; i >= 0; i--)
            {
                var item = col[i];

                if (predicate(item) == true)
                {
                    col.RemoveAt(i);
                    removed = true;
                }
            }
            return removed;
        }
    }
}
