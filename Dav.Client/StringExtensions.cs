/*
 * Adds an item to a list unless it is null or already present, returning the same list.
 */
using System;
using System.Collections.Generic;

namespace Dav.Client
{
    static class StringExtensions
    {
        internal static List<T> AddIfNotExists<T>(this List<T> lst, T item)
        {
            // Contains uses the default equality of T.
            if (item != null && !lst.Contains(item))
                lst.Add(item);
            return lst;
        }
    }
}
