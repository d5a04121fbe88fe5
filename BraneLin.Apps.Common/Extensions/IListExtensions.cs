/*
 * List helpers that remove matching items in place and compare two string lists regardless of
 * order.
 */
namespace BraneLin.Apps.Common.Extensions
{
    public static class IListExtensions
    {
        public static bool DeleteAllWhere<T>(this IList<T> lst, Func<T, bool> predicate)
        {
            bool deleted = false;
            // Runs from the end so that RemoveAt never shifts an item that has not been visited
            // yet.
            for (int i = lst.Count - 1; i >= 0; i--)
            {
                T element = lst[i];
                if (predicate(element))
                {
                    lst.RemoveAt(i);
                    deleted = true;
                }
            }

            return deleted;
        }

        /// <summary>
        /// Sorts copies of both lists, so duplicates must match in count: {a,a,b} differs from
        /// {a,b,b}.
        /// </summary>
        public static bool IsEqualTo(this List<string> collection1, List<string> collection2)
        {
            if (collection1.Count != collection2.Count)
                return false;

            List<string> l1 = collection1.OrderBy(i => i).ToList();
            List<string> l2 = collection2.OrderBy(i => i).ToList();

            for (int i = 0; i < l1.Count; i++)
            {
                if (l1[i] != l2[i])
                    return false;
            }

            return true;
        }
    }
}
