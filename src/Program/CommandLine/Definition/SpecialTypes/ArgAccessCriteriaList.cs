/*
 * A command-line option whose parameter text is parsed into a list of access criteria. Validity is
 * judged afterwards from the list's elements.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Reporting.Access;
using System.Collections.Generic;

namespace Lanvonor.Program.CommandLine.Definition.SpecialTypes
{
    internal class ArgAccessCriteriaList : ArgBase, IArgValue<List<AccessCriteriaOpt>>
    {
        public List<AccessCriteriaOpt> Value { get { return _accessCriteriaList; } }

        protected List<AccessCriteriaOpt> _accessCriteriaList;

        public ArgAccessCriteriaList()
        {
            HasParameter = true;
            ParameterName = "Param";
        }

        /// <summary>
        /// Always reports Set, even when parsing yields invalid criteria; a bad value is caught in
        /// TestIsValid.
        /// </summary>
        public override ArgState Assign(string arg)
        {
            base.Assign(arg);
            _accessCriteriaList = AccessCriteriaOpt.Factory(arg);
            return ArgState.Set;
        }

        /// <summary>
        /// A required option fails when no list was assigned, while an optional one may have none.
        /// Any assigned list must have every element valid, and an empty list leaves the base
        /// result unchanged.
        /// </summary>
        public override bool TestIsValid()
        {
            bool valid = base.TestIsValid();
            if(IsRequired)
            {
                if(_accessCriteriaList == null)
                {
                    valid = false;
                }
                else
                {
                    foreach(AccessCriteriaOpt a in _accessCriteriaList)
                    {
                        valid &= a.IsValid;
                    }
                }
            }
            else if(_accessCriteriaList != null)
            {
                foreach(AccessCriteriaOpt a in _accessCriteriaList)
                {
                    valid &= a.IsValid;
                }
            }

            return valid;
        }

        public override string ValidationError()
        {
            return string.Format("{0}{1} could not interpret \"{2}\" as <{3}> (iIqQrRwWsSxXbB)",
                MarkerShort, ShortName, Input, ParameterName);
        }
    }
}
