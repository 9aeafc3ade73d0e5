/*
 * Builds small project XML files and runs the program with structure options, checking the
 * listings and variable report. Pou wraps a body in a pou element with globals and extra addData,
 * and Call makes an LD CALL block that calls another POU. Var makes an addressed global, and
 * Program writes the POUs into one project file. Run checks the exit code and strips "\r" so
 * expectations can use "\n".
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Lanvonor.Tests
{
    /// <summary>
    /// Program structure: call order (-sCO), file order (-xFO), the process switches (-xKF, -xKA,
    /// -aBD), chaining and propagation (-kCP) and mapped addresses (-sMA).
    /// </summary>
    public class StructureTests
    {
        static string Pou(string name, string lang, string body, string vars = "", string type = "function", string addData = "")
        {
            // Only functionBlock POUs get BlockType FB; every other POU type gets Blk.
            string blockType = type == "functionBlock" ? "FB" : "Blk";
            return $"<pou name=\"{name}\" pouType=\"{type}\"><addData><BlockType>{blockType}</BlockType>{addData}</addData>"
                + $"<interface><globalVars>{vars}</globalVars></interface><body><{lang}>{body}</{lang}></body></pou>";
        }

        static string Call(int id, string callee)
        {
            // The callee is named in instanceName of a CALL block. id sets both localId and the y
            // position, so within one POU the calls lie in id order.
            return $"<block localId=\"{id}\" height=\"1\" typeName=\"CALL\" instanceName=\"{callee}\"><position x=\"0\" y=\"{id}\"/>"
                + "<addData><InstrInfo InstrID=\"1\"/></addData></block>";
        }

        static string Var(string name, string address, string type, string addData = "")
        {
            // address may be another variable's name rather than a register, as B uses A below.
            return $"<variable name=\"{name}\" address=\"{address}\"><type>{type}</type>{addData}</variable>";
        }

        static string Program(string file, params string[] pous)
        {
            return Behind.File(file, "<project><types><pous>" + string.Concat(pous) + "</pous></types></project>");
        }

        static string Run(int expected, params string[] args)
        {
            string output;
            Assert.Equal(expected, Behind.Run(out output, args));
            return output.Replace("\r", "");
        }

        [Fact]
        public void CallOrderListsTheCallTreeOnlyWhenAsked()
        {
            string f = Program("t5_calls.xml",
                Pou("Main", "LD", Call(1, "SubB") + Call(2, "SubA")),
                Pou("SubA", "LD", Call(1, "SubC")),
                Pou("SubB", "ST", "x := 1;"),
                Pou("SubC", "ST", "y := 1;"));

            string output = Run(0, "-X", f, "-sCO");
            // In call order, not name order: SubB before SubA.
            Assert.Contains("POU Call Order", output);
            // Each nesting level adds two spaces, so SubC shows as SubA's callee.
            Assert.Contains("\n  Main\n    SubB\n    SubA\n      SubC\n", output);
            Assert.DoesNotContain("POU Call Order", Run(0, "-X", f));
            // -sCO together with -xKA is refused with -1.
            Run(-1, "-X", f, "-sCO", "-xKA");
        }

        [Fact]
        public void FileOrderPutsAReferencedPouFileFirst()
        {
            Program("t5_fo_a.xml", Pou("Alpha", "ST", "p := 1;", addData: "<PouReference>BETA</PouReference>"));
            Program("t5_fo_b.xml", Pou("Beta", "ST", "q := 1;"));

            // The wildcard matches both files, a before b by name. -xFO moves b first because
            // Alpha in file a references BETA, which matches Beta in file b.
            string output = Run(0, "-X", Path.Combine(Behind.Dir, "t5_fo_*.xml"), "-xFO", "-xSB");
            int sorted = output.IndexOf("Files sorted from least to most dependent");
            Assert.True(sorted >= 0);
            // Positions are searched only after the sorted-files heading, so earlier mentions of
            // the file names do not count.
            Assert.True(output.IndexOf("t5_fo_b.xml", sorted) < output.IndexOf("t5_fo_a.xml", sorted));
            // POU names compare without case, so Beta is listed once.
            Assert.Equal(1, Regex.Matches(output.Substring(sorted), "t5_fo_b.xml").Count);
            // The analysis follows the same order.
            Assert.True(output.IndexOf("Beta  [") < output.IndexOf("Alpha  ["));
        }

        [Fact]
        public void SkipSwitchesAndBlankAutoDescriptions()
        {
            string f = Program("t5_sw.xml",
                Pou("Main", "ST", "Z := Q;"),
                Pou("Fb1", "ST", "F := 1;", type: "functionBlock"));
            // W (DINT) and R1 (INT) share %R00001, so the mapped-address listing shows R1 nested
            // under W.
            string pre = Behind.File("t5_sw_pre.xml", "<Variables>"
                + "<Variable><Name>W</Name><DataType>DINT</DataType><IOAddress>%R00001</IOAddress><Description/><ArrayDimension1/><ArrayDimension2/><Publish/></Variable>"
                + "<Variable><Name>R1</Name><DataType>INT</DataType><IOAddress>%R00001</IOAddress><Description/><ArrayDimension1/><ArrayDimension2/><Publish/></Variable>"
                + "</Variables>");

            string output = Run(0, "-X", f, "-rV");
            Assert.Matches(@"(?m)^F\s", output);
            Assert.Contains("** Auto-generated variable from Structured Text processing in POU Main", output);

            // -xKF drops the function block; -aBD blanks the auto-generated description.
            output = Run(0, "-X", f, "-rV", "-xKF", "-aBD");
            Assert.DoesNotMatch(@"(?m)^F\s", output);
            Assert.Matches(@"(?m)^Z\s", output);
            Assert.DoesNotContain("** Auto-generated", output);

            // -xKA analyses no POU, yet the mapped-address listing still runs.
            output = Run(0, "-X", f, "-P", pre, "-xKA", "-sMA", "-rV");
            Assert.DoesNotMatch(@"(?m)^Z\s", output);
            Assert.Contains("  %R00001 DINT W\n    %R00001 INT R1\n", output);
        }

        [Fact]
        public void AccessReachesChainedMappedAndArrayVariables()
        {
            // B's address is A, which chains B to A. W, a DINT at %R00001, covers R1 at %R00001
            // and R2 at %R00002. Arr holds three INTs from %R00020, so Arr[1] is at %R00021.
            string vars = Var("W", "%R00001", "<DINT/>") + Var("R1", "%R00001", "<INT/>") + Var("R2", "%R00002", "<INT/>")
                + Var("A", "%R00010", "<INT/>") + Var("B", "A", "<INT/>")
                + Var("Arr", "%R00020", "<array><dimension lower=\"0\" upper=\"2\"/><INT/></array>", "<addData/>");
            string f = Program("t5_chain.xml", Pou("Main", "ST", "B := 1;\nZ := A;\nW := 0;\nY := Arr;", vars));

            // -kCP carries access along the chain in both directions. The W rows below show the
            // write to W reaching the INT registers inside it.
            string output = Run(0, "-X", f, "-kCP", "-sMA", "-rV");
            Assert.Contains("Simple: B => A", output);
            // B's write goes up to A, and A's read comes down to B.
            Assert.Matches(@"(?m)^A\s+INT\s+%R00010 -RW", output);
            Assert.Matches(@"(?m)^B\s+INT\s+A -RW", output);
            // W's write reaches the variables inside it; the read of Arr reaches its elements.
            Assert.Matches(@"(?m)^R1\s+INT\s+%R00001 --W", output);
            Assert.Matches(@"(?m)^R2\s+INT\s+%R00002 --W", output);
            Assert.Matches(@"(?m)^Arr\[1\]\s+INT\s+%R00021 -R-", output);
            Assert.Contains("  %R00001 DINT W\n    %R00001 INT R1\n    %R00002 INT R2\n", output);
        }
    }
}
