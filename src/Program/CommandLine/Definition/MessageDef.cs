/*
 * Defines the command-line options that control source messages and related output, and turns
 * their parsed state into a MessageFlags summary. The constructor creates each option with short
 * and long names, help text and the minimum licensed functionality it needs, then adds it to
 * Options. Verbose, NoWarnings and Quiet are built first, because most message-category options
 * keep references to those same three objects. After parsing, Summary reads the options and fills
 * in the MessageFlags fields.
 */
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;

namespace Lanvonor.Program.CommandLine.Definition
{
    internal class MessageDef : DefBase
    {
        /// <summary>
        /// Category switches built with Verbose, Quiet and NoWarnings are read through Flag in
        /// Summary; the annotate and suppress switches are read through IsSet.
        /// </summary>
        public ArgBool ChainMsg { get; set;  }
        public ArgBool EGDMsg { get; set; }
        public ArgBool EGDSuppressDescriptionMsg { get; set; }
        public ArgBool ForceMsg { get; set;  }
        public ArgBool HardwareMsg { get; set; }
        public ArgBool HardwareSuppressDescriptionMsg { get; set; }
        public ArgString NameRegex { get; set; }
        public ArgBool LadderBodyMsg { get; set;  }
        public ArgBool LadderInterfaceMsg { get; set; }
        public ArgBool LadderDerivedMsg { get; set;  }
        public ArgBool LadderAnnotate { get; set; }
        public ArgBool LadderSuppressRungNum { get; set; }
        public ArgBool StructTextBodyMsg { get; set; }
        public ArgBool StructTextInterfaceMsg { get; set; }
        public ArgBool StructTextDerivedMsg { get; set; }
        public ArgBool StructTextAnnotate { get; set; }
        public ArgBool BlockInterfaceMsg { get; set;  }
        public ArgBool FileOrderMsg { get; set; } // Processing order messages
        public ArgBool PreloadMsg { get; set;  }
        public ArgBool ReportMsg { get; set; }
        public ArgBool Verbose { get; set; }
        public ArgBool Quiet { get; set; }
        public ArgBool NoWarnings { get; set; }
        public ArgString OutFile { get; set; }

        public MessageDef()
        {
            // The trailing newline is part of the title text.
            Title = "Source Message Arguments\n";

            #region Non-Standard message flags
            // These three are created before any category option. An object initializer copies the
            // current property value, so building them later would leave the category options
            // holding null.
            Verbose = new ArgBool()
            {
                ShortName = "mV",
                LongName = "Msgs-Verbose",
                Description = "Generate All Program Structure messages (can't be used with -mQ)",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            NoWarnings = new ArgBool()
            {
                ShortName = "mNW",
                LongName = "Msgs-NoWarnings",
                Description = "Suppress Program Structure Warning messages (can't be used with -mQ)",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            Quiet = new ArgBool()
            {
                ShortName = "mQ",
                LongName = "Msgs-Quiet",
                Description = "Suppress All Program Structure messages (can't be used with -mV or -mNW)",
                Expanded = string.Empty,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            // A string option with a parameter, shown in help as NameRegex. Summary passes its
            // text on together with a flag saying whether it was validly set.
            NameRegex = new ArgString()
            {
                ShortName = "mRN",
                LongName = "Msgs-Filter-By-Name",
                Description = "Filter source file messages by Name Regex",
                Expanded = string.Empty,
                ParameterName = "NameRegex",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Ladder Logic
            // Body and interface messages for ladder logic need only Trial functionality, whereas
            // derived-type messages need Standard.
            LadderBodyMsg = new ArgBool()
            {
                ShortName = "xLB",
                LongName = "Msgs-Ladder-Logic-Body",
                Description = "Ladder Logic - Body (Code) messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Trial,
            };

            LadderInterfaceMsg = new ArgBool()
            {
                ShortName = "xLI",
                LongName = "Msgs-Ladder-Logic-Interface",
                Description = "Ladder Logic - Interface messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Trial,
            };

            LadderDerivedMsg = new ArgBool()
            {
                ShortName = "xLD",
                LongName = "Msgs-Ladder-Logic-Derived",
                Description = "Ladder Logic - Derived data type and UDT messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            // Unlike the message categories, this option holds no Verbose, Quiet or NoWarnings
            // reference, and Summary reads it through IsSet alone.
            LadderAnnotate = new ArgBool()
            {
                ShortName = "xLA",
                LongName = "Ladder-Logic-Rung-Annotate",
                Description = "Ladder Logic - Annotate instructions with their IDs",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            // Inverted in Summary: setting this option clears LadderShowRungNum, so rung numbers
            // are shown unless it is given.
            LadderSuppressRungNum = new ArgBool()
            {
                ShortName = "xLRS",
                LongName = "Ladder-Logic-Rung-Number-Suppress",
                Description = "Ladder Logic - Suppress rung numbers",
                Expanded = string.Empty,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Structured Text
            // Mirrors the ladder logic group: body and interface need Trial, while derived needs
            // Standard.
            StructTextBodyMsg = new ArgBool()
            {
                ShortName = "xSB",
                LongName = "Msgs-Structured-Text-Body",
                Description = "Structured Text - Body (Code) messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Trial,
            };

            StructTextInterfaceMsg = new ArgBool()
            {
                ShortName = "xSI",
                LongName = "Msgs-Structured-Text-Interface",
                Description = "Structured Text - Interface messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Trial,
            };

            StructTextDerivedMsg = new ArgBool()
            {
                ShortName = "xSD",
                LongName = "Msgs-Structured-Text-Derived",
                Description = "Structured Text - Derived data type and UDT messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            // Read through IsSet alone in Summary, like LadderAnnotate.
            StructTextAnnotate = new ArgBool()
            {
                ShortName = "xSA",
                LongName = "Structured-Text-Variable-Annotate",
                Description = "Structured Text - Annotate code with Read/Write markers",
                Expanded = string.Empty,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region File Processing Order Messages
            // Its result goes to the Code field of the summary.
            FileOrderMsg = new ArgBool()
            {
                ShortName = "xFO",
                LongName = "Msgs-File-Processing-Order",
                Description = "File processing order messages",
                Expanded = string.Empty,
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region EGD processing
            // EGD and hardware each pair a message category with a description switch, and Summary
            // reads that switch as IsSet && IsValid.
            EGDMsg = new ArgBool()
            {
                ShortName = "eM",
                LongName = "Msgs-EGD-Processing",
                Description = "EGD Configuration messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            // Expanded states what holds when the switch is absent: descriptions stay in.
            EGDSuppressDescriptionMsg = new ArgBool()
            {
                ShortName = "eDS",
                LongName = "EGD-Configuration-Suppress",
                Description = "Suppress the description in the EGD Configuration",
                Expanded = "(Default is to include the description)",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Hardware Configuration
            HardwareMsg = new ArgBool()
            {
                ShortName = "hM",
                LongName = "Msgs-Hardware-Processing",
                Description = "Hardware Configuration messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            HardwareSuppressDescriptionMsg = new ArgBool()
            {
                ShortName = "hDS",
                LongName = "Hardware-Description-Suppress",
                Description = "Suppress the description in the Hardware Configuration",
                Expanded = "(Default is to include the description)",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Preload Messages
            // Preload, force, block interface, chaining and report categories are all wired to the
            // shared Verbose, Quiet and NoWarnings objects, like the categories above.
            PreloadMsg = new ArgBool()
            {
                ShortName = "pM",
                LongName = "Msgs-Preload-File-Processing",
                Description = "PreLoad Variable messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Force Messages
            ForceMsg = new ArgBool()
            {
                ShortName = "vM",
                LongName = "Msgs-Force-File-Processing",
                Description = "Variable Force messages",
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Block Interface
            BlockInterfaceMsg = new ArgBool()
            {
                ShortName = "iM",
                LongName = "Msgs-Library-Block-Processing",
                Description = "Function Block Interface Definition messages",
                Expanded = string.Empty,
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Chaining and Propagation Processing
            ChainMsg = new ArgBool()
            {
                ShortName = "kCP",
                LongName = "Msgs-Chaining-Processing",
                Description = "Linked Variable Chaining and Propagating messages",
                Expanded = string.Empty,
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Variable Report Messages
            // The only Trial-level option outside the ladder logic and structured text groups.
            ReportMsg = new ArgBool()
            {
                ShortName = "rM",
                LongName = "Msgs-Report-Summary",
                Description = "Variable Report messages (but not the reports themselves)",
                Expanded = string.Empty,
                Verbose = Verbose,
                Quiet = Quiet,
                NoWarnings = NoWarnings,
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Trial,
            };
            #endregion
            #region Messages Output File
            // Summary does not read this option; it stays available through the OutFile property
            // and through Options.
            OutFile = new ArgString()
            {
                ShortName = "O",
                LongName = "Messages-Output-File",
                Description = "Output file for all Source Messages and Structure Reports (IE Excluding Variable Report data)",
                Expanded = string.Empty,
                ParameterName = "OutputFile",
                ReqMinFunc = Lanvonor.Program.Licensing.Licensed.Functionality.Standard,
            };
            #endregion
            #region Option List
            // Each of the 24 properties is added exactly once, and this is the order in which they
            // sit in Options.
            Options.Add(Verbose);
            Options.Add(NoWarnings);
            Options.Add(Quiet);
            Options.Add(NameRegex);
            Options.Add(LadderBodyMsg);
            Options.Add(LadderInterfaceMsg);
            Options.Add(LadderDerivedMsg);
            Options.Add(LadderAnnotate);
            Options.Add(LadderSuppressRungNum);
            Options.Add(StructTextBodyMsg);
            Options.Add(StructTextInterfaceMsg);
            Options.Add(StructTextDerivedMsg);
            Options.Add(StructTextAnnotate);
            Options.Add(FileOrderMsg);
            Options.Add(EGDMsg);
            Options.Add(EGDSuppressDescriptionMsg);
            Options.Add(HardwareMsg);
            Options.Add(HardwareSuppressDescriptionMsg);
            Options.Add(PreloadMsg);
            Options.Add(ForceMsg);
            Options.Add(BlockInterfaceMsg);
            Options.Add(ChainMsg);
            Options.Add(ReportMsg);
            Options.Add(OutFile);
            #endregion
        }

        /// <summary>
        /// Call after parsing, since it only reads option state. Category fields take each option's
        /// Flag. Suppression and regex fields require IsSet and IsValid together, and the annotate
        /// and rung-number fields use IsSet alone.
        /// </summary>
        public SummaryFlags.MessageFlags Summary()
        {
            SummaryFlags.MessageFlags f = new SummaryFlags.MessageFlags();
            f.Chain = ChainMsg.Flag;
            f.BlockInterface = BlockInterfaceMsg.Flag;
            f.Force = ForceMsg.Flag;
            f.EGD = EGDMsg.Flag;
            f.IsEGDSuppressDescription = EGDSuppressDescriptionMsg.IsSet && EGDSuppressDescriptionMsg.IsValid;
            f.Hardware = HardwareMsg.Flag;
            f.IsHardwareSuppressDescription = HardwareSuppressDescriptionMsg.IsSet && HardwareSuppressDescriptionMsg.IsValid;
            f.Preload = PreloadMsg.Flag;
            f.Code = FileOrderMsg.Flag;
            f.ReportSummary = ReportMsg.Flag;
            f.IsNameRegex = NameRegex.IsSet && NameRegex.IsValid;
            // Copied even when the option is unset; IsNameRegex above tells whether the text
            // applies.
            f.NameRegex = NameRegex.Value;
            f.LadderDerived = LadderDerivedMsg.Flag;
            f.LadderInterface = LadderInterfaceMsg.Flag;
            f.LadderBody = LadderBodyMsg.Flag;
            f.LadderAnnotate = LadderAnnotate.IsSet;
            // Example: giving xLRS makes IsSet true, so LadderShowRungNum is false; leaving it out
            // shows rung numbers.
            f.LadderShowRungNum = !LadderSuppressRungNum.IsSet;
            f.StructTextBody = StructTextBodyMsg.Flag;
            f.StructTextInterface = StructTextInterfaceMsg.Flag;
            f.StructTextDerived = StructTextDerivedMsg.Flag;
            f.StructTextAnnotate = StructTextAnnotate.IsSet;

            return f;
        }



    }
}
