/*
 * Declares a rack description: name, version, identifiers, catalog and type fields, slot count,
 * fan kit and rack number, all held as strings even where numeric-looking, plus the rack's list of
 * Slot entries.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
#endregion

namespace Lanvonor.Hardware.Xml
{
    interface IRackBase
    {
        string Name { get; set; }
        string Version { get; set; }
        string CLSID { get; set; }
        string CatalogVersion { get; set; }
        string CatalogNumber { get; set; }
        string MajorType { get; set; }
        string MinorType { get; set; }
        string SlotCount { get; set; }
        string FanKit { get; set; }
        string RackNumber { get; set; }
        List<Slot> Slots { get; set; }
    }
}
