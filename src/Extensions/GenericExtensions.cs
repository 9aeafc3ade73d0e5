/*
 * Generic extension helpers: In tests whether a non-null value appears among its arguments, and
 * Shuffle reorders a list in place, Fisher–Yates style, walking from the end and swapping each
 * position with a random one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvonor.Extensions
{
    public static class GenericExtensions
    {
        public static bool In<T>(this T source, params T[] list)
        {
            if (source == null)
            {
                throw new ArgumentNullException("In<T> is null");
            }

            return list.Contains(source);
        }

        public static void Shuffle<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1)
            {
                n--;
                // The bound n + 1 lets k equal n, so an element may stay where it is.
                var k = ThreadSafeRandom.ThisThreadsRandom.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        } 
    }
}
