/*
 * Exposes read-only access to a cached Data object and a Pou.
 */
#region Using Directives

using Lanvonor.DataCache;
using Lanvonor.POU;
#endregion

namespace Lanvonor.Instructions
{
    interface IDataDictionaries
    {
        Data Data { get; }
        Pou Pou { get; }
    }
}
