using System;

namespace Lanvonor.Instructions.Utility
{
    /// <summary>
    /// This enum can be used when an instruction needs a general type that is not as precise as each instructions' specific type.
    /// <para>
    /// These types correspond to the Lad instruction elements available in INtime's C3.
    /// The elements are listed in the Tools panel.
    /// </para>
    /// </summary>
    [Serializable]
	public enum BaseInstrEnum
	{
		/// <summary>Power rail object.</summary>
		LeftPowerRail,
		/// <summary>Coil object.</summary>
        Coil,
		/// <summary>Element as display comment.</summary>
        Comment,
		/// <summary>A contact.</summary>
        Contact,
		/// <summary>Variable to move into rung.</summary>
        InVariable,
		/// <summary>Location of a rung.</summary>
        Label,
		/// <summary>Variable connector to move out from rung.</summary>
        OutVariable,
		/// <summary>Element in the form of a box; either a function or a function block object.</summary>
        Block,
        /// <summary>
        /// Catch-all member for any element that matches none of the types above. Because it is
        /// declared last, it takes the highest underlying value, so new known types belong above it
        /// to keep the existing members' values unchanged.
        /// </summary>
        Unknown,
        /// <summary>No instruction: the end of a walk along a rung.</summary>
        Null
	}
}
