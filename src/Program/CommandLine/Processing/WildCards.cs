/*
 * Wildcard modes an argument parameter may take, exposed through IArgBase.ParameterWildCards.
 */
namespace Lanvonor.Program.CommandLine.Processing
{
    internal enum WildCards
    {
        None,
        FirstMatch,
        AllMatches
    }
}
