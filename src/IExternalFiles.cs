/*
 * Declares one Process call over cached data, a file list and a message flag, returning bool.
 */
#region Using Directives
using System.Collections.Generic;

using Lanvonor.Instructions;
using Lanvonor.Utility.Messages;
#endregion

namespace Lanvonor
{
    interface IExternalFiles
    {
        bool Process(DataCache.Data data, List<string> files, MsgFlag flag);
    }
}
