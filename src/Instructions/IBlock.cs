/*
 * Describes an instruction block by group, type, type and instance names and an integer N, with
 * per-parameter SizedData lookup and a BackFill step.
 */
#region Using Directives
using System;
using Lanvonor.Utility.Messages;
using Lanvonor.Instructions.Utility;
using Lanvonor.Variables;
#endregion

namespace Lanvonor.Instructions
{
    interface IBlock
    {
        Block.Group group { get; set; }
        Block.Type type { get; set; }

        string typeName { get; set; }
        string instanceName { get; set; }

        int N { get; set; }

        SizedData SizedDataFor(string parameter);
        void BackFill();
    }
}
