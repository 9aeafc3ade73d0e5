/*
 * Stores one input connection point of an instruction: its relative x/y position, the localId of
 * the instruction that feeds it, and an optional formal parameter. The XML constructor throws
 * ArgumentException when the position, either coordinate, the connection element or its refLocalId
 * is missing or not an integer. The second constructor builds a point directly, with the position
 * defaulting to 0,0.
 */
using Lanvonor.Analysis.Utility;
using System;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class ConnectionIn
    {
        public int x { get; set; }
        public int y { get; set; }
        public int localId { get; set; }
        public string formalParameter { get; set; }


        //XML_conPointIn
        public ConnectionIn(XElement conPoint)
        {
            var relPosEl = conPoint.Element(Analysis.Utility.XMLNames.RelPosition_El);
            if(relPosEl == null)
            {
                throw new System.ArgumentException($"ConnectionIn(XElement conPoint) cannot find {Analysis.Utility.XMLNames.RelPosition_El} element");
            }

            int? posX = relPosEl.IntAttribute(Analysis.Utility.XMLNames.RelPosition_Attr_x);
            int? posY = relPosEl.IntAttribute(Analysis.Utility.XMLNames.RelPosition_Attr_y);
            if( posX == null || posY == null)
            {
                throw new System.ArgumentException("ConnectionIn(XElement conPoint) x or y Attribute is not valid");
            }
            this.x = (int)posX;
            this.y = (int)posY;

            var connEl = conPoint.Element(Analysis.Utility.XMLNames.Connection_El);
            if (connEl == null)
            {
                throw new System.ArgumentException($"ConnectionIn(XElement conPoint) cannot find {Analysis.Utility.XMLNames.Connection_El} element");
            }

            // This id is the key that Coil.PreProcess looks up in the pou's instruction cache; 0
            // is rendered as the left power rail.
            int? id = connEl.IntAttribute(Analysis.Utility.XMLNames.Connection_Attr_RefLocalID);
            if(id == null)
            {
                throw new System.ArgumentException("ConnectionIn(XElement conPoint) localID Attribute is not valid");
            }
            this.localId = (int)id;

            this.formalParameter = connEl.StrAttribute(Analysis.Utility.XMLNames.Connection_Attr_FormalParameter);
        }

       public ConnectionIn(int id, string parameter, int xc = 0, int yc = 0)
        {
            this.localId = id;
            this.formalParameter = parameter;
            this.x = xc;
            this.y = yc;
        }

    }

}
