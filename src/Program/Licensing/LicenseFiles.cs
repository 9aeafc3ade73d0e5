using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Lanvonor.Program.Licensing
{
    /// <summary>
    /// Finds the public keys and license files in the configured license directory, checks each
    /// license against the keys and builds the license the program runs under.
    /// </summary>
    class LicenseFiles
    {
        string[] _publicKeyFiles = new string[0];
        List<MultiPassValidator> _licenses = new List<MultiPassValidator>();

        public ConfigSettings ConfigSettings { get; private set; }

        /// <summary>
        /// Good only when license files were found and every one of them passed; otherwise the
        /// status of the first license that failed, or NoLicense.
        /// </summary>
        public MultiPassValidator.MultiPassStatus Status { get; private set; }

        public LicenseFiles(ConfigSettings configSettings)
        {
            ConfigSettings = configSettings;
        }

        public void Scan()
        {
            string dir = ConfigSettings.LicenseDirectory;
            bool dirExists = Directory.Exists(dir);

            _publicKeyFiles = dirExists ? Directory.GetFiles(dir, ConfigSettings.PublicKeyPattern) : new string[0];
            string[] licenseFiles = dirExists ? Directory.GetFiles(dir, ConfigSettings.LicenseKeyPattern) : new string[0];
            _licenses = licenseFiles.Select(file => new MultiPassValidator(_publicKeyFiles, file)).ToList();

            Status = MultiPassValidator.MultiPassStatus.NoLicense;
            foreach (MultiPassValidator license in _licenses)
            {
                license.Validate();
                if (Status == MultiPassValidator.MultiPassStatus.NoLicense || Status == MultiPassValidator.MultiPassStatus.Good)
                {
                    Status = license.Status;
                }
            }
        }

        /// <summary>
        /// Combines the licenses that passed: the lowest tier and the most notices. With none,
        /// an invalid license of level None.
        /// </summary>
        public Licensed GetLicensed()
        {
            List<MultiPassValidator> good = _licenses.Where(l => l.Status == MultiPassValidator.MultiPassStatus.Good).ToList();
            if (good.Count == 0)
            {
                return (new Licensed());
            }
            return (new Licensed(
                Licensed.MinFunc(good.Select(l => (object)l.Functionality).ToArray()),
                Licensed.MaxFunc(good.Select(l => (object)l.MessageLevel).ToArray()),
                string.Join("; ", good.Select(l => l.Message))));
        }

        /// <summary>
        /// Text of the license display options: what was found and the license chosen, and with
        /// all set, every public key and license file with why each license does or does not count.
        /// </summary>
        public string Details(bool all)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("License directory: {0}", ConfigSettings.LicenseDirectory).AppendLine();
            sb.AppendFormat("Public keys ({0}): {1}, licenses ({2}): {3}",
                ConfigSettings.PublicKeyPattern, _publicKeyFiles.Length, ConfigSettings.LicenseKeyPattern, _licenses.Count).AppendLine();

            if (all)
            {
                foreach (string keyFile in _publicKeyFiles)
                {
                    sb.AppendFormat("  Public key {0}", Path.GetFileName(keyFile)).AppendLine();
                }
                foreach (MultiPassValidator license in _licenses)
                {
                    sb.AppendFormat("  License {0}: {1}, {2}", Path.GetFileName(license.LicenseFile), license.Status,
                        license.Status == MultiPassValidator.MultiPassStatus.Good ? license.Message : license.Reason).AppendLine();
                }
            }

            Licensed licensed = GetLicensed();
            sb.AppendFormat("Chosen license: {0} level, {1} notices {2}", licensed.Functionalty, licensed.MessageLvl, licensed.Message).AppendLine();
            if (Status != MultiPassValidator.MultiPassStatus.Good)
            {
                MultiPassValidator failed = _licenses.FirstOrDefault(l => l.Status == Status);
                sb.AppendFormat("Not licensed ({0}): {1}", Status,
                    failed == null ? "no license file found" : Path.GetFileName(failed.LicenseFile) + " " + failed.Reason);
            }
            return (sb.ToString());
        }
    }
}
