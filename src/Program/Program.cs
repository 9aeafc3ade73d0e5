using System;
using System.Collections.Generic;
using System.Linq;
using Lanvonor.DataCache;
using Lanvonor.Utility.Messages;
using System.Text.RegularExpressions;
using Lanvonor.Program.Licensing;
using System.Diagnostics;
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.CommandLine.Definition;
using Rhino.Licensing;
using System.IO;
using Lanvonor.Reporting.Structure;
using Lanvonor.Analysis.Sections;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility;
using Lanvonor.Program.CommandLine.Definition.SummaryFlags;
using Ionic.Zip;
using Lanvonor.Analysis.Utility;
using Definition = Lanvonor.Program.CommandLine.Definition;
using Processing = Lanvonor.Program.CommandLine.Processing;

namespace Lanvonor.Program
{
    class Program
    {
        const int RetCode_Good = 0;
        const int RetCode_BadArgs = -1;
        const int RetCode_FailProcessVariable = -2;
        const int RetCode_FailProcessProgram = -3;
        const int RetCode_FailProcessForces = -4;
        const int RetCode_FailReporting = -5;
        const int RetCode_ProgramCrash = -6;
        const int RetCode_FailProcessDefinition = -7;
        const int RetCode_FailEGD = -8;
        const int RetCode_FailHardware = -9;
        const int RetCode_FailPropogation = -10;
        const int RetCode_NoLicense = -11;
        const int RetCode_MissingFiles = -12;

        /// <summary>
        /// Last-resort handler for exceptions that escape Main's try, such as an assembly failing
        /// to load while a method is being compiled before its try block runs. It only writes to
        /// the console, because logging may need the very library that is missing, and it ends the
        /// process with a distinct exit code.
        /// </summary>
        static UnhandledExceptionEventHandler unhandledExceptionHandler = new UnhandledExceptionEventHandler((sender, e) =>
            {
                Exception ex = e.ExceptionObject as Exception;
                if (ex is FileNotFoundException)
                {
                    // Must handle missing library crash without trying to log due to missing dll(s) 
                    // as per http://stackoverflow.com/questions/12926233/how-to-handle-missing-assembly-gracefully
                    string msg = string.Empty;
                    // Only the assembly's simple name is captured: the lazy group stops at the
                    // first comma, so "Could not load file or assembly 'Foo.Bar, Version=...'"
                    // yields "Foo.Bar" and the message reads "Cannot find Foo.Bar.dll".
                    Regex fileRx = new Regex(@"^Could not load file or assembly '(?<file>.+?),", RegexOptions.IgnoreCase);
                    Match m = fileRx.Match(ex.Message);
                    if (m.Success)
                    {
                        msg = string.Format("Cannot find {0}.dll, or a dependency", m.Groups["file"].Value);
                    }
                    else
                    {
                        msg = string.Format("Cannot find a component of {0}", ProgramInfo.ProductName);
                    }
                    Console.WriteLine(msg);
                    Console.WriteLine("Please ensure that {0} is correctly installed", ProgramInfo.ProductName);
                    Console.Out.Flush();
                    // Environment.Exit stops the runtime from going on to its default crash
                    // handling, so the caller sees RetCode_MissingFiles rather than an unhandled
                    // exception.
                    Environment.Exit(RetCode_MissingFiles);
                }
                else
                {
                    Console.WriteLine("{0} suffered an unexpected error.", ProgramInfo.ProductName);
                    Console.WriteLine("Please send an email to {0} detailing what happened.", ProgramInfo.EmailAddress);
                    Console.Out.Flush();
                    Environment.Exit(RetCode_ProgramCrash);
                }
            });

        /// <summary>
        /// The handler is attached in the static constructor so that it is in place before Main
        /// runs and before any type in another assembly is touched.
        /// </summary>
        static Program()
        {
            AppDomain.CurrentDomain.UnhandledException += unhandledExceptionHandler;
        }

        static int Main(string[] args)
        {
            string originalDir = "";
            bool licenseExists = false;

            // Support running with bad args. 
            // Do not call License.Licensed functions before parsing args
            try
            {
                if (!ConfigSettings.FileIsPresent())
                {
                    Console.WriteLine("Cannot find {0}", ConfigSettings.FileName());
                    Console.WriteLine("Please ensure that {0} is correctly installed", ProgramInfo.ProductName);
                    Console.Out.Flush();
                    // Exits at once with the missing-files code before any argument parsing, so
                    // even bad or help-only command lines fail here when the settings file is
                    // absent.
                    Environment.Exit(RetCode_MissingFiles);
                }

                ConfigSettings confSetting = new ConfigSettings();
                if (!confSetting.IsValid)
                {
                    Console.WriteLine("{0} does not have a valid format", ConfigSettings.FileName());
                    Console.WriteLine("Please ensure that {0} is correctly installed", ProgramInfo.ProductName);
                    Console.Out.Flush();
                    Environment.Exit(RetCode_MissingFiles);
                }
                LicenseFiles licenseFiles = new LicenseFiles(confSetting);
                licenseFiles.Scan();
                // Only a Good status from every license check counts as licensed. Parsing, help
                // and the license display options still run without a license, and the run stops
                // just after those options are shown.
                licenseExists = licenseFiles.Status == MultiPassValidator.MultiPassStatus.Good ? true : false;
                Licensing.Licensed licensed = licenseFiles.GetLicensed();

                #region Initialize command line
                // Command line
                Definition.SourceDef sourceDefinition = new Definition.SourceDef();
                Definition.MessageDef messageDefinition = new Definition.MessageDef();
                Definition.ProcessDef processDefinition = new Definition.ProcessDef();
                Definition.StructureDef structureDefintion = new Definition.StructureDef();

                // Update structure report and propagation report to use message values
                structureDefintion.Update(messageDefinition.Verbose, messageDefinition.Quiet);

                Definition.ReportGenDef reportDefinition = new Definition.ReportGenDef();
                var defaultReportParamDef = new Definition.ReportParamDef();
                Definition.OtherDef otherArgDefinition = new Definition.OtherDef();

                // Holds the report parameter defintions that are used for report generation
                // Keep them separate as they may come from a file
                List<Definition.ReportParamDef> reportParamDefinitions = new List<ReportParamDef>();

                // For each class of params (Source, Message, Process, Other) we have a specialized class
                // This kludgage allows us to spread the definition of the arguments a across a set of classes.
                // The list below (alwaysSet) is the argument classes that always exist whether specified by the user or not.
                // Reports are a special case when report file has been specified.
                // Other classes are handled automatically for IArgOptions
                List<Processing.IArgOptions> alwaysSet = new List<Processing.IArgOptions>
                {
                        sourceDefinition, processDefinition, messageDefinition, structureDefintion, reportDefinition, defaultReportParamDef, otherArgDefinition 
                };

                // Constraint: verbose and quiet cannot be used together
                HashSet<Processing.IArgBase> oneOfMessage = new HashSet<Processing.IArgBase> 
                { 
                    messageDefinition.Verbose, 
                    messageDefinition.Quiet,
                };

                // Constraint: no-warnings and quiet cannot be used together
                HashSet<Processing.IArgBase> oneOfNoWarnQuiet = new HashSet<Processing.IArgBase> 
                { 
                    messageDefinition.NoWarnings, 
                    messageDefinition.Quiet,
                };

                // Constraint: if skip-analysis then no need for call order in structure report
                HashSet<Processing.IArgBase> skipAnalysisCallOrder = new HashSet<Processing.IArgBase> 
                { 
                    processDefinition.SkipAnalysis, 
                    structureDefintion.CallOrderMsg 
                };

                // Constraint: if valid file is specified then license summary and license detials don't make sense.
                HashSet<Processing.IArgBase> oneOfLicensingDisplay = new HashSet<IArgBase>
                {
                        otherArgDefinition.LicenseSummary, otherArgDefinition.LicenseDetails
                };

                List<HashSet<Processing.IArgBase>> oneOfGroup = new List<HashSet<IArgBase>>
                {
                        oneOfMessage, oneOfNoWarnQuiet, skipAnalysisCallOrder, oneOfLicensingDisplay
                };

                // Parse the command line
                Processing.ArgProcessing argProcess = new Processing.ArgProcessing(licensed, ProgramInfo.ProductName, ProgramInfo.Description, ProgramInfo.Copyright, ProgramInfo.EmailAddress, ProgramInfo.WebAddress, alwaysSet, oneOfGroup);
                // The arguments are processed before the empty-args check because the help text is
                // built from the same definitions.
                argProcess.Process(args.ToList<string>());

                // Check for just help with no args - Modified 10/3/2014  no dumping of class members
                if (args.Length == 0)
                {
                    Console.WriteLine(argProcess.Help(false));
                    return RetCode_Good;
                }

                // Check for help
                if (otherArgDefinition.Help.IsSet)
                {
                    // 7/2013 - Modified to allow help with show in verbose mode.
                    Console.WriteLine(argProcess.Help(true));
                    return RetCode_Good;
                }

                // Extract report definitions that specify the reporting
                if (reportDefinition.ReportDefFile.IsSet)
                {
                    var list = reportDefinition.ProcessReportDefFile(argProcess);
                    // if null the file could not be processed
                    if (list != null)
                    {
                        reportParamDefinitions.AddRange(list);
                    }
                }
                else
                {
                    reportParamDefinitions.Add(defaultReportParamDef);
                }

                // Did arguments come out alright?
                if (!argProcess.IsValid)
                {
                    Console.WriteLine(argProcess.ErrorMessages());
                    return RetCode_BadArgs;
                }

                // Use outfile from command line to redirect output to file 
                RedirectOutput ro = new RedirectOutput();
                // Output is redirected from this point on. Earlier messages, such as help and
                // argument errors, always go to the console.
                if (messageDefinition.OutFile.IsSet && !ro.Push(messageDefinition.OutFile.Value, false))
                {
                    Console.WriteLine(ro.StatusMsg);
                    Console.WriteLine(ro.ErrorMsg);
                    return RetCode_BadArgs;
                }
                #endregion

                #region Check license and display options
                // Update nag variables
                MsgList.NagRate = licensed.NagRate;
                MsgList.NagMessage = licensed.NagMessage;
                MsgList.NagEnabled = licensed.NagEnabled;

                // -v or -V display version information
                // Modified 10/3/2014: don't do this if quiet otherwise it breaks scripting/api use

                if (otherArgDefinition.Version.IsSet && !messageDefinition.Quiet.IsSet)
                {
                    Console.WriteLine(string.Format("{0} version {1}", ProgramInfo.Title, ProgramInfo.FileVersion)); 
                }

                if (!messageDefinition.Quiet.IsSet)
                {
                    licensed.Announce(Licensing.Licensed.MessageLevel.Single, true, 0);
                    if (licensed.IsPOULimted)
                    {
                        // The plural "s" depends on the limit, for example a limit of 1 reads "1
                        // POU file" and a limit of 5 reads "5 POU files".
                        Console.WriteLine("A {0} level license restricts {1} to processing {2} POU file{3}", licensed.Functionalty, ProgramInfo.Title, licensed.POULimit, licensed.POULimit != 1 ? "s" : "");
                    }
                }

                // -l & -L
                if (otherArgDefinition.LicenseSummary.IsSet || otherArgDefinition.LicenseDetails.IsSet)
                {
                    if (!messageDefinition.Quiet.IsSet)
                    {
                        Console.WriteLine(licenseFiles.Details(otherArgDefinition.LicenseDetails.IsSet));
                    }
                }

                // If no license then quit right here
                if (!licenseExists)
                {
                    // This flag is built by hand rather than taken from messageFlags, so the
                    // missing-license error is shown even when quiet or no-warnings is set.
                    MsgFlag clo = new MsgFlag(false) { Quiet = false, Error = true, Normal = true, NoWarn = false };
                    MsgList.WriteLine(clo, MsgElement.Severity.Error, originalDir, "Could not find a valid license and/or public key in {0}", licenseFiles.ConfigSettings.LicenseDirectory);
                    MsgList.WriteLine(clo, MsgElement.Severity.Error, originalDir, "Use the {0} and {1} options to verify all license details", otherArgDefinition.LicenseDetails.ShortUsage, otherArgDefinition.LicenseSummary.ShortUsage);
                    return RetCode_NoLicense;
                }

                // Don't do anything if only licensing options used
                if (!sourceDefinition.WorkToDo)
                {
                    return RetCode_Good;
                }

                // Obtain the flags (abstractions over argument values) up front so that referenced in one place
                ProcessFlags processFlags = processDefinition.Summary();
                MessageFlags messageFlags = messageDefinition.Summary();
                StructureFlags structureFlags = structureDefintion.Summary();

                // Populate the source parameters into a digestable structure
                SourceParams sp = new SourceParams();
                if (!messageDefinition.Quiet.IsSet)
                {
                    Console.WriteLine("Started processing at {0}", DateTime.Now);
                }

                // The source files are loaded in a fixed order: preload, then block interface
                // definitions, then POUs, then EGD, then hardware, then forces. Later stages read
                // data that earlier stages put into the shared cache.
                sp.Code = new FileData(messageFlags.Code, sourceDefinition.CodeFile, true, false, "Program");
                sp.Hardware = new FileData(messageFlags.Hardware, sourceDefinition.HardwareFile, false, true, "Hardware Configuration");
                sp.EGD = new FileData(messageFlags.EGD, sourceDefinition.EGDFile, false, true, "EGD Configuration");
                sp.Preload = new FileData(messageFlags.Preload, sourceDefinition.PreloadFile, false, false, "Preload list");
                sp.Force = new FileData(messageFlags.Force, sourceDefinition.ForceFile, false, false, "Variable Force");
                sp.BlockInterface = new FileData(messageFlags.BlockInterface, sourceDefinition.BlockInterfaceFile, false, false, "Block Interface");

                // Container for everything is the data cache
                Data thedata = new Data(processFlags.AutoGenBlank);
                Analyze analyzer = new Analyze(thedata);

                // Load preload files
                if (sp.Preload.HasFiles)
                {
                    var importPreload = new ExternalPreload();
                    if (!importPreload.Process(thedata, sp.Preload.Files, messageFlags.Preload))
                    {
                        MsgList.WriteLine(messageFlags.Preload, MsgElement.Severity.Error, null, "Failed to process the {0} files", sp.Preload.Tag);
                        MsgList.WriteLine(messageFlags.Preload, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailProcessVariable;
                    }
                }

                // Load Definition files
                if (sp.BlockInterface.HasFiles)
                {
                    var importDefinition = new ExternalDefinition();
                    if (!importDefinition.Process(thedata, sp.BlockInterface.Files, messageFlags.BlockInterface))
                    {
                        MsgList.WriteLine(messageFlags.BlockInterface, MsgElement.Severity.Error, null, "Failed to process the {0} files", sp.BlockInterface.Tag);
                        MsgList.WriteLine(messageFlags.BlockInterface, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailProcessDefinition;
                    }
                }

                // Process the POU files
                if (!processFlags.SkipAnalysis && sp.Code.HasFiles)
                {
                    Debug.Assert(sp.Code.Files.Count > 0);
                    // 10/3/2015 - Truncate file list if license requires it
                    List<string> files = licensed.IsPOULimted ? sp.Code.Files.Take(licensed.POULimit).ToList() : sp.Code.Files;

                    // 10/3/2015 - Show number of files to be processed if truncated
                    if (!messageDefinition.Quiet.IsSet)
                    {
                        Console.WriteLine("{0} out of a total of {1} POU{2} will be processed", files.Count, sp.Code.Files.Count, sp.Code.Files.Count != 1 ? "s" : "");
                    }

                    if (!analyzer.Process(files, processFlags, messageFlags))
                    {
                        // Konfusing but consolidate message lists ...
                        MsgFlag m = MsgFlag.OR(new MsgFlag[] 
                        { 
                            messageFlags.LadderBody, messageFlags.LadderInterface, messageFlags.LadderDerived, 
                            messageFlags.StructTextBody, messageFlags.StructTextInterface, messageFlags.StructTextDerived 
                        });
                        MsgList.WriteLine(m, MsgElement.Severity.Error, null, "Failed to process the {0} files", sp.Code.Tag);
                        MsgList.WriteLine(m, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailProcessProgram;
                    }
                }

                // Process the EGD file
                if (sp.EGD.HasFiles)
                {
                    var iegd = new ExternalEGD();
                    iegd.AutoGenBlank = processFlags.AutoGenBlank;
                    iegd.IsSuppressDescription = messageFlags.IsEGDSuppressDescription;
                    if (!iegd.Process(thedata, sp.EGD.Files, messageFlags.EGD))
                    {
                        MsgList.WriteLine(messageFlags.EGD, MsgElement.Severity.Error, null, "Failed to process the {0} file", sp.EGD.Tag);
                        MsgList.WriteLine(messageFlags.EGD, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailEGD;
                    }
                }

                // Process the hardware file - must be last as some parts rely on the %AL (and name variable mapping)
                if (sp.Hardware.HasFiles)
                {
                    var ih = new ExternalHardware();
                    ih.IsSuppressDescription = messageFlags.IsHardwareSuppressDescription;
                    ih.AutoGenBlank = processFlags.AutoGenBlank;
                    if (!ih.Process(thedata, sp.Hardware.Files, messageFlags.Hardware))
                    {
                        MsgList.WriteLine(messageFlags.Hardware, MsgElement.Severity.Error, null, "Failed to process the {0} file", sp.Hardware.Tag);
                        MsgList.WriteLine(messageFlags.Hardware, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailHardware;
                    }
                }

                // Process the force file - dependes on per POU data so must be done after that
                if (sp.Force.HasFiles)
                {
                    var ifc = new ExternalForces();
                    if (!ifc.Process(thedata, sp.Force.Files, messageFlags.Force))
                    {
                        MsgList.WriteLine(messageFlags.Force, MsgElement.Severity.Error, null, "Failed to process the {0} files", sp.Force.Tag);
                        MsgList.WriteLine(messageFlags.Force, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailProcessForces;
                    }
                }

                // Propagation needs the analysed POU data, so it is skipped along with the
                // analysis. The mapped-address listing below still runs even when analysis is
                // skipped.
                if (!processFlags.SkipAnalysis)
                {
                    Propagation prop = new Propagation(thedata, messageFlags.Chain);
                    if (!prop.Process())
                    {
                        MsgList.WriteLine(messageFlags.Chain, MsgElement.Severity.Error, "Failed to propagate variables");
                        MsgList.WriteLine(messageFlags.Chain, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailPropogation;
                    }
                }

                // Process the call order
                if (!processFlags.SkipAnalysis && structureFlags.CallOrder.Match(MsgElement.Severity.Normal))
                {
                    CallTree routine = new CallTree(thedata.PouCache, structureFlags.CallOrder);
                    routine.Display();
                }

                // Process the mapped address
                if (structureFlags.MappedAddress.Match(MsgElement.Severity.Normal))
                {
                    // The second Propagation is built without a message flag and is used only to
                    // list mapped addresses; propagation itself is not run again here.
                    Propagation prop = new Propagation(thedata, null);
                    // 10/3/2014 Make sure to list in pou name order
                    if (!prop.MappedAddresses(structureFlags.MappedAddress, false, 0))
                    {
                        MsgList.WriteLine(messageFlags.Chain, MsgElement.Severity.Error, "Failed to list Mapped Address variables");
                        MsgList.WriteLine(messageFlags.Chain, MsgElement.Severity.Normal, null, "Finished processing at {0}", DateTime.Now);
                        MsgList.SFlush();
                        return RetCode_FailPropogation;
                    }
                }

                // report the details of the variable for the first arg (we don't actually do this for more than one)
                bool explainVar = defaultReportParamDef.ExplainList.IsSet;

                // Report variables is only done with the -r option
                // Explain var is always done
                bool reportVars = reportDefinition.ReportVars.IsSet;
                // Without -r, explain output is written immediately into the redirected stream.
                // With -r, it is left to the report stage.
                if (explainVar && !reportVars)
                {
                    Reporting.Access.Reporting.ExplainList(0, messageFlags.ReportSummary, false, defaultReportParamDef.ColumnSelect.Value);
                    explainVar = false;
                }

                // Redirect out to file if specified
                if (messageDefinition.OutFile.IsSet && !ro.Pop())
                {
                    Console.WriteLine(ro.StatusMsg);
                    Console.WriteLine(ro.ErrorMsg);
                    Console.Out.Flush();
                    return RetCode_BadArgs;
                }

                // Output messages for variable reporting as each report is produced
                MsgList reportErrors = new MsgList();

                // Generate reports as specified
                bool success = true;
                if (reportDefinition.ReportVars.IsSet)
                {
                    string reportDir = reportDefinition.ReportDir.IsSet ? reportDefinition.ReportDir.Value : string.Empty;
                    // A run without -r has no reports to fail. All report parameter sets are
                    // produced in one call, and their messages are collected in reportErrors for
                    // later display.
                    success = Reporting.Access.Reporting.VarReportList(thedata, sp, reportParamDefinitions, reportDir, reportErrors, new MsgFlag(false) { Normal = true });
                }

                // Redirect out to file if specified
                if (messageDefinition.OutFile.IsSet && !ro.Push(messageDefinition.OutFile.Value, true))
                {
                    Console.WriteLine(ro.StatusMsg);
                    Console.WriteLine(ro.ErrorMsg);
                    Console.Out.Flush();
                    return RetCode_BadArgs;
                }

                // Turn off nagging since it can (rarely) show up in the middle of the output causing confusion
                MsgList.NagEnabled = false;

                // Delayed output of explain summary
                if (reportDefinition.ReportVars.IsSet)
                {
                    // The collected report messages are shown only after all reports are written
                    // and nagging is off, so they are not interleaved with nag text.
                    reportErrors.Display(0, messageFlags.ReportSummary);
                }

                // Did everything go well
                if (!success)
                {
                    Console.Out.Flush();
                    return RetCode_FailReporting;
                }

                // Done at last!
                if (!messageDefinition.Quiet.IsSet)
                {
                    Console.WriteLine();
                    Console.WriteLine("Finished processing at {0}", DateTime.Now);
                }

                // Redirect out to file if specified
                if (messageDefinition.OutFile.IsSet && !ro.Pop())
                {
                    Console.WriteLine(ro.StatusMsg);
                    Console.WriteLine(ro.ErrorMsg);
                    Console.Out.Flush();
                    return RetCode_BadArgs;
                }

                Console.Out.Flush();

                #endregion
            }
            catch
            {
                // To be displayed as a courtesy to customer
                Console.WriteLine("{0} suffered an unexpected error.", ProgramInfo.ProductName);
                Console.WriteLine("Please send an email to {0} detailing what happened.", ProgramInfo.EmailAddress);
                Console.Out.Flush();
                return RetCode_ProgramCrash;
            }
            return RetCode_Good;

        }
    }
}
