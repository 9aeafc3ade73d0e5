using System;

using Lanvonor.Variables;

namespace Lanvonor.Instructions.Utility {
  /// <summary>
  /// Holds the data type, comments and user-type info for one element; all three are set only
  /// through the constructor.
  /// </summary>
  internal class ElementDetails {
    public DataType         DataType         { get; set; }      // HW non-user defined datatype or the array element data type
    public ElementComents   ElementComments  { get; set; }      // Array element comments
    public UDTElementInfo   UDTElementInfo   { get; set; }      // User-defined data type info
  
    public ElementDetails(DataType dataType, ElementComents elementComments, UDTElementInfo udtElementInfo) {
      DataType = dataType;
      ElementComments = elementComments;
      UDTElementInfo = udtElementInfo;
    }
  }
}
