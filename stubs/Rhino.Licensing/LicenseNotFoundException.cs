// Stand-in for Rhino.Licensing (not served by NuGet): it refuses every license, always.
using System;

namespace Rhino.Licensing
{
    /// <summary>
    /// Thrown by LicenseValidator.AssertValidLicense for a license that does not pass.
    /// </summary>
    public class LicenseNotFoundException : Exception
    {
        public LicenseNotFoundException(string message)
            : base(message)
        {
        }
    }
}
