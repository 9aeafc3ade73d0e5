/*
 * Declares three boolean command-line switches for source processing, each requiring Standard
 * functionality, and registers them in Options. Summary copies whether each switch is set into a
 * ProcessFlags value.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Definition
{
    internal class ProcessDef : DefBase
    {
        public ArgBool SkipFBs { get; set; }
        public ArgBool SkipAnalysis { get; set; }
        public ArgBool AutoGenBlank { get; set; }

        public ProcessDef()
        {
            // The trailing newline is part of the title text.
            this.Title = "Source Processing Arguments\n";
            this.SkipAnalysis = new ArgBool
                                    {
                                        ShortName = "xKA",
                                        LongName = "Skip-Analysis",
                                        Description = "Skip analysis of all Program Blocks",
                                        ReqMinFunc = Licensed.Functionality.Standard
                                    };
            this.SkipFBs = new ArgBool
                               {
                                   ShortName = "xKF",
                                   LongName = "Skip-FBs",
                                   Description = "Skip processing of Function Blocks", Expanded = string.Empty,
                                   ReqMinFunc = Licensed.Functionality.Standard
                               };
            this.AutoGenBlank = new ArgBool
                                {
                                    ShortName = "aBD",
                                    LongName = "Auto-Blank-Description",
                                    Description = "Give Auto-Generated variables a blank description", Expanded = string.Empty,
                                    ReqMinFunc = Licensed.Functionality.Standard
                                };
            // Switches are added in this order, so Options lists them as skip analysis, skip FBs,
            // then blank descriptions.
            this.Options.Add(this.SkipAnalysis);
            this.Options.Add(this.SkipFBs);
            this.Options.Add(this.AutoGenBlank);
        }

        /// <summary>
        /// Reads IsSet at the moment of the call, so the result reflects whatever state the
        /// switches hold then.
        /// </summary>
        public SummaryFlags.ProcessFlags Summary()
        {
            return new SummaryFlags.ProcessFlags
                       {
                           SkipAnalysis = this.SkipAnalysis.IsSet,
                           SkipFBs = this.SkipFBs.IsSet,
                           AutoGenBlank = this.AutoGenBlank.IsSet,
                       };
        }
    }
}
