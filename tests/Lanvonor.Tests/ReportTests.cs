/*
 * Runs the program on one small structured-text project with report options and checks which rows,
 * columns and files result. Report always adds the program file and -rV and turns "\r\n" into
 * "\n". Rows then takes the first word of each row in every text table, so tests can compare row
 * order with a list of expected names. Other tests cover CSV output to a file, parameter files
 * holding one report per line, refusal of bad column values, and what the -O listing file
 * receives.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Lanvonor.Tests
{
    /// <summary>
    /// Variable reports (-rV and its filter, sort, column and file options) and the -O listing
    /// file, run on one small structured-text program.
    /// </summary>
    public class ReportTests
    {
        // Globals on input, output, register and no address; one local; the body writes Motor and
        // Speed and reads StartPb.
        const string Prog = @"<project><types><pous>
<pou name=""Main"" pouType=""function"">
 <interface>
  <globalVars>
   <variable name=""StartPb"" address=""%I00001""><type><BOOL/></type><documentation>Start push button</documentation></variable>
   <variable name=""Motor"" address=""%Q00001""><type><BOOL/></type><documentation>Motor run</documentation></variable>
   <variable name=""Speed"" address=""%R00010""><type><INT/></type><documentation>Speed setpoint</documentation></variable>
   <variable name=""Spare""><type><INT/></type><documentation>Unused word</documentation></variable>
  </globalVars>
  <localVars>
   <variable name=""Count""><type><INT/></type><documentation>Local counter</documentation></variable>
  </localVars>
 </interface>
 <body><ST>Motor := StartPb;
Speed := 10;</ST></body>
</pou></pous></types></project>";

        /// <summary>
        /// The access columns between Address and Description are either empty or hold a single
        /// letter.
        /// </summary>
        const string CsvHead = "Name,DataType,Address,IsInputScan,IsRead,IsWrite,IsComputedRead,IsComputedWrite,IsBlock,IsOutputScan,Description";
        /// <summary>
        /// Motor is written by the body and sits on a %Q address, which gives W under IsWrite and Q
        /// under IsOutputScan. Name, type and description are quoted; the address is not.
        /// </summary>
        const string CsvMotor = "\"Motor\",\"BOOL\",%Q00001,,,W,,,,Q,\"Motor run\"";

        static string ProgFile { get { return Behind.File("t2-report-prog.xml", Prog); } }

        /// <summary>Runs with the program and -rV; the output has its line ends made "\n".</summary>
        static int Report(out string output, params string[] more)
        {
            int rc = Behind.Run(out output, new[] { "-X", ProgFile, "-rV" }.Concat(more).ToArray());
            // Without this the "\n" literals in the expectations would fail on Windows line ends.
            output = output.Replace("\r\n", "\n");
            return rc;
        }

        /// <summary>The names in the rows of every plain-text report, in order.</summary>
        static string[] Rows(string output)
        {
            var rows = new System.Collections.Generic.List<string>();
            bool inRows = false;
            foreach (string line in output.Split('\n'))
            {
                // A line made only of dash runs separated by single spaces is a table's underline,
                // so rows start after it. Example: "Name Type\n---- ----\nMotor BOOL\n\n" yields
                // only "Motor".
                if (Regex.IsMatch(line, "^-+( -+)*$")) { inRows = true; continue; }
                // A blank line ends the table, so text after it is not taken as rows until the
                // next underline.
                if (line.Trim().Length == 0) inRows = false;
                else if (inRows) rows.Add(line.Split(' ')[0]);
            }
            return rows.ToArray();
        }

        /// <summary>
        /// Worked cases: -fA W keeps the two variables the body writes. -fT L keeps only the local,
        /// which is reported as Main.Count. -fRN, -fRA and -fRD match a regex against name, address
        /// and description respectively. "run" matches only "Motor run", and ^S matches three
        /// names.
        /// </summary>
        [Theory]
        [InlineData("-fA", "W", "Motor Speed")]
        [InlineData("-fM", "I", "StartPb")]
        [InlineData("-fT", "L", "Main.Count")]
        [InlineData("-fRN", "^S", "Spare Speed StartPb")]
        [InlineData("-fRA", "%R", "Speed")]
        [InlineData("-fRD", "run", "Motor")]
        public void EachFilterKindKeepsOnlyItsVariables(string option, string value, string names)
        {
            string output;
            Assert.Equal(0, Report(out output, option, value));
            Assert.Equal(names.Split(' '), Rows(output));
            // The summary count agrees with the number of names, for example 3 for the ^S filter.
            Assert.Contains($"{names.Split(' ').Length} variable", output);
        }

        /// <summary>
        /// In the AN case the three addressed variables come first in address order (%I, %Q, %R).
        /// Main.Count and Spare have no address, tie on that key, and fall back to name order.
        /// </summary>
        [Theory]
        [InlineData("Dn", "StartPb Motor Speed Spare Main.Count")]
        [InlineData("AN", "StartPb Motor Speed Main.Count Spare")]
        public void SortAppliesEachKeyInTurn(string sort, string names)
        {
            string output;
            Assert.Equal(0, Report(out output, "-rS", sort));
            Assert.Equal(names.Split(' '), Rows(output));
        }

        [Fact]
        public void ChosenColumnsAndWidthsShapeTheTextReportAndExplainDescribesThem()
        {
            string output;
            // Widths 12, 6 and 20 pad the Name, Type and Description headers and rules. With no
            // address column, %Q00001 never appears. -rE explains only the selected columns.
            Assert.Equal(0, Report(out output, "-rCS", "NDE", "-rCW", "N12:D6:E20", "-rE"));
            Assert.Contains("\nName         Type   Description\n------------ ------ --------------------\nMain.Count   INT    Local counter\n", output);
            Assert.DoesNotContain("%Q00001", output);
            Assert.Contains("Name Column", output);
            Assert.Contains("The description associated with the variable.", output);
            Assert.DoesNotContain("Access Criteria Columns", output);

            // The Description rule is never shorter than its title.
            Assert.Equal(0, Report(out output, "-rCS", "NE", "-fRN", "^Motor", "-rM"));
            // Worked: "Description" is 11 characters and "Motor run" only 9, so the rule is 11
            // dashes. The Name column is 5 wide, the length of "Motor".
            Assert.Contains("\nName  Description\n----- -----------\nMotor Motor run\n", output);
            Assert.Contains("Directed to console", output);
        }

        [Fact]
        public void CsvReportGoesToTheFileInTheReportDirectory()
        {
            string file = Path.Combine(Behind.Dir, "t2-report.csv");
            // Deleting the file first ensures the lines read back were written by this run.
            File.Delete(file);
            string output;
            // The CSV rows go only to the file under -rD, so the console never shows Motor. In the
            // file, Main.Count sorts before Motor.
            Assert.Equal(0, Report(out output, "-rC", "-rD", Behind.Dir, "-rF", "t2-report.csv", "-fRN", "^M"));
            Assert.Equal(new[] { CsvHead, "\"Main.Count\",\"INT\",,,,,,,,,\"Local counter\"", CsvMotor }, File.ReadAllLines(file));
            Assert.DoesNotContain("Motor", output);
        }

        [Fact]
        public void ExplainWithoutReportsListsTheChosenColumnsAndEndsWell()
        {
            string output;
            // No -rV here, so -rE describes the columns chosen by NC without producing any report
            // data.
            Assert.Equal(0, Behind.Run(out output, "-X", ProgFile, "-rE", "-rM", "-rCS", "NC"));
            Assert.Contains("Name Column", output);
            Assert.Contains("Access Criteria Columns", output);
            Assert.DoesNotContain("Data Type", output);
            Assert.DoesNotContain("Report Data", output);
        }

        [Fact]
        public void ParamFileGivesOneReportPerLine()
        {
            // Each non-empty line is its own report. Text after # is ignored and the blank line
            // adds no report, giving a CSV report of Motor and a text report of StartPb.
            string defs = Behind.File("t2-report-defs.txt", "-fRN ^Motor -rC  # as CSV\n\n-fM I\n");
            string output;
            Assert.Equal(0, Report(out output, "-rP", defs));
            Assert.Contains($"\n{CsvHead}\n{CsvMotor}\n", "\n" + output);
            Assert.Equal(new[] { "StartPb" }, Rows(output));
        }

        [Fact]
        public void ParamFileLineWithABadOptionIsNamedByFileAndLine()
        {
            string defs = Behind.File("t2-report-bad.txt", "-fM I\n-rCS Q\n-zz\n");
            string output;
            // All errors in the file are collected, each prefixed by the file name and the 1-based
            // line number in parentheses. The run then ends with -1 before any report is produced.
            Assert.Equal(-1, Report(out output, "-rP", defs));
            Assert.Contains("t2-report-bad.txt(2)-rCS could not interpret \"Q\"", output);
            Assert.Contains("t2-report-bad.txt(3)-zz", output);
            Assert.DoesNotContain("Report Data", output);
        }

        /// <summary>
        /// Each row is refused: an unknown column letter, a repeated column, a width with a
        /// trailing letter, a width set twice for one column, and a width for an unknown column.
        /// </summary>
        [Theory]
        [InlineData("-rCS", "NX", "<ColumnSelect> (NDAVACME)")]
        [InlineData("-rCS", "NN", "<ColumnSelect> (NDAVACME)")]
        [InlineData("-rCW", "N4x", "<ColumnWidth> (Nnn:Dnn:Ann:Enn)")]
        [InlineData("-rCW", "N10:N20", "<ColumnWidth> (Nnn:Dnn:Ann:Enn)")]
        [InlineData("-rCW", "X5", "<ColumnWidth> (Nnn:Dnn:Ann:Enn)")]
        public void BadColumnValueIsRefused(string option, string value, string expected)
        {
            string output;
            Assert.Equal(-1, Report(out output, option, value));
            Assert.Contains($"{option} could not interpret \"{value}\" as {expected}", output);
        }

        [Fact]
        public void OutFileTakesTheListingsButNotReportsOrHelp()
        {
            string file = Path.Combine(Behind.Dir, "t2-report-out.txt");
            string output;
            // -xSB output goes to the -O file, while the report stays on the console.
            Assert.Equal(0, Report(out output, "-xSB", "-O", file));
            string listing = File.ReadAllText(file);
            Assert.Contains("Motor := StartPb", listing);
            Assert.DoesNotContain("Report Data", listing);
            Assert.Contains("Report Data", output);
            Assert.DoesNotContain("Motor := StartPb", output);

            string helpFile = Path.Combine(Behind.Dir, "t2-report-help.txt");
            File.Delete(helpFile);
            // Help still goes to the console, and the -O file is never created.
            Assert.Equal(0, Behind.Run(out output, "-?", "-O", helpFile));
            Assert.Contains("-rCS", output);
            Assert.False(File.Exists(helpFile));
        }
    }
}
