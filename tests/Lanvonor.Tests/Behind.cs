/*
 * Stands in for the program's entry point, so tests can run it in process and read its console
 * text. Run swaps Console.Out for a StringWriter, calls Steps and then puts the console back,
 * handing the captured text out through output. Steps builds the argument definitions and parses
 * the arguments. It then passes one shared Data object through each input stage in a fixed order
 * and stops at the first stage that fails, each with its own code. Tests run one at a time because
 * the console writer and the working directory are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lanvonor.Analysis.Sections;
using Lanvonor.DataCache;
using Lanvonor.Program.CommandLine.Definition;
using Lanvonor.Program.CommandLine.Definition.SummaryFlags;
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;
using Lanvonor.Reporting.Structure;
using Lanvonor.Utility;
using Lanvonor.Utility.Messages;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lanvonor.Tests
{
    /// <summary>
    /// Runs the program behind the licence check: the command line is parsed with a licence built
    /// here, then the program's classes are joined in Main's order. Returns Main's exit code.
    /// </summary>
    internal static class Behind
    {
        /// <summary>
        /// Shared temp folder for every test file; File overwrites a file of the same name, so each
        /// test uses names of its own.
        /// </summary>
        public static string Dir = Path.Combine(Path.GetTempPath(), "lanvonor-tests");

        public static string File(string name, string text)
        {
            // Called every time, because CreateDirectory does nothing when the folder already
            // exists.
            Directory.CreateDirectory(Dir);
            string path = Path.Combine(Dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        public static int Run(out string output, params string[] args)
        {
            // Every test that does not pass its own licence runs under this one value, built in
            // code with Standard functionality and the Single message level.
            return Run(new Licensed(Licensed.Functionality.Standard, Licensed.MessageLevel.Single, string.Empty), out output, args);
        }

        public static int Run(Licensed licensed, out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                return Steps(licensed, args);
            }
            finally
            {
                // Restoring in finally keeps the console working for later tests, and output is
                // filled even when Steps throws.
                Console.SetOut(console);
                output = sw.ToString();
            }
        }

        static int Steps(Licensed licensed, string[] args)
        {
            SourceDef sourceDefinition = new SourceDef();
            MessageDef messageDefinition = new MessageDef();
            ProcessDef processDefinition = new ProcessDef();
            StructureDef structureDefintion = new StructureDef();
            // Links the structure options to the verbose and quiet message arguments before any
            // argument is parsed.
            structureDefintion.Update(messageDefinition.Verbose, messageDefinition.Quiet);
            ReportGenDef reportDefinition = new ReportGenDef();
            var defaultReportParamDef = new ReportParamDef();
            OtherDef otherArgDefinition = new OtherDef();
            List<ReportParamDef> reportParamDefinitions = new List<ReportParamDef>();
            List<IArgOptions> alwaysSet = new List<IArgOptions>
            {
                sourceDefinition, processDefinition, messageDefinition, structureDefintion, reportDefinition, defaultReportParamDef, otherArgDefinition
            };
            List<HashSet<IArgBase>> oneOfGroup = new List<HashSet<IArgBase>>
            {
                new HashSet<IArgBase> { messageDefinition.Verbose, messageDefinition.Quiet },
                new HashSet<IArgBase> { messageDefinition.NoWarnings, messageDefinition.Quiet },
                new HashSet<IArgBase> { processDefinition.SkipAnalysis, structureDefintion.CallOrderMsg },
                new HashSet<IArgBase> { otherArgDefinition.LicenseSummary, otherArgDefinition.LicenseDetails }
            };
            ArgProcessing argProcess = new ArgProcessing(licensed, ProgramInfo.ProductName, ProgramInfo.Description, ProgramInfo.Copyright, ProgramInfo.EmailAddress, ProgramInfo.WebAddress, alwaysSet, oneOfGroup);
            argProcess.Process(args.ToList());
            // Help is answered before the arguments are checked for validity, and it counts as
            // success.
            if (otherArgDefinition.Help.IsSet)
            {
                Console.WriteLine(argProcess.Help(true));
                return 0;
            }
            // A report definition file replaces the default report parameters; if it yields null,
            // no report parameters are added at all.
            if (reportDefinition.ReportDefFile.IsSet)
            {
                var list = reportDefinition.ProcessReportDefFile(argProcess);
                if (list != null) reportParamDefinitions.AddRange(list);
            }
            else
            {
                reportParamDefinitions.Add(defaultReportParamDef);
            }
            // Validity is checked only after the report definition file has been processed with
            // argProcess.
            if (!argProcess.IsValid)
            {
                Console.WriteLine(argProcess.ErrorMessages());
                return -1;
            }
            RedirectOutput ro = new RedirectOutput();
            // Messages go to OutFile from here until the Pop below; a failed Push ends the run
            // with -1.
            if (messageDefinition.OutFile.IsSet && !ro.Push(messageDefinition.OutFile.Value, false)) return -1;

            ProcessFlags processFlags = processDefinition.Summary();
            MessageFlags messageFlags = messageDefinition.Summary();
            StructureFlags structureFlags = structureDefintion.Summary();
            SourceParams sp = new SourceParams();
            sp.Code = new FileData(messageFlags.Code, sourceDefinition.CodeFile, true, false, "Program");
            sp.Hardware = new FileData(messageFlags.Hardware, sourceDefinition.HardwareFile, false, true, "Hardware Configuration");
            sp.EGD = new FileData(messageFlags.EGD, sourceDefinition.EGDFile, false, true, "EGD Configuration");
            sp.Preload = new FileData(messageFlags.Preload, sourceDefinition.PreloadFile, false, false, "Preload list");
            sp.Force = new FileData(messageFlags.Force, sourceDefinition.ForceFile, false, false, "Variable Force");
            sp.BlockInterface = new FileData(messageFlags.BlockInterface, sourceDefinition.BlockInterfaceFile, false, false, "Block Interface");

            // One Data object collects the results of every stage; AutoGenBlank goes to it and
            // also to the EGD and hardware stages.
            Data thedata = new Data(processFlags.AutoGenBlank);
            Analyze analyzer = new Analyze(thedata);
            // Each stage adds to Data in this order, and each failure has its own code: -2
            // preload, -7 block interface, -3 code, -8 EGD, -9 hardware, -4 forces, -10
            // propagation. Preload runs first, so its variables are already in Data when the code
            // and hardware stages run.
            if (sp.Preload.HasFiles && !new ExternalPreload().Process(thedata, sp.Preload.Files, messageFlags.Preload)) return -2;
            if (sp.BlockInterface.HasFiles && !new ExternalDefinition().Process(thedata, sp.BlockInterface.Files, messageFlags.BlockInterface)) return -7;
            // With SkipAnalysis the code files are not analysed, and propagation and the call tree
            // are skipped as well.
            if (!processFlags.SkipAnalysis && sp.Code.HasFiles && !analyzer.Process(sp.Code.Files, processFlags, messageFlags)) return -3;
            if (sp.EGD.HasFiles)
            {
                var iegd = new ExternalEGD { AutoGenBlank = processFlags.AutoGenBlank, IsSuppressDescription = messageFlags.IsEGDSuppressDescription };
                if (!iegd.Process(thedata, sp.EGD.Files, messageFlags.EGD)) return -8;
            }
            if (sp.Hardware.HasFiles)
            {
                var ih = new ExternalHardware { IsSuppressDescription = messageFlags.IsHardwareSuppressDescription, AutoGenBlank = processFlags.AutoGenBlank };
                if (!ih.Process(thedata, sp.Hardware.Files, messageFlags.Hardware)) return -9;
            }
            if (sp.Force.HasFiles && !new ExternalForces().Process(thedata, sp.Force.Files, messageFlags.Force)) return -4;
            // Propagation runs only after every input, forces included, is in Data.
            if (!processFlags.SkipAnalysis && !new Propagation(thedata, messageFlags.Chain).Process()) return -10;
            if (!processFlags.SkipAnalysis && structureFlags.CallOrder.Match(MsgElement.Severity.Normal))
            {
                new CallTree(thedata.PouCache, structureFlags.CallOrder).Display();
            }
            // Mapped addresses are produced even when SkipAnalysis is set, and a failure here also
            // returns -10.
            if (structureFlags.MappedAddress.Match(MsgElement.Severity.Normal) && !new Propagation(thedata, null).MappedAddresses(structureFlags.MappedAddress, false, 0)) return -10;

            bool explainVar = defaultReportParamDef.ExplainList.IsSet;
            if (explainVar && !reportDefinition.ReportVars.IsSet)
            {
                // The explain list is printed only when no variable report is asked for.
                Reporting.Access.Reporting.ExplainList(0, messageFlags.ReportSummary, false, defaultReportParamDef.ColumnSelect.Value);
            }
            // Redirection ends here, so the variable reports and their errors are written after
            // it.
            if (messageDefinition.OutFile.IsSet && !ro.Pop()) return -1;
            MsgList reportErrors = new MsgList();
            bool success = true;
            if (reportDefinition.ReportVars.IsSet)
            {
                string reportDir = reportDefinition.ReportDir.IsSet ? reportDefinition.ReportDir.Value : string.Empty;
                // A failed report run turns an otherwise successful run into -5.
                success = Reporting.Access.Reporting.VarReportList(thedata, sp, reportParamDefinitions, reportDir, reportErrors, new MsgFlag(false) { Normal = true });
                reportErrors.Display(0, messageFlags.ReportSummary);
            }
            return success ? 0 : -5;
        }
    }
}
