using System.Collections.Generic;

using Lanvonor.Utility.Messages;
using Lanvonor.POU;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Base instruction interface. This interface specifies what all instructions must implement.
    /// </summary>
    interface IInsBase
    {
        /// <summary>
        /// Every instruction will have a defined base type.
        /// </summary>
        BaseInstrEnum baseInstr { get; set; }

        /// <summary>
        /// The local Id (of the rung containing the instruction) that this instruction is identified by.
        /// </summary>
        int localId { get; set; }

        /// <summary>
        /// The position of the instruction on the rung.
        /// </summary>
        Position position { get; set; }

        /// <summary>
        /// The rung Id that the instruction is in.
        /// It will be used to assign the Name, ElementName and RungNumber values to entities (<see cref="T:LanvoNor.MexParts.Entity"/>'s).
        /// </summary>
        int rungId { get; set; }

        /// <summary>
        /// The instruction is using the Call POU functionality (100 coils/contacts limit).
        /// </summary>
        bool IsCall { get; set; }

        /// <summary>
        /// The instruction is essentially a custom macro (defined within these LanvoNor converter routines).
        /// </summary>
        bool IsCustom { get; set; }

        /// <summary>
        /// Print or hide the LanvoNor local Ids (usually for debug purposes only).
        /// When null it is ignored (eg: for inner components).
        /// </summary>
        bool AnnoID { get; set; }

        /// <summary>
        /// Local Ids for the variables which are the instruction's inputs.
        /// Puse = 0 means the instruction has no inputs.
        /// </summary>
        HashSet<int /* Pouse */> idIn { get; }

        /// <summary>
        /// Local Ids for the variables which are the instruction's outputs.
        /// Puse = 0 means the instruction has no outputs.
        /// </summary>
        HashSet<int /* Pouse */> idOut { get; }

        /// <summary>
        /// After an instruction has been processed this method can be used to set the input variable back link forward.
        /// (This is just used on certain instructions).
        /// </summary>
        /// <param name="backLink">The input variable to set.</param>
        /// <param name="fwdId">The Pouse (the instruction's output of a connection) to set it to.</param>
        /// <param name="fwdType">The type of variable this is (output of) (typically 'Contact' or an instruction).</param>
        void BackLink(ConnectionIn backLink, int fwdId, string fwdType);

        /// <summary>
        /// The Message Queue associated with the instruction.
        /// </summary>
        MsgList Messages { get; }

        /// <summary>
        /// The Program Organisation Unit for the PLC (this will just be the 'application').
        /// </summary>
        Pou Pou { get; }

        /// <summary>
        /// Return a string of printable Ids for an expression.
        /// </summary>
        /// <param name="displayID">Ignore the class option if set.</param>
        /// <returns></returns>
        string IdText(bool? displayID);

        /// <summary>
        /// ToString helper that returns a list of input variables.
        /// </summary>
        /// <returns>A string listing.</returns>
        string ListInputs();

        /// <summary>
        /// ToString helper that returns a list of input variables (useful for debugging).
        /// </summary>
        /// <returns>A string listing.</returns>
        string AnnotateInputs();

        /// <summary>
        /// Override ToString(). This method will be defined in each instruction.
        /// </summary>
        /// <returns>A string listing.</returns>
        new string ToString();

        /// <summary>
        /// ToString overload to do some initial formatting.
        /// Note this does not apply to all instructions.
        /// </summary>
        /// <param name="padding"></param>
        /// <param name="rungNum"></param>
        /// <returns></returns>
        string ToString(int padding, bool rungNum);

        /// <summary>
        /// Return a SizedData object for a parameter.
        /// Typically called from within instructions.
        /// As required the SizedData is created from the InOut/Port definition.
        /// </summary>
        /// <param name="parameter">The block instruction parameter to fetch data attributes for.</param>
        /// <returns></returns>
        SizedData GetDataTypeSize(string parameter);

        /// <summary>
        /// Do pre-processing on an instruction.
        /// This is used to prepare the variables before they get resolved dynamically.
        /// This method <em>is never called</em> after the (<see cref="M:IInsBase.Process()"/>) call has been made on the instruction.
        /// </summary>
        /// <param name="pou">The Pou situation to work in.</param>
        /// <param name="flag">Flags for pre-processing.</param>
        /// <returns>True if processed ok, otherwise false.</returns>
        bool PreProcess(Pou pou, MsgFlag flag);

        /// <summary>
        /// Do run-time processing on an instruction.
        /// This is used to process the variables using the dynamically created Pou situation (if required)
        /// </summary>
        /// <param name="flag">Flags for processing.</param>
        /// <returns>True if processed ok, otherwise false.</returns>
        bool Process(MsgFlag flag);
    }
}
