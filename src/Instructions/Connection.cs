using System;
using System.Collections.Generic;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// One end of a link: an instruction's localId and the parameter (pin) on it.
    /// </summary>
    class Connection
    {
        public int LocalID { get; set; }
        public string Parameter { get; set; }

        public Connection(int localId, string parameter)
        {
            this.LocalID = localId;
            this.Parameter = parameter;
        }

        /// <summary>
        /// The feeding end of an input: the source localId and its output parameter.
        /// </summary>
        public Connection(ConnectionIn conIn)
            : this(conIn.localId, conIn.formalParameter)
        {
        }

        /// <summary>
        /// For example "{12}.Q", or "{12}" without a parameter.
        /// </summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(this.Parameter) ? $"{{{this.LocalID}}}" : $"{{{this.LocalID}}}.{this.Parameter}";
        }
    }

    /// <summary>
    /// Compares localId and parameter; parameters ignore case, and null equals the empty string.
    /// </summary>
    class ConnectionComparer : IEqualityComparer<Connection>
    {
        private static StringComparer _cmp = StringComparer.InvariantCultureIgnoreCase;

        public bool Equals(Connection x, Connection y)
        {
            if (x == null || y == null) return x == y;
            return x.LocalID == y.LocalID && _cmp.Equals(x.Parameter ?? "", y.Parameter ?? "");
        }

        public int GetHashCode(Connection obj)
        {
            return obj.LocalID ^ _cmp.GetHashCode(obj.Parameter ?? "");
        }
    }
}
