/*
 * Declares two string-keyed connection maps: outputs hold one ConnectionOut per key, while inputs
 * hold a list of ConnectionIn per key.
 */
#region Using Directives
using System.Collections.Generic;

using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using Lanvonor.Reporting;
#endregion

namespace Lanvonor.Instructions
{
    interface IConnectOutDict
    {
        Dictionary<string, ConnectionOut> connectionsOut { get; set; }
    }

    interface IConnectionInDict
    {
        Dictionary<string, List<ConnectionIn>> connectionsIn { get; set; }
    }
}
