using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Permits the ObservableCollection to update individual items, which allows for a smoothier update of itemscontrols using that collection.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// The value of this collection is replaced with newCollection. Changes in the collection are reported to it's observers. This is to enable smooth displaying of the changes.
        /// </summary>
        public static void UpdateCollection<T>(this ObservableCollection<T> thisCollection, ObservableCollection<T> newCollection, Func<T, T, bool> areEqual, Action<T, T> updateValues)
        {
            // First pass removes items with no match in newCollection. It walks backwards so the
            // remaining indices stay valid.
            for (int i = thisCollection.Count - 1; i >= 0; i--)
            {
                var current = thisCollection[i];
                if (!newCollection.Any(t => areEqual(t, current)))
                {
                    thisCollection.RemoveAt(i);
                }
            }

            // After step i, the first i+1 items match newCollection in order. Existing items are
            // moved rather than replaced, so observers see moves and in-place updates.
            for (int i = 0; i < newCollection.Count; i++)
            {
                var exisingElement = newCollection[i];
                var index = thisCollection.FindElementAt(exisingElement, areEqual);
                if (index >= 0)
                {
                    if (index != i)
                    {
                        thisCollection.Move(index, i);
                    }
                    // The existing instance is kept. updateValues receives it together with its
                    // new counterpart.
                    updateValues(thisCollection[i], newCollection[i]);
                }
                else
                {
                    // Unmatched items are inserted as the new collection's own instance.
                    thisCollection.Insert(i, exisingElement);
                }
            }
        }

        /// <summary>
        /// Linear search, so the whole update grows quadratically with collection size.
        /// </summary>
        private static int FindElementAt<T>(this ObservableCollection<T> thisCollection, T element, Func<T, T, bool> areEqual)
        {
            for (int i = 0; i < thisCollection.Count; i++)
            {
                if (areEqual(thisCollection[i], element))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Deletes all elements in the list for which the given predicate function returns true.
        /// </summary>
        public static bool DeleteAllWhere<T>(this ObservableCollection<T> col, Func<T, bool> predicate)
        {
            bool removed = false;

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
