// Stand-in for Rhino.Licensing (not served by NuGet): it refuses every license, always.
using System;
using System.Collections.Generic;

namespace Rhino.Licensing
{
    /// <summary>
    /// Checks one license file against one public key. This stand-in accepts no key and no
    /// license, so AssertValidLicense always throws and the license properties stay empty.
    /// </summary>
    public class LicenseValidator
    {
        /// <summary>
        /// publicKey is the text of a public key file, licensePath the license file to check.
        /// </summary>
        public LicenseValidator(string publicKey, string licensePath)
        {
        }

        /// <summary>
        /// Owner named by the license.
        /// </summary>
        public string Name { get; private set; }

        public DateTime ExpirationDate { get; private set; }

        public IDictionary<string, string> LicenseAttributes { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Throws when the license is not valid for the public key, which here is always.
        /// </summary>
        public void AssertValidLicense()
        {
            throw new LicenseNotFoundException("license refused: Rhino.Licensing stand-in accepts no license");
        }
    }
}
