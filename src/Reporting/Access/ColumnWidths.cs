/*
 * Tracks a minimum character width for four report columns. Each width starts at its header text
 * length and then grows to fit the longest name, address display, full type or comment in a
 * variable list, or to a requested width. Every update in these methods takes a maximum, so no
 * call here can narrow a column.
 */
namespace Lanvonor.Reporting.Access
{
    using System;
    using System.Collections.Generic;
    using V = Lanvonor.Variables;

    internal class ColumnWidths
    {
        public int Name { get; set; }
        public int DataType { get; set; }
        public int Address { get; set; }
        public int Description { get; set; }
        public ColumnWidths()
        {
            this.Name = "Name".Length;
            this.DataType = "Type".Length;
            this.Address = "Address".Length;
            this.Description = "Description".Length;
        }

        public ColumnWidths(IEnumerable<V.Variable> varList)
            : this()
        {
            this.SetWidths(varList);
        }

        public void SetWidths(IEnumerable<V.Variable> varList)
        {
            foreach (var v in varList)
            {
                this.Name = Math.Max(this.Name, v.Name.Value.Length);
                // A variable whose address value is null leaves the Address width unchanged, and a
                // null comment likewise leaves Description unchanged.
                this.Address = (v.Address.Value != null) ? Math.Max(this.Address, v.Address.Display.Length) : this.Address;
                this.DataType = Math.Max(this.DataType, v.DataType.FullType.Length);
                this.Description = (v.Comment != null) ? Math.Max(this.Description, v.Comment.Length) : this.Description;
            }
        }

        /// <summary>
        /// Each request can only widen a column; for example, with Name already at 12, a nameWidth
        /// of 8 keeps 12 and a nameWidth of 20 gives 20.
        /// </summary>
        public void RequestedWidths(int nameWidth, int dataTypeWidth, int addressWidth, int descriptionWidth)
        {
            this.Name = Math.Max(this.Name, nameWidth);
            this.DataType = Math.Max(this.DataType, dataTypeWidth);
            this.Address = Math.Max(this.Address, addressWidth);
            this.Description = Math.Max(this.Description, descriptionWidth);
        }
    }
}
