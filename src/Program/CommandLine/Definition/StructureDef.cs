/*
 * Declares the two boolean switches for the program structure report, registers them in the
 * inherited Options list, and turns their results into a StructureFlags. Update hands the same
 * verbose and quiet arguments to both switches, and Summary copies each switch's Flag into the
 * matching StructureFlags field.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.CommandLine.Definition.SummaryFlags;
using Lanvonor.Utility.Messages;

namespace Lanvonor.Program.CommandLine.Definition
{
    class StructureDef : DefBase
    {
        public ArgBool CallOrderMsg { get; set; }
        public ArgBool MappedAddressMsg { get; set; }

        public StructureDef()
            : base()
        {
            Title = "Program Structure Report Arguments\n";

            // Both switches need at least Standard functionality, so ArgBase.IsLicensed reports
            // false for them under None or Trial, and a marked usage summary then starts with an
            // asterisk.
            CallOrderMsg = new ArgBool() //------------------------
            { 
                ShortName = "sCO", 
                LongName = "Call-Order-Msg", 
                Description = "Program Block Call order ",
                ReqMinFunc = Licensing.Licensed.Functionality.Standard
            };

            MappedAddressMsg = new ArgBool() //------------------------
            { 
                ShortName = "sMA", 
                LongName = "Mapped-Address-Msg", 
                Description = "Mapped Address variables",
                Expanded = string.Empty,
                ReqMinFunc = Licensing.Licensed.Functionality.Standard
            };

            Options.Add(CallOrderMsg); //------------------------
            Options.Add(MappedAddressMsg);
        }

        public void Update(ArgBool verbose, ArgBool quiet)
        {
            CallOrderMsg.Verbose = verbose;
            CallOrderMsg.Quiet = quiet;

            MappedAddressMsg.Verbose = verbose;
            MappedAddressMsg.Quiet = quiet;

        }


        /// <summary>
        /// Builds a fresh StructureFlags on each call, so later changes to the switches need
        /// another call to be seen.
        /// </summary>
        public StructureFlags Summary()
        {
            return (new StructureFlags()
            {
                CallOrder = CallOrderMsg.Flag,
                MappedAddress = MappedAddressMsg.Flag,
            });
        }

    } //EOF StructureDef
} //EOF module
