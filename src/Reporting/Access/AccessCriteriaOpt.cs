/*
 * Holds one tri-state filter flag for each of seven access kinds (input scan, output scan, read,
 * computed read, write, computed write, block). The flags are filled from a string of letter codes
 * or from a list of access types, and any kind not mentioned stays Ignore. Each constructor calls
 * SetDefaults before Validate. A rejected input leaves the flags that were parsed before the bad
 * entry in place and makes IsValid false. Dump1 renders every non-Ignore flag back to letters or
 * words, Dump2 renders only the Set ones, and Factory turns a slash-separated option string into
 * one instance per segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static Lanvonor.Variables.Access;
using Lanvonor.Variables;
using System.Text.RegularExpressions;

namespace Lanvonor.Reporting.Access
{
    internal class AccessCriteriaOpt
    {
        /// <summary>
        /// Factory passes this to Regex.Split as a pattern. A slash has no special meaning in a
        /// regular expression, so the split happens on literal slashes.
        /// </summary>
        static public string CriteriaSplit = "/";

        /// <summary>
        /// Ignore means the kind did not appear in the input. Set comes from an uppercase letter or
        /// a list entry, and NotSet comes only from a lowercase letter.
        /// </summary>
        public enum State
        {
            Ignore,
            Set,
            NotSet
        }

        /// <summary>
        /// True after SetDefaults, and false only when Validate rejected the input given to the
        /// constructor.
        /// </summary>
        private bool _isValid;
        /// <summary>
        /// Raised each time Validate moves any flag away from Ignore. It is therefore true for
        /// every non-empty valid input, and also for a rejected input whose first code was accepted
        /// before the failure.
        /// </summary>
        private bool _hasForces;

        /// <summary>
        /// Uses the compact form, so the letters always come in a fixed order whatever the input
        /// order was. For example, input "wR" gives Read Set and Write NotSet, and Criteria returns
        /// "Rw".
        /// </summary>
        public string Criteria
        {
            get
            {
                return Dump1(false);
            }
        }
        public bool IsValid
        {
            get
            {
                return _isValid;
            }
        }
        public bool HasForces
        {
            get
            {
                return _hasForces;
            }
        }
        public State InputScan
        {
            get;
            set;
        }
        public State OutputScan
        {
            get;
            set;
        }
        public State Read
        {
            get;
            set;
        }
        public State ComputedRead
        {
            get;
            set;
        }
        public State Write
        {
            get;
            set;
        }
        public State ComputedWrite
        {
            get;
            set;
        }
        public State Block
        {
            get;
            set;
        }
        /// <summary>
        /// SetDefaults makes this true, and neither Validate overload changes it.
        /// </summary>
        public bool Accumulate
        {
            get;
            set;
        }
        /// <summary>
        /// Criteria read from a force file; every variable they are applied to is marked forced.
        /// </summary>
        public bool Forced
        {
            // No constructor assigns this, so it stays false until a caller sets it.
            get;
            set;
        }

        /// <summary>
        /// Every constructor must call this before Validate, because Validate treats any flag that
        /// is not Ignore as a duplicate code. _hasForces is not touched here and keeps its field
        /// default of false.
        /// </summary>
        protected void SetDefaults()
        {
            InputScan = State.Ignore;
            OutputScan = State.Ignore;
            Read = State.Ignore;
            ComputedRead = State.Ignore;
            Write = State.Ignore;
            ComputedWrite = State.Ignore;
            Block = State.Ignore;
            Accumulate = true;
            _isValid = true;
        }
		public AccessCriteriaOpt()
		{
			SetDefaults();
		}
        /// <summary>
        /// Entries in the list can only produce Set. A null or empty list is valid and leaves every
        /// flag at Ignore.
        /// </summary>
        public AccessCriteriaOpt(List<AccessType> criteria)
		{
			SetDefaults();
            _isValid = Validate(criteria);
        }

        /// <summary>
        /// A null or whitespace-only string is valid and leaves every flag at Ignore.
        /// </summary>
        public AccessCriteriaOpt(string criteria)
		{
			SetDefaults();
            _isValid = Validate(criteria);
        }

        /// <summary>
        /// Each access type may appear at most once. A second occurrence returns false at once and
        /// keeps the flags already assigned. For example, [Read, Write, Read] leaves Read and Write
        /// Set and fails on the third entry. Any value outside the seven handled cases also fails
        /// through the default branch.
        /// </summary>
        private bool Validate(List<AccessType> criteria)
        {
            if ( criteria == null || criteria.Count == 0 )
            {
                return true;
            }

            foreach (AccessType candidate in criteria)
            {
                switch (candidate)
                {
                    case AccessType.Block:
                        if (Block != State.Ignore)
                        {
                            return false;
                        }
                        Block = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.ComputedRead:
                        if (ComputedRead != State.Ignore)
                        {
                            return false;
                        }
                        ComputedRead = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.ComputedWrite:
                        if (ComputedWrite != State.Ignore)
                        {
                            return false;
                        }
                        ComputedWrite = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.InputScan:
                        if (InputScan != State.Ignore)
                        {
                            return false;
                        }
                        InputScan = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.OutputScan:
                        if (OutputScan != State.Ignore)
                        {
                            return false;
                        }
                        OutputScan = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.Read:
                        if (Read != State.Ignore)
                        {
                            return false;
                        }
                        Read = State.Set;
                        _hasForces = true;
                        break;
                    case AccessType.Write:
                        if (Write != State.Ignore)
                        {
                            return false;
                        }
                        Write = State.Set;
                        _hasForces = true;
                        break;
                    default:
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The string is trimmed, and each remaining character is one case-sensitive code. The
        /// uppercase and lowercase letters for a kind share one flag, so "rR" fails: 'r' sets Read
        /// to NotSet, and 'R' then finds it is not Ignore. An inner space or any other character
        /// fails through the default branch. For example, "IrX" gives InputScan Set, Read NotSet,
        /// ComputedWrite Set and the rest Ignore, and it is valid.
        /// </summary>
        private bool Validate(string criteria)
        {
            if (criteria == null || criteria.Trim().Length == 0)
            {
                return true;
            }
            else
            {
                string candidates = criteria.Trim();
                foreach (char candidate in candidates)
                {
                    switch (candidate)
                    {
                        case 'i':
                            if ( InputScan != State.Ignore )
                            {
                                return false;
                            }
                            InputScan = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'I':
                            if (InputScan != State.Ignore)
                            {
                                return false;
                            }
                            InputScan = State.Set;
                            _hasForces = true;
                            break;
                        case 'q':
                            if (OutputScan != State.Ignore)
                            {
                                return false;
                            }
                            OutputScan = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'Q':
                            if (OutputScan != State.Ignore)
                            {
                                return false;
                            }
                            OutputScan = State.Set;
                            _hasForces = true;
                            break;
                        case 'r':
                            if (Read != State.Ignore)
                            {
                                return false;
                            }
                            Read = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'R':
                            if (Read != State.Ignore)
                            {
                                return false;
                            }
                            Read = State.Set;
                            _hasForces = true;
                            break;
                        case 's':
                            if (ComputedRead != State.Ignore)
                            {
                                return false;
                            }
                            ComputedRead = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'S':
                            if (ComputedRead != State.Ignore)
                            {
                                return false;
                            }
                            ComputedRead = State.Set;
                            _hasForces = true;
                            break;
                        case 'w':
                            if (Write != State.Ignore)
                            {
                                return false;
                            }
                            Write = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'W':
                            if (Write != State.Ignore)
                            {
                                return false;
                            }
                            Write = State.Set;
                            _hasForces = true;
                            break;
                        case 'x':
                            if (ComputedWrite != State.Ignore)
                            {
                                return false;
                            }
                            ComputedWrite = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'X':
                            if (ComputedWrite != State.Ignore)
                            {
                                return false;
                            }
                            ComputedWrite = State.Set;
                            _hasForces = true;
                            break;
                        case 'b':
                            if (Block != State.Ignore)
                            {
                                return false;
                            }
                            Block = State.NotSet;
                            _hasForces = true;
                            break;
                        case 'B':
                            if (Block != State.Ignore)
                            {
                                return false;
                            }
                            Block = State.Set;
                            _hasForces = true;
                            break;
                        default:
                            return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// A flag holds only one value, so at most one of the two checks for each kind appends
        /// text. Each expanded token ends with a space except Block, which is always last, and the
        /// final Trim removes the one trailing space. For example, with expanded true, Read Set and
        /// Block NotSet give "[Read] [Not Block]". The compact result is the same string that the
        /// Criteria property returns.
        /// </summary>
        public string Dump1(bool expanded = false)
        {
            StringBuilder dest = new StringBuilder();

            if (InputScan == State.NotSet)
            {
                dest.Append(expanded ? "[Not InputScan] " : "i");
            }
            if (InputScan == State.Set)
            {
                dest.Append(expanded ? "[InputScan] " : "I");
            }

            if (OutputScan == State.NotSet)
            {
                dest.Append(expanded ? "[Not OutputScan] " : "q");
            }
            if (OutputScan == State.Set)
            {
                dest.Append(expanded ? "[OutputScan] " : "Q");
            }

            if (Read == State.NotSet)
            {
                dest.Append(expanded ? "[Not Read] " : "r");
            }
            if (Read == State.Set)
            {
                dest.Append(expanded ? "[Read] " : "R");
            }

            if (ComputedRead == State.NotSet)
            {
                dest.Append(expanded ? "[Not ComputedRead] " : "s");
            }
            if (ComputedRead == State.Set)
            {
                dest.Append(expanded ? "[ComputedRead] " : "S");
            }

            if (Write == State.NotSet)
            {
                dest.Append(expanded ? "[Not Write] " : "w");
            }
            if (Write == State.Set)
            {
                dest.Append(expanded ? "[Write] " : "W");
            }
            if (ComputedWrite == State.NotSet)
            {
                dest.Append(expanded ? "[Not ComputedWrite] " : "x");
            }
            if (ComputedWrite == State.Set)
            {
                dest.Append(expanded ? "[ComputedWrite] " : "X");
            }
            if (Block == State.NotSet)
            {
                dest.Append(expanded ? "[Not Block] " : "b");
            }
            if (Block == State.Set)
            {
                dest.Append(expanded ? "[Block]" : "B");
            }

            // Trim also strips the trailing space left when the last expanded token is not Block,
            // for example "[Not Write] " becomes "[Not Write]".
            return dest.ToString().Trim();
        }

        /// <summary>
        /// Only Set flags are shown, so NotSet is dropped just like Ignore, and the lowercase codes
        /// never appear. No expanded word contains a space, so the final Replace only affects the
        /// separators. For example, InputScan and Write Set with expanded true build "InScan Write
        /// ", which Trim turns into "InScan Write" and Replace into "InScan, Write". The compact
        /// form would be "IW", which has no spaces, so Replace leaves it unchanged.
        /// </summary>
        public string Dump2(bool expanded)
        {
            StringBuilder dest = new StringBuilder();

            if (InputScan == State.Set)
            {
                dest.Append(expanded ? "InScan " : "I");
            }
            if (OutputScan == State.Set)
            {
                dest.Append(expanded ? "OutScan " : "Q");
            }
            if (Read == State.Set)
            {
                dest.Append(expanded ? "Read " : "R");
            }
            if (ComputedRead == State.Set)
            {
                dest.Append(expanded ? "ComputedRead " : "S");
            }
            if (Write == State.Set)
            {
                dest.Append(expanded ? "Write " : "W");
            }
            if (ComputedWrite == State.Set)
            {
                dest.Append(expanded ? "ComputedWrite " : "X");
            }
            if (Block == State.Set)
            {
                dest.Append(expanded ? "Block" : "B");
            }

            return dest.ToString().Trim().Replace(" ", ", ");
        }

        /// <summary>
        /// Every segment becomes an instance, including empty ones and ones that fail validation,
        /// so callers must check IsValid on each. For example, "R/w" gives two instances, and
        /// "R//w" gives three, where the middle one is valid with every flag Ignore. An empty
        /// string gives a single all-Ignore instance. A null argument makes Regex.Split throw an
        /// ArgumentNullException.
        /// </summary>
        static public List<AccessCriteriaOpt> Factory(string options)
        {
            string[] segments = Regex.Split(options, CriteriaSplit);

            List<AccessCriteriaOpt> criteriaList = new List<AccessCriteriaOpt>();

            foreach (string segment in segments)
            {
                // Each segment goes through the string constructor, which does its own trimming,
                // so spaces around a slash, as in "R / w", are accepted.
                criteriaList.Add(new AccessCriteriaOpt(segment));
            }

            return criteriaList;
        }
    }
}
