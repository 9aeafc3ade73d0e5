using System;

namespace Lanvonor.Utility
{
    /// <summary>
    /// Assembly attribute holding the distributor's e-mail address, read by ProgramInfo.EmailAddress.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class AssemblyEmailAddress : Attribute
    {
        public string Value { get; private set; }
        public AssemblyEmailAddress(string value) { Value = value; }
    }

    /// <summary>
    /// Assembly attribute holding the distributor's web address, read by ProgramInfo.WebAddress.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    internal class AssemblyWebAddress : Attribute
    {
        public string Value { get; private set; }
        public AssemblyWebAddress(string value) { Value = value; }
    }
}
