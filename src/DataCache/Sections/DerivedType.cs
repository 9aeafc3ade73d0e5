using System;
using System.Collections.Generic;
using System.Linq;
using Lanvonor.Instructions.Utility;
using Lanvonor.Variables;

namespace Lanvonor.DataCache.Sections
{
    /// <summary>
    /// Holds one derived type's elements and keeps Size as the end of its last-placed element.
    /// </summary>
    class DerivedType
    {
        int _maxOffset = -1;
        int _size;

        /// <summary>
        /// The name of the derived type
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// A dictionary containing the elements found
        /// in the derived type.  
        /// </summary>
        /// <remarks>
        /// I'm not sure if the UDT variable needs to be in the dictionary
        /// OR if the dictionary *could* be assiciated with the derived type
        /// rather than held in a subservient object.  It depends on if
        /// the type associated with the UDT defines itself as an array
        /// versus the UDT being an array (i.e., it's comprised of _the same
        /// type repeated_ over and over, or it's _not_, meaning we need
        /// individual variable entries [one for each] in the cache).  If,
        /// from a docs-perspective, we use an object (DerivedType in this
        /// case) that describes the UDT (i.e., the Type-object and the
        /// Element-object) then perhaps the dictionary can reside there.
        /// </remarks>
        public SortedDictionary<string, ElementDetails> Elements { get; set; }

        public bool Processed { get; set; }

        /// <summary>
        /// Indicates whether we have stepped through the definition and for variables defined
        /// as arrays, written their individual entries to the cache only once 
        /// </summary>
        public bool Displayed { get; set; }

        /// <summary>
        /// The size of the UDT, in bytes (if loaded via the UDT path and not via the CALL path)
        /// </summary>
        public int? Size { get; set; }

        public DerivedType()
        {
            CreateDictionary();
            Processed = false;
        }

        public DerivedType(string name)
        {
            CreateDictionary();
            Name = name;
            Size = null;
            Processed = false;
            Displayed = false;
        }

        void CreateDictionary()
        {
            // Element names are compared without regard to case, so "Val" and "VAL" collide.
            Elements = new SortedDictionary<string, ElementDetails>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns false and changes nothing for a duplicate name. Size counts only elements that
        /// carry layout info.
        /// </summary>
        public bool AddElement(string name, DataType type, ElementComents comments, UDTElementInfo udtElementInfo)
        {
            if (Elements.ContainsKey(name))
            {
                return false;
            }
            Elements.Add(name, new ElementDetails(type, comments, udtElementInfo));

            if (udtElementInfo != null)
            {
                int elSize = 0;
                if (udtElementInfo.SizeInBytes != null)
                {
                    elSize = (int)udtElementInfo.SizeInBytes;
                }
                else if (!type.IsDerived)
                {
                    var sd = new SizedData(name, type.FullType, 1);
                    // The size comes from bits, rounded down to whole bytes with a minimum of 1. A
                    // 1-bit BOOL counts as 1 byte, and 32 bits give 4 bytes.
                    elSize = Math.Max(sd.BitSize/8, 1);
                }
                else
                {
                    elSize = 0;
                }

                // Size is the byte offset plus the size of the element placed furthest out, so an
                // element at offset 8 with 4 bytes gives 12. A zero-sized element never updates
                // Size.
                if ((udtElementInfo.ByteOffset > _maxOffset) && (elSize > 0))
                {
                    _size = elSize;
                    _maxOffset = udtElementInfo.ByteOffset;
                    Size = _maxOffset + _size;
                }
            }

            return true;
        }
    }
}
