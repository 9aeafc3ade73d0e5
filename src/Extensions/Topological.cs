using System;
using System.Collections.Generic;

namespace Lanvonor.Extensions
{
    /// <summary>
    /// Orders items depth-first so each item comes after what its dependencies function returns,
    /// including dependencies absent from the source; otherwise items appear in the order first
    /// reached. The whole result is built eagerly into a list before returning.
    /// </summary>
    public static class Topological
    {
        public static IEnumerable<T> TSort<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> dependencies, IEqualityComparer<T> comparer = null) 
        {
            var sorted = new List<T>();
            var visited = new HashSet<T>(comparer);
            foreach (var item in source)
            {
                // Items are compared by the given comparer, or the default equality, so equal items
                // are emitted once.
                Visit(item, visited, sorted, dependencies);
            }
            return sorted;
        }
        private static void Visit<T>(T item, HashSet<T> visited, List<T> sorted, Func<T, IEnumerable<T>> dependencies)
        {
            if (!visited.Contains(item))
            {
                // Marking before recursing stops revisits, so a cycle ends at the first repeated
                // item instead of recursing forever; on a cycle, one dependency then follows its
                // dependent.
                visited.Add(item);
                foreach (var dep in dependencies(item))
                {
                    Visit(dep, visited, sorted, dependencies);
                }
                sorted.Add(item);
            }
        }
    }
}
