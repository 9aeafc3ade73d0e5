#region Using Directives
using System.Collections.Generic;

using Lanvonor.Exceptions;
using Lanvonor.Executive;
using Lanvonor.Instructions;
using Lanvonor.Mef;
using Lanvonor.Utility.Messages;
#endregion

namespace Lanvonor
{
    /// <summary>
    /// Returns a bool from processing a list of file names against the cached data, reporting
    /// through the given message flag.
    /// </summary>
    interface IExternalFiles
    {
        bool Process(DataCache.Data data, List<string> files, MsgFlag flag);
    }
}
