/*
 * Writes preload variable files, block interface definitions and force files, then runs the
 * program on them and checks the exit code, the error text and the variable report. Preload turns
 * name, type and address triples into the preload XML. In builds one LD input pin wired to another
 * element. Each test passes the paths it wrote to Behind.Run together with the option that reads
 * that kind of file.
 */
using Xunit;

namespace Lanvonor.Tests
{
    public class ExternalFileTests
    {
        /// <summary>
        /// Reads vars in groups of three: name, data type, IO address. A length that is not a
        /// multiple of three would index past the end. Every variable gets the description "d" and
        /// empty array dimensions, and the report patterns below match on that "d".
        /// </summary>
        static string Preload(string name, params string[] vars)
        {
            string xml = "<Variables>";
            for (int i = 0; i < vars.Length; i += 3)
            {
                xml += "<Variable><Name>" + vars[i] + "</Name><DataType>" + vars[i + 1] + "</DataType><IOAddress>" + vars[i + 2] + "</IOAddress><Description>d</Description>"
                    + "<ArrayDimension1></ArrayDimension1><ArrayDimension2></ArrayDimension2><Publish>False</Publish></Variable>";
            }
            return Behind.File(name, xml + "</Variables>");
        }

        /// <summary>
        /// The pin is named by parameter and its connection's refLocalId points at the element
        /// whose localId is from, so In("IN1", 2) feeds IN1 from the inVariable with localId 2.
        /// </summary>
        static string In(string parameter, int from)
        {
            return "<variable formalParameter=\"" + parameter + "\"><connectionPointIn><relPosition x=\"0\" y=\"0\"/><connection refLocalId=\"" + from + "\"/></connectionPointIn></variable>";
        }

        [Fact]
        public void PreloadVariablesAppearInTheReport()
        {
            // Run has an empty address, so its row goes straight from the type to the access
            // flags. The flags are all dashes because no program reads or writes either variable.
            string pre = Preload("t4-pre.xml", "Speed", "INT", "%R00100", "Run", "BOOL", "");
            string output;
            Assert.Equal(0, Behind.Run(out output, "-P", pre, "-pM", "-rV"));
            Assert.Matches(@"Run\s+BOOL\s+-------\s+d", output);
            Assert.Matches(@"Speed\s+INT\s+%R00100\s+-------\s+d", output);
            Assert.Contains("2 variables matched", output);
        }

        [Fact]
        public void PreloadRefusesAnEmptyDataType()
        {
            string pre = Preload("t4-prebad.xml", "Bad", "", "");
            string output;
            // An empty DataType stops the preload with -2, and the message names the variable.
            Assert.Equal(-2, Behind.Run(out output, "-P", pre, "-pM"));
            Assert.Contains("Encountered a Variable Bad that did not have all the expected datatype parts", output);
        }

        /// <summary>
        /// IN1 of the custom block is defined as WORD[2,3], so reading the preloaded INT Speed
        /// through it reads six registers from %R00100.
        /// </summary>
        [Fact]
        public void InterfaceFileSizesACustomBlockParameter()
        {
            string pre = Preload("t4-ifpre.xml", "Speed", "INT", "%R00100");
            // STRAY comes before any block name, so it belongs to no block and never appears. MyFB
            // opens the block, IN1 WORD[2,3] is shown as WORD[2][3], the braces in RAW's
            // description are kept, and I BAD FOO is reported as invalid for MyFB.
            string def = Behind.File("t4-if.txt", "    I STRAY INT before any block\nMyFB\n    I IN1 WORD[2,3] six words\n    I RAW INT raw counts {0..4095}\n    I BAD FOO\n");
            // localId 1 is the power rail feeding EN, localId 2 reads Speed, and both connect to
            // block 3, an instance of MyFB, with Speed going into IN1.
            string prog = Behind.File("t4-if.xml", "<project><types><pous><pou name=\"Main\" pouType=\"function\"><addData><BlockType>blk</BlockType></addData><body><LD>"
                + "<leftPowerRail localId=\"1\" height=\"1\" width=\"1\"><position x=\"0\" y=\"0\"/></leftPowerRail>"
                + "<inVariable localId=\"2\" height=\"1\" width=\"1\"><position x=\"1\" y=\"1\"/><addData><VarInfo Flags=\"0\"/></addData><expression>Speed</expression></inVariable>"
                + "<block localId=\"3\" height=\"1\" width=\"1\" typeName=\"MyFB\" instanceName=\"MyFB1\"><position x=\"2\" y=\"0\"/><addData><InstrInfo InstrID=\"1\"/></addData>"
                + "<inputVariables>" + In("EN", 1) + In("IN1", 2) + "</inputVariables></block></LD></body></pou></pous></types></project>");
            string output;
            // Worked: WORD[2,3] spans 2 × 3 = 6 registers, so the read of Speed at %R00100 reaches
            // %R00100 through %R00105. The registers after the first show up as generated INT rows
            // named R00101 to R00105, all marked read, and R00106 is not reached.
            Assert.Equal(0, Behind.Run(out output, "-P", pre, "-I", def, "-iM", "-X", prog, "-rV"));
            Assert.Matches(@"I\s+IN1\s+WORD\[2\]\[3\]\s+six words", output);
            Assert.Matches(@"I\s+RAW\s+INT\s+raw counts \{0\.\.4095\}", output);
            Assert.Contains("Block MyFB: Invalid parameter definition: I BAD FOO", output);
            Assert.DoesNotContain("STRAY", output);
            Assert.Matches(@"Speed\s+INT\s+%R00100\s+-R-----\s+d", output);
            Assert.Matches(@"R00101\s+INT\s+%R00101\s+-R-----", output);
            Assert.Matches(@"R00105\s+INT\s+%R00105\s+-R-----", output);
            Assert.DoesNotContain("R00106", output);
        }

        [Fact]
        public void ForcesSetAccessOnANameAndAnAddressRange()
        {
            string pre = Preload("t4-fpre.xml", "Speed", "INT", "%R00100", "A", "INT", "%R00200", "B", "INT", "%R00201", "C", "INT", "%R00202");
            // "W Speed" sets W access on one name. The // line is skipped. "B %R00200 2" sets B on
            // two registers starting at %R00200, which reaches A and B but leaves C at %R00202
            // untouched.
            string force = Behind.File("t4-force.txt", "W Speed\n// two registers\nB %R00200 2\n");
            string output;
            Assert.Equal(0, Behind.Run(out output, "-P", pre, "-V", force, "-vM", "-rV"));
            Assert.Matches(@"Speed\s+INT\s+%R00100\s+--W----", output);
            Assert.Matches(@"A\s+INT\s+%R00200\s+-----B-", output);
            Assert.Matches(@"B\s+INT\s+%R00201\s+-----B-", output);
            Assert.Matches(@"C\s+INT\s+%R00202\s+-------", output);
            // The variables the force file reached are flagged forced.
            Assert.Equal(0, Behind.Run(out output, "-P", pre, "-V", force, "-rV", "-rCS", "NV"));
            Assert.Matches(@"Speed\s+PGEV--PF", output);
            Assert.Matches(@"B\s+PGEV--PF", output);
            Assert.Matches(@"C\s+PGEV--P-", output);
        }

        [Fact]
        public void ForcesRefuseAnAddressWithoutLength()
        {
            string force = Behind.File("t4-forcebad.txt", "R %R00100\n");
            string output;
            // An address with no register count is refused with -4, and the message gives the file
            // name, the 1-based line number and the line text.
            Assert.Equal(-4, Behind.Run(out output, "-V", force, "-vM"));
            Assert.Contains("In Variable Force File t4-forcebad.txt invalid line format[1]: >>R %R00100<<", output);
        }
    }
}
