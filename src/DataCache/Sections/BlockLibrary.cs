/*
 * Stores block definitions by name in a case-insensitive sorted dictionary, which StructuredText
 * checks to accept custom function block names. Add returns false on a duplicate name instead of
 * throwing, and Get returns null for an unknown name. Dump lists each definition's ToString on its
 * own line in name order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Lanvonor.DataCache.Sections
{
    internal class BlockLibrary
    {
        private SortedDictionary<string, BlockDef> _items = new SortedDictionary<string, BlockDef>(StringComparer.InvariantCultureIgnoreCase);

        public BlockLibrary()
        {
        }

        public bool Add(BlockDef block)
        {
            if (_items.ContainsKey(block.Name))
                return false;

            _items.Add(block.Name, block);
            return true;
        }

        public bool Contains(string name)
        {
            return _items.ContainsKey(name);
        }

        public BlockDef Get(string name)
        {
            if (_items.ContainsKey(name))
                return _items[name];

            return null;
        }

        public string Dump()
        {
            StringBuilder builder = new StringBuilder();

            foreach (var item in _items.Values)
                builder.AppendLine(item.ToString());

            return builder.ToString();
        }
    }
}
