/*
 * Keeps each POU once under its name, compared without regard to case and held in sorted order,
 * and works out which POUs are called by others. Add rejects duplicate names with false, and Get
 * returns null for unknown names. SetCallStatus only sees POUs already added, because a call to a
 * POU not in the cache is skipped.
 */
using Lanvonor.POU;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvonor.DataCache.Sections
{
    internal class PouCache
    {
        public SortedDictionary<string, Pou> Pous { get { return _pous; } }
        private SortedDictionary<string, Pou> _pous = new SortedDictionary<string, Pou>(StringComparer.InvariantCultureIgnoreCase);

        public PouCache()
        {
        }

        public bool Add(Pou pou)
        {
            if (_pous.ContainsKey(pou.Name))
            {
                return false;
            }

            _pous.Add(pou.Name, pou);
            return true;
        }

        public bool Contains(string name)
        {
            return _pous.ContainsKey(name);
        }

        public Pou Get(string name)
        {
            if (_pous.ContainsKey(name))
                return _pous[name];

            return null;
        }

        public List<string> Names
        {
            get
            {
                // Returns a new list of the names, in sorted order, taken at the time of the call.
                return _pous.Keys.ToList();
            }
        }

        //  Mark POUs that are called
        public void SetCallStatus()
        {
            // Each name in a POU's CallTypes that matches a cached POU marks that POU as called.
            // Unknown names are ignored, and flags are only set here, never cleared.
            foreach (Pou pou in _pous.Values)
            {
                var callingList = pou.InstructionCache.CallTypes;

                foreach (string caller in callingList)
                {
                    if (_pous.ContainsKey(caller))
                        _pous[caller].IsCalled = true;
                }
            }
        }

        public HashSet<string> CallStatus(bool called = true)
        {
            HashSet<string> pouList = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (Pou pou in _pous.Values)
            {
                // With called true this returns the names of called POUs, and with false the names
                // of the rest; the set ignores case like the cache.
                if ((pou.IsCalled && called) || (!pou.IsCalled && !called))
                {
                    pouList.Add(pou.Name);
                }
            }

            return pouList;
        }
    }
}
