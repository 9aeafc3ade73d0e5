/*
 * Runs the whole program on small project XML files and checks the text it prints to the console.
 * Helper builders put ladder rungs together from string pieces: Pin wires an element's input to
 * another element's localId, and Pos and Out give every element the position and output point it
 * needs. Each test writes its XML into the shared temp folder through Behind.File and runs
 * Behind.Run with -X, that path and options. It then matches the captured output line by line,
 * using regular expressions where column spacing varies.
 */
using Xunit;

namespace Lanvonor.Tests
{
    public class AnalysisTests
    {
        /// <summary>
        /// Builds the input point of an element wired to the element whose localId is refId. When
        /// param is given, the connection also names which output of that element it takes:
        /// Pin("3", "Q") takes the timer's Q, which the listing later shows as {3}.Q.
        /// </summary>
        static string Pin(string refId, string param = null)
        {
            return $"<connectionPointIn><relPosition x=\"0\" y=\"0\"/><connection refLocalId=\"{refId}\"{(param == null ? "" : $" formalParameter=\"{param}\"")}/></connectionPointIn>";
        }

        /// <summary>
        /// All elements share one origin position, so any grouping into rungs that the output shows
        /// comes from the connections alone.
        /// </summary>
        const string Pos = "<position x=\"0\" y=\"0\"/>";
        /// <summary>
        /// A bare output point with no connections; elements that feed others carry it, and the
        /// elements they feed point back at them through Pin.
        /// </summary>
        const string Out = "<connectionPointOut><relPosition x=\"0\" y=\"0\"/></connectionPointOut>";

        /// <summary>
        /// Builds two POUs: Main in ladder with two rungs off the left rail, and Calc in structured
        /// text. In rung 1, contact Start drives timer T1, whose PT is the constant 500, and T1's Q
        /// drives coil Motor. Rung 2 starts at contact Ghost, which no localVars declares, and that
        /// contact enables a MOVE_INT from Count into the outVariable Speed.
        /// </summary>
        static string Program()
        {
            return "<project><types><pous>" +
                "<pou name=\"Main\" pouType=\"function\"><interface><localVars>" +
                "<variable name=\"Start\"><type><BOOL/></type></variable>" +
                "<variable name=\"Motor\"><type><BOOL/></type></variable>" +
                "<variable name=\"Count\"><type><INT/></type></variable>" +
                "<variable name=\"Speed\"><type><INT/></type></variable>" +
                "<variable name=\"T1\"><type><derived name=\"TON\"/></type></variable>" +
                "</localVars></interface><body><LD>" +
                $"<leftPowerRail localId=\"0\">{Pos}{Out}</leftPowerRail>" +
                $"<contact localId=\"2\" height=\"1\" width=\"1\">{Pos}{Pin("0")}{Out}<variable>Start</variable><addData><InstrInfo InstrID=\"1\"/></addData></contact>" +
                $"<inVariable localId=\"4\" height=\"1\" width=\"1\">{Pos}{Out}<expression>500</expression><addData><VarInfo Flags=\"0\" ConstType=\"1\"/></addData></inVariable>" +
                $"<block localId=\"3\" height=\"2\" width=\"2\" typeName=\"TON\" instanceName=\"T1\">{Pos}<inputVariables>" +
                $"<variable formalParameter=\"IN\">{Pin("2")}</variable><variable formalParameter=\"PT\">{Pin("4")}</variable></inputVariables>" +
                $"<outputVariables><variable formalParameter=\"Q\">{Out}</variable><variable formalParameter=\"ET\">{Out}</variable></outputVariables>" +
                "<addData><InstrInfo InstrID=\"100\"/></addData></block>" +
                $"<coil localId=\"5\" height=\"1\" width=\"1\">{Pos}{Pin("3", "Q")}<variable>Motor</variable><addData><InstrInfo InstrID=\"13\"/></addData></coil>" +
                $"<contact localId=\"6\" height=\"1\" width=\"1\">{Pos}{Pin("0")}{Out}<variable>Ghost</variable><addData><InstrInfo InstrID=\"1\"/></addData></contact>" +
                $"<inVariable localId=\"7\" height=\"1\" width=\"1\">{Pos}{Out}<expression>Count</expression><addData><VarInfo Flags=\"0\"/></addData></inVariable>" +
                $"<block localId=\"8\" height=\"2\" width=\"2\" typeName=\"MOVE_INT\">{Pos}<inputVariables>" +
                $"<variable formalParameter=\"EN\">{Pin("6")}</variable><variable formalParameter=\"IN\">{Pin("7")}</variable></inputVariables>" +
                $"<outputVariables><variable formalParameter=\"Q\">{Out}</variable></outputVariables>" +
                "<addData><InstrInfo InstrID=\"200\"/></addData></block>" +
                $"<outVariable localId=\"9\" height=\"1\" width=\"1\">{Pos}{Pin("8", "Q")}<expression>Speed</expression><addData><VarInfo Flags=\"0\"/></addData></outVariable>" +
                "</LD></body><addData><BlockType>blk</BlockType></addData></pou>" +
                "<pou name=\"Calc\" pouType=\"function\"><interface><localVars>" +
                "<variable name=\"A\"><type><INT/></type></variable><variable name=\"B\"><type><INT/></type></variable>" +
                "</localVars></interface><body><ST>B := A + 1;</ST></body><addData><BlockType>blk</BlockType></addData></pou>" +
                "</pous></types></project>";
        }

        /// <summary>
        /// A function block POU with one rung: contact Ghost, never declared, feeds coil Lamp. Lamp
        /// carries an empty variableData entry in its addData, and the tests expect a warning
        /// naming Lamp alongside the error for Ghost.
        /// </summary>
        static readonly string Small = "<project><types><pous><pou name=\"Small\" pouType=\"functionBlock\"><interface><localVars>" +
            "<variable name=\"Lamp\"><type><BOOL/></type><addData><variableData/></addData></variable></localVars></interface><body><LD>" +
            "<leftPowerRail localId=\"0\">" + Pos + Out + "</leftPowerRail>" +
            "<contact localId=\"1\" height=\"1\">" + Pos + Pin("0") +
            "<variable>Ghost</variable><addData><InstrInfo InstrID=\"1\"/></addData></contact>" +
            "<coil localId=\"2\" height=\"1\">" + Pos + Pin("1") +
            "<variable>Lamp</variable><addData><InstrInfo InstrID=\"13\"/></addData></coil>" +
            "</LD></body><addData><BlockType>fb</BlockType></addData></pou></pous></types></project>";

        /// <summary>
        /// A function block called from ladder on an instance declared in the POU, a structured
        /// text call with an output binding, and a ladder read of a two-dimensional array element.
        /// </summary>
        static readonly string Calls = "<project><types><pous>" +
            "<pou name=\"PumpFB\" pouType=\"functionBlock\"><interface><inputVars><variable name=\"Run\"><type><BOOL/></type></variable></inputVars>" +
            "<outputVars><variable name=\"Running\"><type><BOOL/></type></variable></outputVars></interface>" +
            "<body><ST>Running := Run;</ST></body><addData><BlockType>fb</BlockType></addData></pou>" +
            "<pou name=\"MainProg\" pouType=\"function\"><interface><localVars>" +
            "<variable name=\"Grid\" address=\"%R100\"><type><array><dimension lower=\"0\" upper=\"3\"/><dimension lower=\"0\" upper=\"2\"/><INT/></array></type><addData/></variable>" +
            "<variable name=\"Out1\"><type><INT/></type></variable><variable name=\"Go\"><type><BOOL/></type></variable>" +
            "<variable name=\"Lamp\"><type><BOOL/></type></variable><variable name=\"Pump1\"><type><derived name=\"PumpFB\"/></type></variable>" +
            "</localVars></interface><body><LD>" +
            "<leftPowerRail localId=\"0\">" + Pos + Out + "</leftPowerRail>" +
            "<inVariable localId=\"7\" height=\"1\" width=\"1\">" + Pos + Out + "<expression>Grid[2,1]</expression><addData><VarInfo Flags=\"0\"/></addData></inVariable>" +
            "<block localId=\"8\" height=\"2\" width=\"2\" typeName=\"MOVE_INT\">" + Pos + "<inputVariables>" +
            "<variable formalParameter=\"EN\">" + Pin("0") + "</variable><variable formalParameter=\"IN\">" + Pin("7") + "</variable></inputVariables>" +
            "<outputVariables><variable formalParameter=\"Q\">" + Out + "</variable></outputVariables><addData><InstrInfo InstrID=\"200\"/></addData></block>" +
            "<outVariable localId=\"9\" height=\"1\" width=\"1\">" + Pos + Pin("8", "Q") + "<expression>Out1</expression><addData><VarInfo Flags=\"0\"/></addData></outVariable>" +
            "<contact localId=\"10\" height=\"1\" width=\"1\">" + Pos + Pin("0") + Out + "<variable>Go</variable><addData><InstrInfo InstrID=\"1\"/></addData></contact>" +
            "<block localId=\"11\" height=\"2\" width=\"2\" typeName=\"PumpFB\" instanceName=\"Pump1\">" + Pos + "<inputVariables>" +
            "<variable formalParameter=\"EN\">" + Pin("10") + "</variable><variable formalParameter=\"Run\">" + Pin("10") + "</variable></inputVariables>" +
            "<outputVariables><variable formalParameter=\"Running\">" + Out + "</variable></outputVariables><addData><InstrInfo InstrID=\"300\"/></addData></block>" +
            "<coil localId=\"12\" height=\"1\" width=\"1\">" + Pos + Pin("11", "Running") + "<variable>Lamp</variable><addData><InstrInfo InstrID=\"13\"/></addData></coil>" +
            "</LD></body><addData><BlockType>blk</BlockType></addData></pou>" +
            "<pou name=\"StProg\" pouType=\"function\"><interface><localVars>" +
            "<variable name=\"Flag\"><type><BOOL/></type></variable><variable name=\"Lamp\"><type><BOOL/></type></variable>" +
            "<variable name=\"Pump2\"><type><derived name=\"PumpFB\"/></type></variable>" +
            "</localVars></interface><body><ST>Pump2(Run := Flag, Running => Lamp);</ST></body><addData><BlockType>blk</BlockType></addData></pou>" +
            "</pous></types></project>";

        /// <summary>
        /// Every call here puts -X and the file first and requires exit code 0; tests that expect a
        /// failing code call Behind.Run directly.
        /// </summary>
        static string Run(string file, params string[] args)
        {
            string output;
            var all = new System.Collections.Generic.List<string> { "-X", file };
            all.AddRange(args);
            Assert.Equal(0, Behind.Run(out output, all.ToArray()));
            return output;
        }

        [Fact]
        public void LadderAndStructuredTextPousAreListedWithTheirReadsAndWrites()
        {
            // The four -x options bring out the ladder and structured text listings checked next,
            // and -rV adds the variable report that the loop below matches.
            string output = Run(Behind.File("analysis-main.xml", Program()), "-xLB", "-xLA", "-xSB", "-xSA", "-rV");
            // Each listing line starts with the rung number, then the element kind and its
            // {localId}; what follows '<=' is what feeds the element, here the left rail.
            Assert.Contains("1 NOCON {2} Start <= (LeftPwrRail)", output);
            // A constant input is listed by its value where a variable name would stand.
            Assert.Contains("1 READ {4} 500", output);
            // The block line pairs each formal input with the localId wired to it, so IN comes
            // from contact {2} and PT from the constant {4}.
            Assert.Contains("1 BLOCK {3} TON T1 <= [IN <- {2}] [PT <- {4}]", output);
            // The coil's source is block 3's Q output, from Pin("3", "Q").
            Assert.Contains("1 COIL {5} Motor <= {3}.Q", output);
            Assert.Contains("2 NOCON {6} Ghost <= (LeftPwrRail)", output);
            // Ghost is in no localVars, so the lookup fails under both the bare and the
            // POU-qualified name, yet the run still exits with 0, as Run requires.
            Assert.Contains("** ERR  In POU Main, rung 2, Could not find Ghost as either Ghost, or Main.Ghost", output);
            Assert.Contains("2 READ {7} Count", output);
            Assert.Contains("2 BLOCK {8} MOVE_INT <= [EN <- {6}] [IN <- {7}]", output);
            // The outVariable names both the block and the output it takes, {8} and Q.
            Assert.Contains("2 WRITE {9} Speed <= {8} Q", output);
            // In the structured text listing, B, which is assigned, is set in angle brackets and
            // A, which is read, in braces; the report rows below agree.
            Assert.Contains("<B> := {A} + 1", output);
            // The report marks each variable read (column 2) or written (column 3).
            foreach (string line in new[] { @"Main\.Start +BOOL +-R-", @"Main\.Motor +BOOL +--W", @"Main\.Count +INT +-R-",
                                             @"Main\.Speed +INT +--W", @"Main\.T1 +TON +-RW", @"Calc\.A +INT +-R-", @"Calc\.B +INT +--W" })
            {
                // (?m) lets ^ match at every line start, so each name must begin its own report
                // row; T1 carries both the read and the written mark.
                Assert.Matches("(?m)^" + line, output);
            }
            Assert.DoesNotContain("Auto-generated", output);
        }

        [Fact]
        public void MessageLevelsChooseWhatTheLadderStageShows()
        {
            string file = Behind.File("analysis-small.xml", Small);
            const string err = "** ERR  In POU Small, rung 1, Could not find Ghost";
            const string warn = "++ Warn In POU Small Interface, Local Variable Lamp is not a member";

            // With -xLB the ladder listing appears beside the messages, but without the interface
            // dump that -mV adds.
            string output = Run(file, "-xLB");
            Assert.Contains("1 NOCON Ghost", output);
            Assert.Contains(err, output);
            Assert.Contains(warn, output);
            Assert.DoesNotContain("localVars", output);

            // With no options only the messages remain, both the error and the warning, and no
            // listing.
            output = Run(file);
            Assert.DoesNotContain("NOCON", output);
            Assert.Contains(err, output);
            Assert.Contains(warn, output);

            // With -mNW the warning disappears while the error stays.
            output = Run(file, "-mNW");
            Assert.Contains(err, output);
            Assert.DoesNotContain("Warn", output);

            // With -mQ nothing is printed at all, errors included.
            Assert.Equal(string.Empty, Run(file, "-mQ").Trim());

            // A POU left out by -mRN shows only its errors, and nothing when quiet.
            output = Run(file, "-mRN", "^Main");
            Assert.Contains(err, output);
            Assert.DoesNotContain("Warn", output);
            Assert.Equal(string.Empty, Run(file, "-mRN", "^Main", "-mQ").Trim());

            // -mV shows the interface sections, the derived types and the ladder listing, even
            // though no -x option is given.
            output = Run(file, "-mV");
            Assert.Contains("localVars", output);
            Assert.Contains("Derived Types", output);
            Assert.Contains("1 NOCON Ghost", output);
            Assert.Contains(err, output);
            Assert.Contains(warn, output);
        }

        [Fact]
        public void NameFilterListsOnlyMatchingPous()
        {
            // The filter is a regular expression: ^Calc$ keeps Calc's structured text, drops
            // Main's heading and ladder lines, and still lets Main's Ghost error through.
            string output = Run(Behind.File("analysis-filter.xml", Program()), "-xLB", "-xSB", "-mRN", "^Calc$");
            Assert.Contains("B := A + 1", output);
            Assert.DoesNotContain("Main  [", output);
            Assert.DoesNotContain("NOCON", output);
            Assert.Contains("Could not find Ghost", output);
        }

        [Fact]
        public void BlockCallsBindingsAndTwoDimensionalArraysFromABareFileName()
        {
            // The file is written into Behind.Dir and then named by its bare file name, so the run
            // has to find it through the working directory.
            Behind.File("analysis-calls.xml", Calls);
            // The current folder is kept so it can be put back afterwards.
            string folder = System.IO.Directory.GetCurrentDirectory();
            System.IO.Directory.SetCurrentDirectory(Behind.Dir);
            string output;
            try
            {
                // -xSB lists the structured text, which includes the Pump2 call checked below.
                output = Run("analysis-calls.xml", "-xSB", "-rV");
            }
            finally
            {
                // The working directory is process-wide, so it is restored even when the run
                // fails; the assertions come afterwards, so a failing assertion cannot leave it
                // changed.
                System.IO.Directory.SetCurrentDirectory(folder);
            }
            // Row by row: Grid[i,j] lies j + i * 2 registers on from %R100.
            Assert.Matches(@"MainProg\.Grid\[1, 0\] +INT +%R00102 -------", output);
            // Following the rule above, Grid[2,1] lies 1 + 2 * 2 = 5 registers on, at %R00105, and
            // the ladder read marks it R. Grid[1,0] lies 0 + 1 * 2 = 2 registers on, at %R00102,
            // and is listed with no access at all.
            Assert.Matches(@"MainProg\.Grid\[2, 1\] +INT +%R00105 -R-----", output);
            // The coil is wired from Pin("11", "Running"), so the rung reads Pump1's Running
            // output, and the report shows it both read and written.
            Assert.Matches(@"MainProg\.Pump1\.Running +BOOL +-RW----", output);
            Assert.Matches(@"MainProg\.Pump1\.Y0 +BOOL +--W----", output);
            // The structured text call is listed token by token. Its := binding passes Flag in to
            // Run and its => binding passes Running out to Lamp, which the next two report rows
            // check as read and written.
            Assert.Contains("Pump2 ( Run := Flag , Running => Lamp )", output);
            Assert.Matches(@"StProg\.Flag +BOOL +-R-----", output);
            Assert.Matches(@"StProg\.Lamp +BOOL +--W----", output);
            Assert.DoesNotContain("Auto-generated", output);
        }

        /// <summary>
        /// Builds a function block POU with one BOOL input IN and one BOOL output Q. When locals is
        /// given, it is inserted as a further interface section, and body becomes the structured
        /// text.
        /// </summary>
        static string Fb(string name, string body, string locals = "")
        {
            return "<pou name=\"" + name + "\" pouType=\"functionBlock\"><interface><inputVars><variable name=\"IN\"><type><BOOL/></type></variable></inputVars>" +
                "<outputVars><variable name=\"Q\"><type><BOOL/></type></variable></outputVars>" + locals + "</interface>" +
                "<body><ST>" + body + "</ST></body><addData><BlockType>fb</BlockType></addData></pou>";
        }

        /// <summary>
        /// Builds a contact with localId id, fed from the element whose localId is from and testing
        /// the variable name, with the same InstrID as the other contacts in this file.
        /// </summary>
        static string Contact(int id, int from, string name)
        {
            return $"<contact localId=\"{id}\" height=\"1\" width=\"1\">{Pos}{Pin(from.ToString())}{Out}<variable>{name}</variable><addData><InstrInfo InstrID=\"1\"/></addData></contact>";
        }

        /// <summary>
        /// The rungs' instructions are not in rung order: the block takes rung 1 from contact 1
        /// after rung 2 was handed out, and passes rung 1 back to contact 6. The block of type
        /// Valve takes no access from BigValve, whose name holds Valve. A function block local
        /// needs no addData.
        /// </summary>
        [Fact]
        public void RungsOutOfOrderAndACustomBlockOfAContainedName()
        {
            // Contacts 1, 3 and 6 all hang off the rail. Contact 3 feeds coil Y alone, while
            // contacts 1 and 6 both feed block 11, which appears before contact 6 in the XML, so 1
            // and 6 meet only through the block.
            string xml = "<project><types><pous>" + Fb("Valve", "Q := 1;", "<localVars><variable name=\"Tmp\"><type><BOOL/></type></variable></localVars>") +
                Fb("BigValve", "Q := IN;") +
                "<pou name=\"Main\" pouType=\"function\"><interface><localVars>" +
                "<variable name=\"V1\"><type><derived name=\"Valve\"/></type></variable>" +
                "</localVars></interface><body><LD>" +
                "<leftPowerRail localId=\"0\">" + Pos + Out + "</leftPowerRail>" +
                Contact(1, 0, "A") + Contact(3, 0, "B") +
                "<coil localId=\"4\" height=\"1\" width=\"1\">" + Pos + Pin("3") + "<variable>Y</variable><addData><InstrInfo InstrID=\"13\"/></addData></coil>" +
                "<block localId=\"11\" height=\"2\" width=\"2\" typeName=\"Valve\" instanceName=\"V1\">" + Pos + "<inputVariables>" +
                "<variable formalParameter=\"EN\">" + Pin("1") + "</variable><variable formalParameter=\"IN\">" + Pin("6") + "</variable></inputVariables>" +
                "<outputVariables><variable formalParameter=\"Q\">" + Out + "</variable></outputVariables><addData><InstrInfo InstrID=\"300\"/></addData></block>" +
                Contact(6, 0, "D") + "</LD></body><addData><BlockType>blk</BlockType></addData></pou></pous></types></project>";
            string output = Run(Behind.File("analysis-rungs.xml", xml), "-xLB", "-rV");
            Assert.Contains("1 BLOCK Valve V1", output);
            Assert.Contains("1 NOCON D", output);
            // Regrouping the rungs must not print any message about a rung id.
            Assert.DoesNotContain("rung id", output);
            // V1's IN input is bound from contact 6, so the call marks the instance member IN as
            // written.
            Assert.Matches(@"Main\.V1\.IN +BOOL +--W----", output);
        }

        static string Udt(string name, string member)
        {
            // Wraps the member declarations in a named structure data type, meant to sit under
            // dataTypes.
            return "<dataType name=\"" + name + "\"><baseType><struct>" + member + "</struct></baseType></dataType>";
        }

        /// <summary>
        /// A structure whose one member lies at byte 0 is sized by it; a type name may hold
        /// "array"; a derived variable needs no addData; an element's member keeps its name.
        /// </summary>
        [Fact]
        public void DerivedTypesAndElementMembersKeepTheirParts()
        {
            // Level is a DINT at byte offset 0 and is the only member of both Tank and TankArray,
            // so each structure comes out 4 bytes long.
            const string level = "<variable name=\"Level\"><type><DINT/></type><addData><UDTElementInfo BitMask=\"0\" ByteOffset=\"0\"/></addData></variable>";
            string xml = "<project><types><dataTypes>" + Udt("Tank", level) + Udt("TankArray", level) + "</dataTypes><pous>" +
                "<pou name=\"Main\" pouType=\"function\"><interface><localVars>" +
                "<variable name=\"T1\"><type><derived name=\"Tank\"/></type></variable>" +
                "<variable name=\"Tanks\"><type><derived name=\"TankArray\"/></type></variable>" +
                "</localVars></interface><body><ST>Q := Cell[2].Level;</ST></body><addData><BlockType>blk</BlockType></addData></pou></pous></types></project>";
            // -mV prints the derived type sizes, and -rV prints the variable report.
            string output = Run(Behind.File("analysis-derived.xml", xml), "-mV", "-rV");
            Assert.Contains("Tank, 4 Bytes", output);
            Assert.Matches(@"Main\.Tanks +TankArray ", output);
            // The instance T1 is expanded into one row per member, named T1.Level.
            Assert.Matches(@"Main\.T1\.Level +DINT ", output);
            // Cell is declared nowhere, yet the structured text read of Cell[2].Level is reported
            // at the start of a line under that name, with its index and member intact.
            Assert.Matches(@"(?m)^Cell\[2\]\.Level +-R-", output);

            // A member without a type stops the derived stage with a message.
            string bad = Behind.File("analysis-untyped.xml", "<project><types><dataTypes>" + Udt("Bad", "<variable name=\"Loose\"/>") +
                "</dataTypes><pous><pou name=\"P\" pouType=\"function\"><body><ST>Q := 1;</ST></body><addData><BlockType>blk</BlockType></addData></pou></pous></types></project>");
            // An untyped member makes the run exit with -3, the code Behind.Steps returns when
            // code analysis fails.
            Assert.Equal(-3, Behind.Run(out output, "-X", bad));
            Assert.Contains("Trying to process Bad but had a problem with Loose", output);
        }

        [Fact]
        public void AFractionalConstantReadsItsPointInAnyCulture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // German culture writes decimals with a comma, so a parse that followed the thread
            // culture would not read "1.5" as one and a half.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, new Instructions.Utility.Constant("1.5").DoubleValue);
            }
            finally
            {
                // Culture belongs to the thread and later tests may run on it, so the old culture
                // is put back even when the assertion fails.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnUnknownPouTypeFailsItsFileNamedByItsOwnPath()
        {
            // Only function and functionBlock POUs appear in the passing tests; a POU of type
            // program makes the whole file fail.
            string file = Behind.File("analysis-unknown.xml", "<project><types><pous><pou name=\"P\" pouType=\"program\"/></pous></types></project>");
            string output;
            Assert.Equal(-3, Behind.Run(out output, "-X", file));
            Assert.Contains("encountered POU named P of unknown type: program", output);
            // The failure message names the file by the full path that Behind.File returned.
            Assert.Contains("Failed to process file " + file, output);
        }
    }
}
