/*
 * Holds one dataInit entry: its length and its text. The constructor throws ArgumentException
 * unless the element is a dataInit with an integer length attribute.
 */
using Lanvonor.Analysis.Utility;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class DataInit
    {
        public int length { get; set; }
        public string data { get; set; }


        //XML_dataInit:
        public DataInit(XElement dataInit)
        {
            if (dataInit.Name.ToString() != XMLNames.DataInit_El)
            {
                throw new System.ArgumentException("DataInit(XElement dataInit) dataInit is not a DataInit XML element");
            }

            int? length = dataInit.IntAttribute(XMLNames.DataInit_Attr_Length);
            if (length == null)
            {
                throw new System.ArgumentException("DataInit(XElement dataInit) length Attribute is not valid");
            }
            this.length = (int)length;

            this.data = dataInit.Value.ToString();

        }
    }
}
