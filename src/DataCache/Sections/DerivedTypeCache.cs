/*
 * Flattens a named derived type into the dotted paths of all its elements. It descends into any
 * element whose base type is itself a cached type.
 */
using System;
using System.Collections.Generic;

namespace Lanvonor.DataCache.Sections
{
    internal class DerivedTypeCache
    {
        public SortedDictionary<string, DerivedType> Types { get { return _types; } }

        /// <summary>
        /// Case-insensitive keys, so element base types match cached type names in any casing.
        /// </summary>
        private SortedDictionary<string, DerivedType> _types = new SortedDictionary<string, DerivedType>(StringComparer.InvariantCultureIgnoreCase);

        public DerivedTypeCache()
        { }

        /// <summary>
        /// Returns null only when typeName is not cached; a cached type yields a list, which is
        /// empty if the type has no elements. Example: T has A of type U and B, and U has C;
        /// List("T", "x") gives x.A, x.A.C, x.B, each element followed directly by its own
        /// sub-paths.
        /// </summary>
        public List<string> List(string typeName, string baseName)
        {
            if (!Types.ContainsKey(typeName))
            {
                return null;
            }

            List<string> resultList = new List<string>();
            RecursiveList(resultList, typeName, baseName);
            return resultList;
        }

        private void RecursiveList(List<string> results, string typeName, string baseName)
        {
            if (!Types.ContainsKey(typeName))
            {
                return;
            }

            DerivedType de = Types[typeName];
            // Go through the elements of the type
            foreach (var e in de.Elements)
            {
                string nextBase = string.Format("{0}.{1}", baseName, e.Key.ToString());
                results.Add(string.Format(nextBase));
                // If the item is a derived type, go through its elements
                if (Types.ContainsKey(e.Value.DataType.BaseType))
                {
                    RecursiveList(results, e.Value.DataType.BaseType, nextBase);
                }

            }
        }
    }
}
