/*
 * Bundles help text with a line width and a flag marking non-licensed items; the constructor sets
 * all three, and each stays publicly settable.
 */
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Processing
{
    class HelpInfo
    {
        public string HelpText {get; set;}
        public int LineWidth {get; set;}
        public bool HasNonLicensedItems {get;  set;}

        public HelpInfo(string helpText, int lineWidth, bool hasNonLicensedItems)
        {
            HelpText = helpText;
            LineWidth = lineWidth;
            HasNonLicensedItems = hasNonLicensedItems;
        }
    }
}
