/*
 * Collects a repeatable option's parameter values into a list. Each occurrence of the option name
 * is followed by one value, which Assign appends, and a value already collected under any letter
 * case marks the option Duplicated.
 */
using System.Collections.Generic;
using System;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Processing
{
    class ArgStringList : ArgBase, IArgValue<List<string>>
    {
        private List<string> Data;

        public List<string> Value { get { return (Data); } }

        public ArgStringList()
            : base()
        {
            HasParameter = true;
            ParameterName = "Param";
        }

        public override bool TestIsSet()
        {
            return (State == ArgState.Set || State == ArgState.AllowMultipleSet);
        }

        public override bool TestIsValid()
        {
            // Reads as (set and holding at least one value) or (unset and optional); an unset
            // required list is invalid.
            return ((State == ArgState.Set || State == ArgState.AllowMultipleSet) && (Data != null && Data.Count > 0) || (State == ArgState.NotSet && IsRequired == false));
        }

        public override bool IsDupedArgument(string arg)
        {
            if (Data == null)
                return (false);

            foreach (string a in Data)
            {
                // The comparison ignores case, so -f a.log -f A.LOG stops collection with
                // Duplicated.
                if (String.Equals(a, arg, StringComparison.OrdinalIgnoreCase))
                    return (true);
            }
            return (false);
        }

        public override ArgState Assign(string arg)
        {
            if (Data == null)
                Data = new List<string>();

            Data.Add(arg);
            
            // AllowMultipleSet lets ArgBase.Process accept the option name again instead of
            // marking it duplicated.
            return (ArgState.AllowMultipleSet);
        }

        public override string GetInput()
        {
            if (Data == null || Data.Count < 1)
                return (string.Empty);

            return (string.Join(", ", Data));
        }
    }
}
