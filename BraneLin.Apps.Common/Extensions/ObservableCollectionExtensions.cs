using System.Collections.ObjectModel;

namespace BraneLin.Apps.Common.Extensions
{
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Makes thisCollection match newCollection in content and order with the least change: it
        /// removes, moves, updates or inserts, so observers see fine-grained notifications.
        /// Existing instances are kept, and their values are copied in from the new elements.
        /// </summary>
        public static void UpdateCollection<T>(this ObservableCollection<T> thisCollection, ObservableCollection<T> newCollection, Func<T, T, bool> areEqual,
            Action<T, T> updateValues)
        {
            // First remove all elements from this collection that are not in the newCollection
            for (int i = thisCollection.Count - 1; i >= 0; i--)
            {
                T current = thisCollection[i];
                if (!newCollection.Any(t => areEqual(t, current)))
                    thisCollection.RemoveAt(i);
            }

            // Now iterate over all elements in the newCollection and update them if they do exist 
            // in this collection or add them if they do not exist in this collection
            for (int i = 0; i < newCollection.Count; i++)
            {
                // After the removal pass, positions 0..i-1 already match, so any match found lies
                // at index i or later and Move only pulls items forward.
                T newElement = newCollection[i];
                int idx = thisCollection.FindElementAt(newElement, areEqual);

                if (idx >= 0)
                {
                    // Found in collection - check if it needs to be moved
                    if (i != idx)
                    {
                        thisCollection.Move(idx, i);
                    }

                    // Copy over properties
                    updateValues(thisCollection[i], newCollection[i]);
                }
                else
                {
                    // Not found in collection - add at position
                    thisCollection.Insert(i, newElement);
                }
            }
        }

        /// <summary>
        /// Returns the first match or -1. Duplicates under areEqual match only the first
        /// occurrence.
        /// </summary>
        private static int FindElementAt<T>(this ObservableCollection<T> thisCollection, T element, Func<T, T, bool> areEqual)
        {
            for (int i = 0; i < thisCollection.Count; i++)
            {
                if (areEqual(thisCollection[i], element))
                    return i;
            }

            return -1;
        }

        public static bool DeleteAllWhere<T>(this ObservableCollection<T> col, Func<T, bool> predicate)
        {
            bool deleted = false;
            for (int i = col.Count - 1; i >= 0; i--)
            {
                T element = col[i];
                if (predicate(element))
                {
                    col.RemoveAt(i);
                    deleted = true;
                }
            }

            return deleted;
        }
    }
}
