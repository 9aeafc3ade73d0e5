using System;
using System.Collections.Generic;
using System.IO;
using Rhino.Licensing;

namespace Lanvonor.Program.Licensing
{
    /// <summary>
    /// Checks one license file against each public key in turn, one pass per key, until a key
    /// accepts it. The license terms are read only from a license that passed.
    /// </summary>
    class MultiPassValidator
    {
        /// <summary>
        /// NotChecked comes first so that a status that was never set is not Good.
        /// </summary>
        public enum MultiPassStatus
        {
            NotChecked  = 0,
            Good        = 1,
            NoLicense   = 2,
            NoPublicKey = 3,
            Invalid     = 4,
        }

        const string FunctionalityAttribute = "Functionality";
        const string MessageLevelAttribute  = "MessageLevel";

        IEnumerable<string> _publicKeyFiles;


        #region auto properties

        public string LicenseFile { get; private set; }
        public MultiPassStatus Status { get; private set; }
        /// <summary>
        /// Why the license does not count; empty when Good.
        /// </summary>
        public string Reason { get; private set; }

        public string Owner { get; private set; }
        public DateTime Expires { get; private set; }
        public Licensed.Functionality Functionality { get; private set; }
        public Licensed.MessageLevel MessageLevel { get; private set; }

        #endregion


        public MultiPassValidator(IEnumerable<string> publicKeyFiles, string licenseFile)
        {
            _publicKeyFiles = publicKeyFiles;
            LicenseFile = licenseFile;
            Reason = string.Empty;
        }

        /// <summary>
        /// Notice shown for a license that passed.
        /// </summary>
        public string Message
        {
            get { return (string.Format("{0} license issued to {1}, expires {2:d}", Functionality, Owner, Expires)); }
        }

        /// <summary>
        /// Tries the license with every public key until one accepts it. Without keys the status is
        /// NoPublicKey; refused by all of them it is Invalid, with the last refusal as the reason.
        /// </summary>
        public MultiPassStatus Validate()
        {
            Status = MultiPassStatus.NoPublicKey;
            Reason = "no public key found";

            foreach (string keyFile in _publicKeyFiles)
            {
                LicenseValidator validator = new LicenseValidator(File.ReadAllText(keyFile), LicenseFile);
                try
                {
                    validator.AssertValidLicense();
                }
                catch (LicenseNotFoundException ex)
                {
                    Status = MultiPassStatus.Invalid;
                    Reason = string.Format("refused with public key {0}: {1}", Path.GetFileName(keyFile), ex.Message);
                    continue;
                }

                Status = MultiPassStatus.Good;
                Reason = string.Empty;
                Owner = validator.Name;
                Expires = validator.ExpirationDate;
                // A missing or unreadable level gives the lowest tier and the most notices.
                Functionality = Attribute(validator, FunctionalityAttribute, Licensed.Functionality.None);
                MessageLevel = Attribute(validator, MessageLevelAttribute, Licensed.MessageLevel.Multiple);
                break;
            }
            return (Status);
        }

        static T Attribute<T>(LicenseValidator validator, string key, T missing) where T : struct
        {
            string value;
            T result;
            return (validator.LicenseAttributes.TryGetValue(key, out value) && Enum.TryParse(value, out result) ? result : missing);
        }
    }
}
