/*
 * Returns a new list with each element equal to oldValue swapped for newValue, so the source is
 * never modified.
 */
using System;
using System.Collections.Generic;

namespace IxnoNo.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Runs eagerly, unlike the Select-based helpers. Example: [1, 2, 1] with 1 replaced by 9
        /// gives [9, 2, 9].
        /// </summary>
        public static IEnumerable<T> Replace<T>(this IEnumerable<T> source, T oldValue, T newValue)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            List<T> lst = new List<T>();
            foreach (var item in source)
            {
                if (item.Equals(oldValue))
                {
                    lst.Add(newValue);
                }
                else
                {
                    lst.Add(item);
                }
            }

            return lst;
        }
    }
}
