/*
 * Collection helpers that do nothing, or return -1, when given a null source instead of throwing.
 * They work on any IEnumerable and walk it once in enumeration order.
 */
using System;
using System.Collections.Generic;

namespace RalletraControl.Common
{
    /// <summary>
    /// 集合扩展
    /// </summary>
    public static class EnumerableExtension
    {
        /// <summary>
        /// 依次添加多项
        /// </summary>
        public static void AddRange<T>(this ICollection<T> source, IEnumerable<T> items)
        {
            // A null target or a null items list leaves the target unchanged.
            if (source == null || items == null)
            {
                return;
            }
            foreach (var item in items)
            {
                source.Add(item);
            }
        }

        /// <summary>
        /// 对每一项执行操作
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
            {
                return;
            }
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// 对每一项执行操作(带索引)
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
        {
            if (source == null)
            {
                return;
            }
            var index = 0;
            foreach (var item in source)
            {
                // The index starts at 0 and goes up by one after each call.
                action(item, index++);
            }
        }

        /// <summary>
        /// 第一个满足条件的项的索引, 没有为 -1
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            if (source == null)
            {
                return -1;
            }
            // The index counts every item enumerated, not just matches; for ["a","b"] and p == "b"
            // the result is 1.
            var index = 0;
            foreach (var item in source)
            {
                // Enumeration stops at the first match, so later items are not evaluated.
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
