/*
 * Copies a sequence into a Caliburn.Micro BindableCollection; null or empty input yields null
 * rather than an empty collection.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaroDor
{
    public static class SolnoRoEnumerableExtension
    {
        public static BindableCollection<T> ToBindableCollection<T>(this IEnumerable<T> source)
        {
            BindableCollection<T> result = null;
            // Count() walks the whole source once before the copy loop walks it again.
            if (source != null && source.Count() > 0)
            {
                result = new BindableCollection<T>();
                foreach (var item in source)
                {
                    result.Add(item);
                }
            }
            return result;
        }
    }
}
