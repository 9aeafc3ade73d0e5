using System.Xml.Linq;
using Lanvonor.DataCache;
using Lanvonor.POU;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Adds the size (height and optional width) read from the element's attributes.
    /// </summary>
    internal class InsSized : InsBase, IInsSized
    {
        public Size size { get; set; }

        public InsSized(XElement instr, Data data, Pou pou, bool annotateID)
            : base(instr, data, pou, annotateID)
        {
            // Throws if the height attribute is missing or not an integer.
            this.size = new Size(instr);
        }
    }
}
