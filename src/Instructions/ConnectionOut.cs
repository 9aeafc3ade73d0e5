/*
 * Stores one output connection point: its relative position and a list of the instruction ids it
 * connects back to. The XML constructor requires a relPosition with integer x and y and throws
 * ArgumentException otherwise, while the other constructor places the point at 0,0. Both start
 * backIDs empty.
 */
using Lanvonor.Analysis.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lanvonor.Instructions
{
    class ConnectionOut
    {
        public int x { get; set; }
        public int y { get; set; }
        public List<int> backIDs { get; set; }


        //XML_connPoint:
        public ConnectionOut(XElement conPoint)
        {
            var relPosEl = conPoint.Element(Analysis.Utility.XMLNames.RelPosition_El);
            if(relPosEl == null)
            {
                throw new System.ArgumentException($"ConnectionOut(XElement conPoint) cannot find {Analysis.Utility.XMLNames.RelPosition_El} element");
            }

            int? posX = relPosEl.IntAttribute(Analysis.Utility.XMLNames.RelPosition_Attr_x);
            int? posY = relPosEl.IntAttribute(Analysis.Utility.XMLNames.RelPosition_Attr_y);
            if( posX == null || posY == null)
            {
                throw new System.ArgumentException("ConnectionOut(XElement conPoint) x or y Attribute is not valid");
            }
            this.x = (int)posX;
            this.y = (int)posY;

            this.backIDs = new List<int>();
        }

        public ConnectionOut()
        {
            this.x = 0;
            this.y = 0;
            this.backIDs = new List<int>();
        }
    }
}
