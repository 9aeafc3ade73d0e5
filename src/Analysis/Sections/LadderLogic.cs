/*
 * Builds instruction objects from the child elements of a ladder-logic XML element, stores them
 * and their input links in the POU's caches, and then runs four passes over the cached list:
 * pre-processing, rung numbering, per-instruction processing and printing. Process is the entry
 * point and drives all the passes. Each element is mapped to a class by its kind, and blocks are
 * mapped further by group and by block type. AllocateRungNumber and BackfillRungId write rungId on
 * the cached instructions, following their idIn and idOut links through the POU's instruction
 * dictionary. The dictionary must therefore be filled before the numbering pass. Most failures are
 * written as messages and turn Process's result false, and the loops carry on to the next
 * instruction.
 */
namespace Lanvonor.Analysis.Sections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Lanvonor.Analysis;
    using Lanvonor.Analysis.Utility;
    using Lanvonor.Instructions;
    using Lanvonor.Instructions.Utility;
    using Lanvonor.Utility.Messages;

    /// <summary>
    /// Holds one ladder section of one POU together with the output settings, and does no work
    /// until Process is called.
    /// </summary>
    internal class LadderLogic
    {
        /// <summary>
        /// Number of spaces put before the section heading, and also passed to each instruction's
        /// ToString and message display.
        /// </summary>
        private int _indent;
        private XElement _ladder;
        private Lanvonor.DataCache.Data _data;
        private Lanvonor.POU.Pou _pou;
        /// <summary>
        /// Supplies the message flag used for normal output, the Annotate switch passed to every
        /// instruction constructor, and ShowRungNum for printing.
        /// </summary>
        private LadderFlags _flags;

        /// <summary>
        /// Internal-error messages use these fixed settings instead of the caller's _flags.MsgFlag.
        /// </summary>
        private static MsgFlag _internalErrorFlagS = new MsgFlag(false)
        {
            Quiet = false,
            Error = true,
            Normal = true,
            NoWarn = false,
        };
        private MsgFlag _internalErrorFlag = new MsgFlag(false)
        {
            Quiet = false,
            Error = true,
            Normal = true,
            NoWarn = false,
        };

        /// <summary>
        /// Only stores the arguments. The XML is not read until Process runs.
        /// </summary>
        public LadderLogic(
            int indent,
            XElement ladder,
            Lanvonor.DataCache.Data data,
            Lanvonor.POU.Pou pou,
            LadderFlags flags)
        {
            _indent = indent;
            _ladder = ladder;
            _data = data;
            _pou = pou;
            _flags = flags;
        }

        /// <summary>
        /// Returns true only if no construction, caching, pre-processing or processing step
        /// reported a failure. Rung conflicts are added to an instruction's Messages and printed,
        /// but they leave the result unchanged.
        /// </summary>
        public bool Process()
        {
            // Passed as the message tag in every error this method writes, so those messages carry
            // an empty tag.
            string tag = "";
            IInsBase baseI = null;
            // With an indent of 4 this gives four spaces, so the heading prints as "    Ladder
            // Logic".
            string space = new System.String(' ', _indent);
            bool ok = true;

            MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Normal, null,
                "{0}{1}", space, "Ladder Logic");

            // Takes only the direct children, in document order. That order becomes the order of
            // the instruction cache list, which every later pass walks.
            var insSet = _ladder.Elements().Select(ins => ins);
            foreach (var i in insSet)
            {
                // Cleared for each element so that an object built in the previous iteration
                // cannot be cached again for this element.
                baseI = null;
                // Set only in the catch, so that an element already reported as an internal error
                // is not reported a second time below.
                bool skip = false;
                try
                {
                    // An exception thrown here, or by any constructor below, is turned into the
                    // LLP-01 message for this element only.
                    BaseInstrEnum bie = BaseEnum.MakeEnum(i);
                    switch (bie)
                    {
                        case BaseInstrEnum.LeftPowerRail:
                            baseI = new LeftPowerRail(i, _data, _pou, _flags.Annotate);
                            break;
                        case BaseInstrEnum.Comment:
                            baseI = new Comment(i, _data, _pou, _flags.Annotate);
                            break;
                        case BaseInstrEnum.Contact:
                            baseI = new Contact(i, _data, _pou, _flags.Annotate);
                            break;
                        case BaseInstrEnum.Coil:
                            baseI = new Coil(i, _data, _pou, _flags.Annotate);
                            break;
                        case BaseInstrEnum.InVariable:
                            baseI = new InVariable(i, _data, _pou, _flags.Annotate);
                            break;
                        case BaseInstrEnum.OutVariable:
                            baseI = new OutVariable(i, _data, _pou, _flags.Annotate);
                            break;
                        // Blocks are dispatched in two steps: first by group, and then by exact
                        // block type for the DataMove, ProgramFlow and Control groups, where a few
                        // types have their own classes.
                        case BaseInstrEnum.Block:
                            Block.Group g = Block.Classify(i);
                            switch (g)
                            {
                                case Block.Group.AdvancedMath:
                                    baseI = new AdvancedMath(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.BitOperation:
                                    baseI = new BitOperation(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.Custom:
                                    baseI = new Custom(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.DataMove:
                                    {
                                        // Only the two flat-move types get dedicated classes.
                                        // Every other data-move type is handled by the general
                                        // DataMove class.
                                        Block.Type t = Block.BlockType(i);
                                        switch (t)
                                        {
                                            case Block.Type.MOVE_FROM_FLAT:
                                                baseI = new MoveFromFlat(i, _data, _pou, _flags.Annotate);
                                                break;
                                            case Block.Type.MOVE_TO_FLAT:
                                                baseI = new MoveToFlat(i, _data, _pou, _flags.Annotate);
                                                break;
                                            default:
                                                baseI = new DataMove(i, _data, _pou, _flags.Annotate);
                                                break;
                                        }
                                    }
                                    break;
                                case Block.Group.Conversion:
                                    baseI = new Conversion(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.DataTable:
                                    baseI = new DataTable(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.BasicMath:
                                    baseI = new BasicMath(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.Counter:
                                    baseI = new Counter(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.ProgramFlow:
                                    {
                                        // Among program-flow blocks, only CALL gets its own class.
                                        Block.Type t = Block.BlockType(i);
                                        switch (t)
                                        {
                                            case Block.Type.CALL:
                                                baseI = new Call(i, _data, _pou, _flags.Annotate);
                                                break;
                                            default:
                                                baseI = new ProgramFlow(i, _data, _pou, _flags.Annotate);
                                                break;
                                        }
                                    }
                                    break;
                                case Block.Group.Control:
                                    {
                                        Block.Type t = Block.BlockType(i);
                                        switch (t)
                                        {
                                            // Among control blocks, only SVC_REQ gets its own
                                            // class.
                                            case Block.Type.SVC_REQ:
                                                baseI = new Lanvonor.Instructions.SvcReq(i, _data, _pou, _flags.Annotate);
                                                break;
                                            default:
                                                baseI = new Lanvonor.Instructions.Control(i, _data, _pou, _flags.Annotate);
                                                break;
                                        }
                                    }
                                    break;
                                case Block.Group.Relational:
                                    baseI = new Relational(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.Timer:
                                    baseI = new Timer(i, _data, _pou, _flags.Annotate);
                                    break;
                                case Block.Group.Unknown:
                                    baseI = new Unknown(i, _data, _pou, _flags.Annotate);
                                    break;
                                default:
                                    // Any group not listed above falls back to the generic Block
                                    // class.
                                    baseI = new Block(i, _data, _pou, _flags.Annotate);
                                    break;
                            }
                            break;
                        case BaseInstrEnum.Label:
                            baseI = new Label(i, _data, _pou, _flags.Annotate);
                            break;
                        default:
                            // Any element kind not listed is still cached, as a plain InsBase.
                            baseI = new InsBase(i, _data, _pou, _flags.Annotate);
                            break;
                    }
                }
                catch
                {
                    // Convert an unhandled exception in LadderLogic.Process() to
                    // an error message so that I can distribute the tool to end users.
                    // and have them catch errors where I can't immediately pinpoint the source.
                    MsgList.WriteLine(_internalErrorFlagS,
                        MsgElement.Severity.Error, null, "Internal Error: LLP-01 in POU {0} with instruction type {1}",
                        _pou.Name, i.Name.ToString());
                    // The failed element is dropped and the loop continues, so the remaining
                    // elements are still built and reported.
                    baseI = null;
                    skip = true;
                    ok = false;
                }
                if (baseI != null)
                {
                    // Add returns false when the localId is already cached. The link caching below
                    // still runs for that instruction.
                    if (!_pou.InstructionCache.Add(baseI))
                    {
                        MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, tag,
                            "In POU {0} Ladder Logic, Could not insert localID {1} as it already exists",
                            _pou.Name, baseI.localId);
                        ok = false;
                    }
                    // An instruction may expose its input connections as a list, as a dictionary,
                    // both or neither. Each form it implements is cached by its own Add call.
                    IConnectionInList lst = baseI as IConnectionInList;
                    IConnectionInDict dct = baseI as IConnectionInDict;
                    if (lst != null && !_pou.LinkCache.Add(baseI, lst.connectionsIn))
                    {
                        MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, tag,
                            "In POU {0} Ladder Logic, Could not cache the connection links for: {1}",
                            _pou.Name, baseI.localId);
                        ok = false;
                    }
                    if (dct != null && !_pou.LinkCache.Add(baseI, dct.connectionsIn))
                    {
                        MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, tag,
                            "In POU {0} Ladder Logic, Could not cache the connection links for: {1}",
                            _pou.Name, baseI.localId);
                        ok = false;
                    }
                }
                else if (!skip)
                {
                    MsgList.WriteLine(_flags.MsgFlag, MsgElement.Severity.Error, tag,
                        "In POU {0} Ladder Logic, Encountered unknown instruction: {1}",
                        _pou.Name, i.Name.ToString());
                    ok = false;
                }
            }

            // Process Phase One
            // pre-processing that doesn't depend on instruction
            // processing order.
            foreach (IInsBase b in _pou.InstructionCache.List)
            {
                // Each PreProcess call is guarded separately, so an exception in one instruction
                // still lets the rest be pre-processed.
                try
                {
                    if (!b.PreProcess(_pou, _flags.MsgFlag))
                    {
                        ok = false;
                    }
                }
                catch
                {
                    // Convert an unhandled exception in LadderLogic.Process() to
                    // an error message so that I can distribute the tool to end users.
                    // and have them catch errors where I can't immediately pinpoint the source.
                    MsgList.WriteLine(_internalErrorFlagS,
                        MsgElement.Severity.Error, null, "Internal Error: LLP-02 in POU {0} with instruction type {1}",
                        _pou.Name, b.baseInstr.ToString());
                    ok = false;
                }
            }

            // Phase Two
            int rungId = 0;
            // The counter is passed through every call, so new rungs are numbered upward in list
            // order. Because it starts at 0 and is pre-incremented, the first new rung is 1, and 0
            // is left for instructions with no rung.
            foreach (IInsBase b in _pou.InstructionCache.List)
            {
                rungId = AllocateRungNumber(rungId, b);
            }

            // Phase Three
            foreach (IInsBase b in _pou.InstructionCache.List)
            {
                // Every instruction is processed even after earlier ones have failed, so all error
                // messages are collected.
                if (!b.Process(_flags.MsgFlag))
                {
                    try
                    {
                        // To ensure all error messages found are displayed,
                        // we still need to continue, even though b.Process() returned
                        // false indicating an error.
                        string output = b.ToString();
                        ok = false;
                    }
                    catch
                    {
                        // Since we are in the event this block was called, none of the error
                        // messages inside b.Process() displayed. Hence, we broke something in
                        // our InsBase-derived class. Log an error so user can see something's
                        // wrong, and we can fix it.
                        MsgList.WriteLine(_internalErrorFlagS,
                            MsgElement.Severity.Error, null, "Internal Error: LLP-03 in POU {0} with instruction type {1}",
                            _pou.Name, b.baseInstr.ToString());
                        ok = false;
                    }
                }
            }

            // Phase Four
            int lastRungId = 0;
            // Instructions are printed in list order, not sorted by rung. A blank line is written
            // each time the rung changes, and instructions still on rung 0 at the start, such as
            // the left power rail, print with no separator before them.
            foreach (IInsBase b in _pou.InstructionCache.List)
            {
                if (b.rungId != lastRungId)
                {
                    MsgList.WriteLine(_flags.MsgFlag,
                        MsgElement.Severity.Normal, null);
                    lastRungId = b.rungId;
                }
                MsgList.WriteLine(_flags.MsgFlag,
                    MsgElement.Severity.Normal, b.ToString(_indent, _flags.ShowRungNum));
                // Shows the messages gathered for this instruction during the earlier passes,
                // including rung conflicts, directly under its line.
                b.Messages.Display(_indent, _flags.MsgFlag);
            }
            return ok;
        }

        /// <summary>
        /// Gives ins a rung and returns the updated counter. Example: the list is a comment, then
        /// contact A fed only by the left power rail, then coil B fed by A. The comment gets rung
        /// 1. A finds only rung 0 among its neighbours, so it takes rung 2. The forward step then
        /// gives B rung 2, and the backfill from A stops at the rail. When B's turn comes, it
        /// already has rung 2 and skips the gathering step.
        /// </summary>
        private int AllocateRungNumber(int currentRung, IInsBase ins)
        {
            string tag = "";
            // Kinds not listed here, including Null, leave both the instruction's rung and the
            // counter unchanged.
            switch (ins.baseInstr)
            {
                case BaseInstrEnum.Comment:
                case BaseInstrEnum.Label:
                    // Comments and labels each start a new rung.
                    ins.rungId = ++currentRung;
                    break;
                // An input variable may still get a rung later, when a downstream instruction
                // back-fills through it. BackfillRungId always stops at the left power rail.
                case BaseInstrEnum.LeftPowerRail:
                case BaseInstrEnum.InVariable:
                    // LPR always gets rung zero, and input variables don't need a rungId.
                    break;
                case BaseInstrEnum.Coil:
                case BaseInstrEnum.Contact:
                case BaseInstrEnum.OutVariable:
                case BaseInstrEnum.Block:
                    // An instruction already given a rung, by an earlier forward or backfill step,
                    // keeps it. It still runs the forward and backfill steps below.
                    if (ins.rungId == 0)
                    {
                        // Gather up a set of possible rungIds from hooking onto
                        // the coils, contacts, blocks, etc.
                        HashSet<int> hs = new HashSet<int>();
                        // Neighbour ids missing from the cache are skipped. Neighbours still on
                        // rung 0 are collected but ignored by the filter below.
                        foreach (int n in ins.idIn)
                        {
                            if (_pou.InstructionCache.Dict.ContainsKey(n))
                            {
                                IInsBase inB = _pou.InstructionCache.Dict[n];
                                if (inB != null)
                                {
                                    hs.Add(inB.rungId);
                                }
                            }
                        }
                        foreach (int n in ins.idOut)
                        {
                            if (_pou.InstructionCache.Dict.ContainsKey(n))
                            {
                                IInsBase inB = _pou.InstructionCache.Dict[n];
                                if (inB != null)
                                {
                                    hs.Add(inB.rungId);
                                }
                            }
                        }

                        // If there are possible rungIds from connecting instructions,
                        // then more than one is an error.
                        var nonZeroRungs = from n in hs where n != 0 select n;
                        // The query is lazy, so Count and First each evaluate it again over the
                        // set.
                        int count = nonZeroRungs.Count();
                        // Example: an input on rung 2 and an output on rung 3 give a count of 2.
                        // The instruction keeps rung 0, nothing is propagated from it, and the
                        // counter is returned unchanged.
                        if (count > 1)
                        {
                            // The set holds each rung once, so this example lists "2,3".
                            string errRungsList = string.Join(",", (from n in hs where n != 0 select n.ToString()).ToList());
                            string errorMsg = string.Format("In POU {0} Ladder Logic rungs, More than one choice of rung id => {1}", _pou.Name, errRungsList);
                            ins.Messages.Add(MsgElement.Severity.Error, tag, errorMsg);
                            // Processing in this error case is not fail-safe, so return.
                            return currentRung;
                        }
                        else if (count == 1)
                        {
                            // The single neighbour rung is adopted and the counter is not
                            // advanced.
                            ins.rungId = nonZeroRungs.First();
                        }
                        else
                        {
                            // Even though we've gathered zero possible rungIds for this
                            // instruction, we still need to assign a rungId to the from
                            // nets (connected inputs) because rungId is a group identification
                            // method (not a linked list representation of the ladder logic.
                            ins.rungId = ++currentRung;
                        }
                    }

                    // Only direct outputs are updated here, and the walk does not go further along
                    // outputs. An output already on another rung keeps its rung, and the conflict
                    // is recorded on this instruction rather than on the output.
                    foreach (int n in ins.idOut)
                    {
                        if (_pou.InstructionCache.Dict.ContainsKey(n))
                        {
                            IInsBase inB = _pou.InstructionCache.Dict[n];
                            // Instructions of kind Null are never given a rung and are never
                            // compared.
                            if (inB != null && inB.baseInstr != BaseInstrEnum.Null)
                            {
                                if (inB.rungId == 0)
                                {
                                    inB.rungId = ins.rungId;
                                }
                                else
                                {
                                    if (ins.rungId != inB.rungId)
                                    {
                                        string errorMsg = string.Format("In POU {0} Ladder Logic rungs, Encountered conflicting rung ids.  This instruction {1} has {2}, previous instruction {3} has {4}",
                                            _pou.Name, ins.localId, ins.rungId, inB.localId, inB.rungId);
                                        ins.Messages.Add(MsgElement.Severity.Error, tag, errorMsg);
                                    }
                                }
                            }
                        }
                    }

                    // Traversing the graph backwards to backfill the rungId
                    // on the preceding instructions (in the left) until there
                    // are no preceding instructions (in the left) with a rungId of zero.
                    foreach (int n in ins.idIn)
                    {
                        // Unlike the forward step, this walk continues recursively through every
                        // input that is reached.
                        if (_pou.InstructionCache.Dict.ContainsKey(n))
                        {
                            IInsBase inB = _pou.InstructionCache.Dict[n];
                            if (inB != null)
                            {
                                // Back-fills with this instruction's own rung, which may be an
                                // older rung taken from a neighbour.
                                BackfillRungId(ins.rungId, inB);
                            }
                        }
                    }
                    break;
            }
            return currentRung;
        }

        /// <summary>
        /// Walks backwards through the input links from ins, giving every instruction still on rung
        /// zero the value currentRung. A non-zero rung that differs from currentRung is reported on
        /// that instruction, and the walk still goes on through its inputs. Null instructions,
        /// those of kind Null and the left power rail (always rung zero) end the walk.
        /// </summary>
        private void BackfillRungId(int currentRung, IInsBase ins)
        {
            string tag = "";
            if (ins == null || ins.baseInstr == BaseInstrEnum.Null || ins.baseInstr == BaseInstrEnum.LeftPowerRail)
            {
                return;
            }
            // An instruction with no rung takes the new one, and the walk then continues through
            // its inputs.
            if (ins.rungId == 0)
            {
                ins.rungId = currentRung;
            }
            else if (ins.rungId != currentRung)
            {
                // With Annotate on, a localId of 12 gives "{12} ". With it off, the message leaves
                // the id out.
                string localStr = (_flags.Annotate) ? string.Format("{{{0}}} ", ins.localId) : string.Empty;
                string errorMsg = string.Format("In POU {0} Ladder Logic rungs, The instruction {1} already has a rung id of {2}, but trying to set it to {3}",
                    ins.Pou.Name, localStr, ins.rungId, currentRung);
                ins.Messages.Add(MsgElement.Severity.Error, tag, errorMsg);
            }
            else if (ins.rungId == currentRung)
            {
                return;
            }

            // Inputs missing from the instruction cache are skipped. Each input that is found is
            // visited with the same rung value.
            foreach (int n in ins.idIn)
            {
                if (_pou.InstructionCache.Dict.ContainsKey(n))
                {
                    BackfillRungId(currentRung, _pou.InstructionCache.Dict[n]);
                }
            }
        }
    }
}
