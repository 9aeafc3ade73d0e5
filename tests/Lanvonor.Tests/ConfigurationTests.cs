/*
 * Checks how hardware and EGD configuration archives feed the variable report. Zip writes an
 * archive holding one named XML entry under Behind.Dir. Hardware builds a rack archive whose input
 * length is a parameter, so one builder serves both a good case and a bad one. Each test runs
 * Behind.Run with the archive's option and checks the exit code and report lines.
 */
using System.IO;
using Ionic.Zip;
using Xunit;

namespace Lanvonor.Tests
{
    public class ConfigurationTests
    {
        static string Zip(string name, string entry, string xml)
        {
            // Behind.File makes sure the folder exists and gives the path; the empty file it
            // writes is deleted so the archive is saved fresh.
            string path = Behind.File(name, string.Empty);
            File.Delete(path);
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry(entry, xml);
                zip.Save(path);
            }
            return path;
        }

        static string Hardware(string name, string inLength)
        {
            // The rack has three slots: an IN-16 module whose inputs start at %I00001 with length
            // inLength, an OUT-16 module at %Q00005 with length 2, and an empty slot.
            return Zip(name, "HardwareConfiguration.xml", "<hardwareConfiguration><rackSystem><rack version=\"1.0\"><name>Main</name><catalogNumber>RACK-10</catalogNumber><rackNumber>0</rackNumber>"
                + "<slot><module><catalogNumber>IN-16</catalogNumber><group><name>Settings</name>"
                + "<parameter><classID>reference</classID><name>Inputs</name><value>%I00001</value></parameter>"
                + "<parameter><classID>ref_length</classID><name>Length</name><value>" + inLength + "</value></parameter></group></module></slot>"
                + "<slot><module><catalogNumber>OUT-16</catalogNumber><group><name>Data Areas</name>"
                + "<parameter><classID>reference</classID><name>Outputs</name><value>%Q00005</value></parameter>"
                + "<parameter><classID>ref_length</classID><name>Length</name><value>2</value></parameter></group></module></slot>"
                + "<slot/></rack></rackSystem></hardwareConfiguration>");
        }

        [Fact]
        public void HardwareListsSlotsAndAutoGeneratesFreeAddresses()
        {
            string preload = Behind.File("t3-hw-preload.xml", "<Variables><Variable><Name>Start</Name><DataType>BOOL</DataType><IOAddress>%I00002</IOAddress>"
                + "<Description>Start button</Description><ArrayDimension1/><ArrayDimension2/><Publish/></Variable></Variables>");
            string output;
            // Preload runs before hardware in Behind.Steps, so Start already holds %I00002 when
            // the input range is filled.
            Assert.Equal(0, Behind.Run(out output, "-P", preload, "-H", Hardware("t3-hw.hwc", "3"), "-hM", "-rV"));
            Assert.Contains("Rack 0 - RACK-10", output);
            Assert.Contains("0   IN-16", output);
            Assert.Contains("1   OUT-16", output);
            // The empty third slot prints as a line holding only its number, 2.
            Assert.Matches(@"(?m)^\s+2\r?$", output);
            // Length 3 from %I00001 covers %I00001 to %I00003. Each free address gets a variable
            // named after it, and the note gives rack and slot as 0.0.
            Assert.Matches(@"I00001 +BOOL %I00001 I------ \*\* Auto-generated variable from hardware configuration: Rack/Slot/Module 0.0 IN-16", output);
            Assert.Matches(@"I00003 +BOOL %I00003 I------", output);
            Assert.Matches(@"Q00006 +BOOL %Q00006 ------Q \*\* Auto-generated variable from hardware configuration: Rack/Slot/Module 0.1 OUT-16", output);
            Assert.Matches(@"Start +BOOL %I00002 .* Start button", output);
            // %I00002 belongs to Start, so no generated variable takes it.
            Assert.DoesNotMatch(@"(?m)^I00002 |BOOL +I00002 ", output);
        }

        [Fact]
        public void HardwareRefusesALengthThatIsNotANumber()
        {
            string output;
            // The length "three" is not a number, so the hardware stage fails with -9.
            Assert.Equal(-9, Behind.Run(out output, "-H", Hardware("t3-hw-bad.hwc", "three"), "-hM"));
            Assert.Contains("Failed to process the Hardware Configuration file", output);
        }

        [Fact]
        public void EgdMarksConsumedAsInputScanAndProducedAsOutputScan()
        {
            string egd = Zip("t3-egd.egd", "EGD.xml", "<EGDExchanges>"
                + "<Exchange SendType=\"Always\" ModeType=\"Consumed\"><Name>FromPeer</Name><ProducerID>10.0.0.2</ProducerID><TransferDefinition><IOTransferTable>"
                + "<VariableOrBlockDefinition DataType=\"INT\"><Name>%R</Name><Address>00020</Address><LengthInUnits>1</LengthInUnits><DisplayVarName>Speed</DisplayVarName><VarDataType>INT</VarDataType></VariableOrBlockDefinition>"
                + "<VariableOrBlockDefinition DataType=\"REAL\"><Name>%R</Name><Address>00400</Address><LengthInUnits>4</LengthInUnits><DisplayVarName>Gains</DisplayVarName><VarDataType>REAL</VarDataType><ArraySize>2</ArraySize></VariableOrBlockDefinition>"
                + "</IOTransferTable></TransferDefinition></Exchange>"
                + "<Exchange SendType=\"Always\" ModeType=\"Produced\"><Name>ToPeer</Name><Destination>10.0.0.3</Destination><TransferDefinition><IOTransferTable>"
                + "<VariableOrBlockDefinition DataType=\"WORD\"><Name>%R</Name><Address>00010</Address><LengthInUnits>2</LengthInUnits></VariableOrBlockDefinition>"
                + "</IOTransferTable></TransferDefinition></Exchange></EGDExchanges>");
            string output;
            Assert.Equal(0, Behind.Run(out output, "-E", egd, "-eM", "-rV"));
            // The exchanges use %R00020, %R00400 to %R00403 and %R00010 to %R00011, which do not
            // meet.
            Assert.DoesNotContain("overlaps", output);
            Assert.Contains("FromPeer [ Consumed <= 10.0.0.2 ]", output);
            Assert.Contains("ToPeer [ Produced => 10.0.0.3 ]", output);
            // Consumed data is marked in the first access column and produced data in the last.
            Assert.Matches(@"Speed +INT +%R00020 I------ ", output);
            // The produced block has no display name, so each of its two registers is named by its
            // address.
            Assert.Matches(@"R00010 +WORD +%R00010 ------Q ", output);
            Assert.Matches(@"R00011 +WORD +%R00011 ------Q ", output);
            // Each REAL element takes two registers.
            Assert.Matches(@"Gains\[1\] +REAL +%R00402 I------ ", output);
        }

        [Fact]
        public void AZipWithoutItsEntryFailsToRead()
        {
            string output;
            // Each archive holds only Other.xml and not the entry the reader opens, so the read
            // fails before any parsing.
            string egd = Zip("t3-noentry.egd", "Other.xml", "<x/>");
            Assert.Equal(-8, Behind.Run(out output, "-E", egd));
            Assert.Contains("Failed to read the EGD Configuration file " + egd, output);
            string hwc = Zip("t3-noentry.hwc", "Other.xml", "<x/>");
            Assert.Equal(-9, Behind.Run(out output, "-H", hwc));
            Assert.Contains("Failed to read the Hardware Configuration file " + hwc, output);
        }
    }
}
