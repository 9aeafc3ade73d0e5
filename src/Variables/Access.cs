/*
 * Holds a set of access flags for a variable and combines them. The flags cover read, write,
 * computed read and write, block, input and output scan, plus forced. Flags can be built from a
 * list of AccessType values, copied, replaced or merged from report criteria, ORed with Accumulate
 * or ANDed with And. Dump renders them as letters or as bracketed words.
 */
namespace Lanvonor.Variables
{
    using System.Collections.Generic;
    using System.Text;
    using Lanvonor.Extensions;

    using Reporting = Lanvonor.Reporting;

    internal class Access
    {
        /// <summary>
        /// Unknown matches no case in the list constructor, so it sets no flag.
        /// </summary>
        public enum AccessType
        {
            Unknown,
            Read,
            Write,
            ComputedRead,
            ComputedWrite,
            Block,
            InputScan,
            OutputScan
        }

        /// <summary>
        /// The flags are independent booleans, so several can be true at once, as the list
        /// constructor and Accumulate allow.
        /// </summary>
        public bool IsInputScan { get; set; }
        public bool IsOutputScan { get; set; }
        public bool IsRead { get; set; }
        public bool IsWrite { get; set; }
        public bool IsComputedRead { get; set; }
        public bool IsComputedWrite { get; set; }
        public bool IsBlock { get; set; }
        /// <summary>
        /// IsForced has no AccessType value; it is set by forced criteria, and by the copy
        /// constructor, Set(Access), Accumulate and And.
        /// </summary>
        public bool IsForced { get; set; }

        public Access()
        {
            this.Clear();
        }

        /// <summary>
        /// Each case only turns a flag on, so duplicate entries are harmless and an empty list
        /// leaves every flag false.
        /// </summary>
        public Access(List<AccessType> initialAccess)
        {
            this.Clear();
            foreach (var t in initialAccess)
            {
                switch (t)
                {
                    case AccessType.Block:
                        this.IsBlock = true;
                        break;
                    case AccessType.ComputedRead:
                        this.IsComputedRead = true;
                        break;
                    case AccessType.ComputedWrite:
                        this.IsComputedWrite = true;
                        break;
                    case AccessType.InputScan:
                        this.IsInputScan = true;
                        break;
                    case AccessType.OutputScan:
                        this.IsOutputScan = true;
                        break;
                    case AccessType.Read:
                        this.IsRead = true;
                        break;
                    case AccessType.Write:
                        this.IsWrite = true;
                        break;
                }
            }
        }

        /// <summary>
        /// All eight flags are copied, IsForced included, so the new instance starts equal to src.
        /// </summary>
        public Access(Access src)
        {
            this.Clear();
            this.IsInputScan = src.IsInputScan;
            this.IsOutputScan = src.IsOutputScan;
            this.IsRead = src.IsRead;
            this.IsComputedRead = src.IsComputedRead;
            this.IsWrite = src.IsWrite;
            this.IsComputedWrite = src.IsComputedWrite;
            this.IsBlock = src.IsBlock;
            this.IsForced = src.IsForced;
        }

        /// <summary>
        /// Resets every flag, IsForced included; each constructor calls it first so the object
        /// starts from an all-false state.
        /// </summary>
        public void Clear()
        {
            this.IsOutputScan = false;
            this.IsInputScan = false;
            this.IsForced = false;
            this.IsRead = false;
            this.IsComputedRead = false;
            this.IsWrite = false;
            this.IsComputedWrite = false;
            this.IsBlock = false;
        }

        /// <summary>
        /// Invalid criteria change nothing. Otherwise each of the seven flags is handled by the
        /// same pair of checks, and IsForced is merged at the end.
        /// </summary>
        public void Set(Reporting.Access.AccessCriteriaOpt accessCriteria)
        {
            if (!accessCriteria.IsValid)
            {
                return;
            }

            // The three criteria states work like this: Set turns the flag on, while NotSet turns
            // it off only when Accumulate is false, and any other state leaves the flag alone. For
            // example, with Accumulate true and Read NotSet, an IsRead that is already true stays
            // true.
            if ((accessCriteria.InputScan == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsInputScan = false;
            }
            if (accessCriteria.InputScan == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsInputScan = true;
            }

            if ((accessCriteria.OutputScan == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsOutputScan = false;
            }
            if (accessCriteria.OutputScan == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsOutputScan = true;
            }

            if ((accessCriteria.Read == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsRead = false;
            }
            if (accessCriteria.Read == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsRead = true;
            }

            if ((accessCriteria.ComputedRead == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsComputedRead = false;
            }
            if (accessCriteria.ComputedRead == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsComputedRead = true;
            }

            if ((accessCriteria.Write == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsWrite = false;
            }
            if (accessCriteria.Write == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsWrite = true;
            }

            if ((accessCriteria.ComputedWrite == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsComputedWrite = false;
            }
            if (accessCriteria.ComputedWrite == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsComputedWrite = true;
            }

            if ((accessCriteria.Block == Reporting.Access.AccessCriteriaOpt.State.NotSet) && (!accessCriteria.Accumulate))
            {
                this.IsBlock = false;
            }
            if (accessCriteria.Block == Reporting.Access.AccessCriteriaOpt.State.Set)
            {
                this.IsBlock = true;
            }

            // This method can raise IsForced but never clears it, whatever the Accumulate setting.
            this.IsForced |= accessCriteria.Forced;
        }

        /// <summary>
        /// Overwrites every flag with the source's value, unlike Accumulate and And, which merge
        /// with the current values.
        /// </summary>
        public void Set(Access source)
        {
            this.IsInputScan = source.IsInputScan;
            this.IsOutputScan = source.IsOutputScan;
            this.IsRead = source.IsRead;
            this.IsWrite = source.IsWrite;
            this.IsComputedRead = source.IsComputedRead;
            this.IsComputedWrite = source.IsComputedWrite;
            this.IsBlock = source.IsBlock;
            this.IsForced = source.IsForced;
        }

        /// <summary>
        /// Union of the flags: a flag set in either instance ends up set, so repeated calls gather
        /// access seen across several sources.
        /// </summary>
        public void Accumulate(Access source)
        {
            this.IsInputScan |= source.IsInputScan;
            this.IsOutputScan |= source.IsOutputScan;
            this.IsRead |= source.IsRead;
            this.IsWrite |= source.IsWrite;
            this.IsComputedRead |= source.IsComputedRead;
            this.IsComputedWrite |= source.IsComputedWrite;
            this.IsBlock |= source.IsBlock;
            this.IsForced |= source.IsForced;
        }

        /// <summary>
        /// Intersection of the flags: a flag survives only if it is set in both instances. For
        /// example, Read plus Write ANDed with Read leaves only Read.
        /// </summary>
        public void And(Access source)
        {
            this.IsInputScan &= source.IsInputScan;
            this.IsOutputScan &= source.IsOutputScan;
            this.IsRead &= source.IsRead;
            this.IsWrite &= source.IsWrite;
            this.IsComputedRead &= source.IsComputedRead;
            this.IsComputedWrite &= source.IsComputedWrite;
            this.IsBlock &= source.IsBlock;
            this.IsForced &= source.IsForced;
        }

        /// <summary>
        /// Picks one of four labels: the expanded pair when expand is true and the short pair
        /// otherwise, each pair chosen by criteria.
        /// </summary>
        private string State(bool expand, bool criteria, string onExp, string onSum, string offExp, string offSum)
        {
            if (expand)
            {
                return (criteria) ? onExp : offExp;
            }
            else
            {
                return (criteria) ? onSum : offSum;
            }
        }

        /// <summary>
        /// Flags appear in the fixed order I, R, S, W, X, B, Q, with upper case for set and lower
        /// case for clear, so an access that is only Read gives "iRswxbq". IsForced is not shown.
        /// </summary>
        public string Dump(bool expand = false)
        {
            var sb = new StringBuilder();
            sb.Append(this.State(expand, this.IsInputScan, "[InputScan]", "I", "[Not InputScan]", "i"));
            sb.Append(this.State(expand, this.IsRead, "[Read]", "R", "[Not Read]", "r"));
            sb.Append(this.State(expand, this.IsComputedRead, "[ComputerRead]", "S", "[Not ComputedRead]", "s"));
            sb.Append(this.State(expand, this.IsWrite, "[Write]", "W", "[Not Write]", "w"));
            sb.Append(this.State(expand, this.IsComputedWrite, "[ComputerWrite]", "X", "[Not ComputedWrite]", "x"));
            sb.Append(this.State(expand, this.IsBlock, "[Block]", "B", "[Not Block]", "b"));
            sb.Append(this.State(expand, this.IsOutputScan, "[OutputScan]", "Q", "[Not OutputScan]", "q"));
            return sb.ToString();
        }
    }
}
