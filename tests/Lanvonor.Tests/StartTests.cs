/*
 * Covers program start-up: usage and help text, version and licence summaries, configuration
 * errors and option refusals. Start runs the built executable as a separate process and returns
 * its exit code. Copy gives a copy of the executable its own folder and a generated or missing
 * configuration, so each test can use its own licence directory. Checks that need no process use
 * Behind.Run instead, passing a Licensed value where the licence level matters.
 */
using System;
using System.Diagnostics;
using System.IO;
using Lanvonor.Program.Licensing;
using Xunit;

namespace Lanvonor.Tests
{
    /// <summary>
    /// The start jobs: help, version, licence display and the refusals before and at the licence
    /// check. The real program is started where Main itself decides; argument checks run in-process.
    /// </summary>
    public class StartTests
    {
        // Lanvonor.exe and Lanvonor.exe.config are copied into the test bin folder.
        static readonly string Exe = typeof(Licensed).Assembly.Location;

        /// <summary>
        /// Starts the program and returns Main's exit code (the low byte is all Unix keeps).
        /// </summary>
        static int Start(string exe, out string output, string args)
        {
            // On Unix the executable is run through mono, with its quoted path as the first
            // argument; elsewhere it is started directly.
            bool unix = Environment.OSVersion.Platform == PlatformID.Unix;
            ProcessStartInfo psi = new ProcessStartInfo(unix ? "mono" : exe, (unix ? "\"" + exe + "\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (Process p = Process.Start(psi))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe while the test waits for it to exit.
                output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                // Casting to sbyte restores the sign from the low byte: an exit of -11 read as 245
                // on Unix comes back as -11, and on Windows the same cast keeps only the low byte.
                return (sbyte)p.ExitCode;
            }
        }

        /// <summary>
        /// A copy of the program in a folder of its own, with the given appSettings as its
        /// configuration, or none when settings is null.
        /// </summary>
        static string Copy(string name, string settings)
        {
            string dir = Path.Combine(Behind.Dir, name);
            // Clearing any earlier folder first lets File.Copy succeed and removes a config left
            // behind by a previous run.
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            string exe = Path.Combine(dir, "Lanvonor.exe");
            File.Copy(Exe, exe);
            if (settings != null)
            {
                // Every written config names the key and licence file patterns. settings is
                // appended after them, so an empty string yields a config with only these two
                // keys.
                File.WriteAllText(exe + ".config", "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration><appSettings>"
                    + "<add key=\"PublicKeyFile\" value=\"*.pub.xml\" /><add key=\"LicenseKeyFile\" value=\"*.lic.xml\" />"
                    + settings + "</appSettings></configuration>");
            }
            return exe;
        }

        [Fact]
        public void UsageAndHelpMarkTheOptionsAboveTheLicenceLevel()
        {
            string output;
            // The later config test shows that without this file the program stops with -12 before
            // reading any arguments.
            Assert.True(File.Exists(Exe + ".config"));
            Assert.Equal(0, Start(Exe, out output, ""));
            Assert.StartsWith("Usage: Lanvonor [-pv] [-lS] [-lD] [-?]", output);
            Assert.Contains("The following options require a valid license in order to be used:", output);
            Assert.Contains("[-X <ProgramFile(s)>]", output);
            Assert.DoesNotContain("Where:", output);

            // Full help shows licence level None and marks with '*' only the options that need a
            // licence.
            Assert.Equal(0, Start(Exe, out output, "-?"));
            Assert.Contains("Licensed Level: None", output);
            Assert.Contains("(Items marked with '*' require a valid license in order to be used)", output);
            Assert.Contains("* [-X <ProgramFile(s)>]", output);
            Assert.Contains("  [-pv]", output);
            Assert.DoesNotContain("* [-pv]", output);
            Assert.DoesNotContain("Could not find a valid license", output);
        }

        [Fact]
        public void VersionAndSummaryShowThenStopWithoutLicence()
        {
            string output;
            // With no licence, -pv and -lS still print their text before the run ends with -11.
            Assert.Equal(-11, Start(Exe, out output, "-pv -lS"));
            Assert.Matches(@"Lanvonor version \d+\.\d+", output);
            // With no LicenseDirectory setting, the directory reported is a License folder beside
            // the executable.
            string dir = Path.Combine(Path.GetDirectoryName(Exe), "License");
            Assert.Contains("License directory: " + dir, output);
            Assert.Contains("Not licensed (NoLicense): no license file found", output);
            Assert.Contains("Could not find a valid license and/or public key in " + dir, output);
            Assert.Contains("Use the -lD and -lS options", output);
        }

        [Fact]
        public void DetailsListFakeLicenceFilesAndStillRefuse()
        {
            string lic = Path.Combine(Behind.Dir, "t6-lic");
            Directory.CreateDirectory(lic);
            // The files match the *.pub.xml and *.lic.xml patterns but hold no real key, so they
            // are counted, tried and refused.
            File.WriteAllText(Path.Combine(lic, "t6.pub.xml"), "fake public key");
            File.WriteAllText(Path.Combine(lic, "t6.lic.xml"), "fake licence");
            // The copy's config points LicenseDirectory at the folder holding the files just
            // written.
            string exe = Copy("t6-details", "<add key=\"LicenseDirectory\" value=\"" + lic + "\" />");

            string output;
            Assert.Equal(-11, Start(exe, out output, "-lD"));
            Assert.Contains("Public keys (*.pub.xml): 1, licenses (*.lic.xml): 1", output);
            Assert.Contains("  Public key t6.pub.xml", output);
            Assert.Contains("  License t6.lic.xml: Invalid, refused with public key t6.pub.xml", output);
            Assert.Contains("Chosen license: None level", output);
            Assert.Contains("Not licensed (Invalid): t6.lic.xml", output);
            Assert.Contains("Could not find a valid license and/or public key in " + lic, output);
        }

        [Fact]
        public void MissingOrInvalidConfigStopsBeforeTheArguments()
        {
            string output;
            string exe = Copy("t6-badconfig", string.Empty);
            // The config is checked before the arguments, so even -? gets -12 and no usage text.
            Assert.Equal(-12, Start(exe, out output, "-?"));
            Assert.Contains(exe + ".config does not have a valid format", output);
            Assert.DoesNotContain("Usage:", output);

            exe = Copy("t6-noconfig", null);
            // The missing config is reported before the unknown -bad option is ever looked at.
            Assert.Equal(-12, Start(exe, out output, "-bad"));
            Assert.Contains("Cannot find " + exe + ".config", output);
            Assert.Contains("Please ensure that Lanvonor is correctly installed", output);
        }

        [Fact]
        public void UnknownDuplicatedAndIncompleteOptionsAreRefused()
        {
            string output;
            // One run reports all three faults: -foo is unknown, -rC appears twice, and -rF lacks
            // its value.
            Assert.Equal(-1, Behind.Run(out output, "-foo", "-rC", "-rC", "-rF"));
            Assert.Contains("-rC Was duplicated on the command line", output);
            Assert.Contains("-rF requires the <ReportFile> parameter", output);
            Assert.Contains("Unused command line options:" + Environment.NewLine + "  -foo", output);
        }

        [Fact]
        public void ConflictingOptionsAreRefused()
        {
            string output;
            // Every conflicting pair is named, and no licence-requirement message appears.
            Assert.Equal(-1, Behind.Run(out output, "-mV", "-mNW", "-mQ", "-xKA", "-sCO", "-lS", "-lD"));
            Assert.Contains("Cannot combine -mV, -mQ", output);
            Assert.Contains("Cannot combine -mNW, -mQ", output);
            Assert.Contains("Cannot combine -xKA, -sCO", output);
            Assert.Contains("Cannot combine -lS, -lD", output);
            Assert.DoesNotContain("requires", output);
        }

        [Fact]
        public void LicenceLevelsAllowAndRefuseOptions()
        {
            string output;
            // A Trial licence allows -rE but refuses -rC. A default Licensed allows -pv but
            // refuses -rE.
            Assert.Equal(-1, Behind.Run(new Licensed(Licensed.Functionality.Trial, Licensed.MessageLevel.Single, string.Empty), out output, "-rE", "-rC"));
            Assert.Contains("-rC requires better than a Trial level license in order to be used", output);
            Assert.DoesNotContain("-rE requires", output);

            Assert.Equal(-1, Behind.Run(new Licensed(), out output, "-rE", "-pv"));
            Assert.Contains("-rE requires a valid license in order to be used", output);
            Assert.DoesNotContain("-pv requires", output);
        }
    }
}
