/*
 * Carries a flat summary of one variable: names, type, address, documentation, classification
 * enums and source file. Fresh objects hold empty strings and Unknown enums; a second constructor
 * copies another summary field by field, and Dump renders most fields as pipe-delimited text.
 */
#region Using Directives
using System;
using System.Text;
#endregion

namespace Lanvonor.Variables
{
    class VarSummary
    {
        #region Public Items
        public string Prefix { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public DataType.TypeClass TypeClass { get; set; }
        public string Address { get; set; }
        public string Documentation { get; set; }

        public Variable.Class VariableClass { get; set; }
        public Variable.Generation Generation { get; set; }
        public Variable.Source Source { get; set; }

        public string File { get; set; }

        /// <summary>
        /// True only when Prefix is non-null and holds at least one non-whitespace character, so a
        /// prefix of spaces counts as absent.
        /// </summary>
        public bool HasPrefix { get { return Prefix != null && Prefix != String.Empty && Prefix.Trim().Length > 0; } }
        /// <summary>
        /// Prefix "Main" with Name "Speed" gives "Main.Speed"; a blank or whitespace prefix gives
        /// just "Speed".
        /// </summary>
        public string FullName { get { return HasPrefix ? string.Format("{0}.{1}", Prefix, Name) : Name; } }

        public VarSummary()
        {
            this.Prefix = String.Empty;
            this.Name = String.Empty;
            this.TypeName = String.Empty;
            this.TypeClass = DataType.TypeClass.Unknown;
            this.Address = String.Empty;
            this.Documentation = String.Empty;

            this.VariableClass = Variable.Class.Unknown;
            this.Generation = Variable.Generation.Unknown;
            this.Source = Variable.Source.Unknown;

            this.File = String.Empty;
        }

        /// <summary>
        /// string.Copy throws on null, so each string field of clone must be non-null, as the
        /// default constructor leaves them.
        /// </summary>
        public VarSummary(VarSummary clone)
        {
            this.Prefix = string.Copy(clone.Prefix);
            this.Name = string.Copy(clone.Name);
            this.TypeName = string.Copy(clone.TypeName);
            this.TypeClass = clone.TypeClass;
            this.Address = string.Copy(clone.Address);
            this.Documentation = string.Copy(clone.Documentation);

            this.VariableClass = clone.VariableClass;
            this.Generation = clone.Generation;
            this.Source = clone.Source;

            this.File = string.Copy(clone.File);
        }

        /// <summary>
        /// Each value is followed by '|', so a default object yields
        /// "|||Unknown||Unknown|Unknown||"; Source and File are not written.
        /// </summary>
        public string Dump()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}|", Prefix);
            sb.AppendFormat("{0}|", Name);
            sb.AppendFormat("{0}|", TypeName);
            sb.AppendFormat("{0}|", TypeClass.ToString());
            sb.AppendFormat("{0}|", Address);
            sb.AppendFormat("{0}|", VariableClass.ToString());
            sb.AppendFormat("{0}|", Generation.ToString());
            sb.AppendFormat("{0}|", Documentation);
            return sb.ToString();
        }
        #endregion
    }
}
