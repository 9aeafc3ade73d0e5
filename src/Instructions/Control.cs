/*
 * Models control block instructions, chiefly the service-request block. SvcReq.PreProcess finds
 * the instructions wired to its EN, FNC and PRM inputs. It records two-way links between them and
 * this block, gives each input variable a transfer size, and decodes the FNC constant into a
 * Request code. ToString prints that decoded code, and ParameterAction maps it to an access kind
 * through a static table. PreProcess must run before either of these gives a useful answer,
 * because _svcRequest stays UKNOWN until then.
 */
using System.Xml.Linq;
using Lanvonor.POU;
using Lanvonor.DataCache;
using System;
using Lanvonor.Variables;
using System.Collections.Generic;
using Lanvonor.Utility.Messages;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
    /// <summary>
    /// Adds nothing to Block's construction or processing and serves as the base class for SvcReq.
    /// </summary>
    internal class Control : Block
    {
        public Control(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }
    }
    /// <summary>
    /// Service-request block whose function code comes from a constant on the FNC input and whose
    /// parameter block comes from a variable on the PRM input.
    /// </summary>
    internal class SvcReq : Control
    {
        /// <summary>
        /// The kind of access a service request makes on its parameter block
        /// </summary>
        public enum Action
        {
            Read,
            Write,
            ReadWrite
        };

        /// <summary>
        /// The service request function codes
        /// </summary>
        public enum Request
        {
            /// <summary>
            /// Each value is the integer written as the FNC constant, and the numbering has gaps
            /// that Enum.IsDefined rejects in PreProcess.
            /// </summary>
            UKNOWN = 0,
            ChangeReadConstantSweepTimer = 1,
            ReadWindowModeAndTimes = 2,
            ChangeProgrammerCommWindow = 3,
            ChangeSystemCommWindow = 4,
            ChangeBackgroundTaskWindow = 5,
            ChangeReadNumberOfChecksumWords = 6,
            ChangeReadTimeOfDay = 7,
            ResetWatchdogTimer = 8,
            ReadSweepTime = 9,
            ReadFolderName = 10,
            ReadControllerId = 11,
            ReadControllerRunState = 12,
            ShutDownController = 13,
            ClearFaultTables = 14,
            ReadLastFaultTableEntry = 15,
            ReadElapsedTimeClock1 = 16,
            MaskUnMaskIOInterrupt = 17,
            ReadIOOverrideStatus = 18,
            SetRunEnableDisable = 19,
            ReadFaultTables = 20,
            UserDefinedFaultLogging = 21,
            MaskUnmaskTimedInterrupts = 22,
            ReadMasterChecksum = 23,
            ResetSmartModuleOrDaughterBoard = 24,
            DisableEnableExeBlockChecksums = 25,
            RoleSwitch = 26,
            WriteToReverseTransferArea = 27,
            ReadFromReverseTransferArea = 28,
            ReadElapsedPowerDownTime = 29,
            InterrogateIO = 30,
            SuspendResumeIOInterrupt = 32,
            ReadWriteBulkMemoryArea = 36,
            ECSMPortStatus = 39,
            DisableDataTransferCopyInBackup = 43,
            LogicDrivenDynamicEthernetGlobalData = 44,
            SkipNextOutputAndInputScan = 45,
            AccessFastBackplaneStatus = 46,
            AutoReset = 48,
            ReadElapsedTimeClock2 = 50,
            ReadSweepTime2 = 51,
            ReadFromFlash = 52,
            WriteToFlash = 53,
            SetApplicationredundancyMode = 55,
            LogicDrivenReadOfNonVolatileStorage = 56,
            LogicDrivenWriteOfNonVolatileStorage = 57
        };

        /// <summary>
        /// Holds the decoded function code and stays at its default, UKNOWN (0), until PreProcess
        /// reads a valid integral FNC constant.
        /// </summary>
        private Request _svcRequest;

        /// <summary>
        /// These are the parameter names PreProcess looks up among the block's input connections.
        /// </summary>
        private static string _EN = "EN";
        private static string _FNC = "FNC";
        private static string _PRM = "PRM";
        /// <summary>
        /// Every entry maps to Read, and a request missing from the table also falls back to Read,
        /// so as written ParameterAction yields Read for any request.
        /// </summary>
        protected static Dictionary<Request, Action> _parameterAction = new Dictionary<Request, Action>()
        {
            {Request.AccessFastBackplaneStatus,  Action.Read },
            {Request.AutoReset, Action.Read},
            {Request.ChangeBackgroundTaskWindow, Action.Read},
            {Request.ChangeProgrammerCommWindow, Action.Read },
            {Request.ChangeReadConstantSweepTimer, Action.Read },
            {Request.ChangeReadNumberOfChecksumWords, Action.Read },
            {Request.ChangeReadTimeOfDay, Action.Read},
            {Request.ChangeSystemCommWindow, Action.Read },
            {Request.ClearFaultTables, Action.Read },
            {Request.DisableDataTransferCopyInBackup, Action.Read },
            {Request.DisableEnableExeBlockChecksums, Action.Read },
            {Request.ECSMPortStatus, Action.Read },
            {Request.InterrogateIO, Action.Read },
            {Request.LogicDrivenDynamicEthernetGlobalData, Action.Read },
            {Request.LogicDrivenReadOfNonVolatileStorage, Action.Read },
            {Request.LogicDrivenWriteOfNonVolatileStorage, Action.Read },
            {Request.MaskUnMaskIOInterrupt, Action.Read },
            {Request.MaskUnmaskTimedInterrupts, Action.Read },
            {Request.ReadControllerId, Action.Read },
            {Request.ReadControllerRunState, Action.Read },
            {Request.ReadElapsedPowerDownTime, Action.Read },
            {Request.ReadElapsedTimeClock1, Action.Read },
            {Request.ReadElapsedTimeClock2, Action.Read },
            {Request.ReadFaultTables, Action.Read },
            {Request.ReadFolderName, Action.Read },
            {Request.ReadFromFlash, Action.Read },
            {Request.ReadFromReverseTransferArea, Action.Read },
            {Request.ReadIOOverrideStatus, Action.Read },
            {Request.ReadLastFaultTableEntry, Action.Read },
            {Request.ReadMasterChecksum, Action.Read },
            {Request.ReadSweepTime, Action.Read },
            {Request.ReadSweepTime2, Action.Read },
            {Request.ReadWindowModeAndTimes, Action.Read },
            {Request.ReadWriteBulkMemoryArea, Action.Read },
            {Request.ResetSmartModuleOrDaughterBoard, Action.Read },
            {Request.ResetWatchdogTimer, Action.Read },
            {Request.RoleSwitch, Action.Read },
            {Request.SetApplicationredundancyMode, Action.Read },
            {Request.SetRunEnableDisable, Action.Read },
            {Request.ShutDownController, Action.Read },
            {Request.SkipNextOutputAndInputScan, Action.Read },
            {Request.SuspendResumeIOInterrupt, Action.Read },
            {Request.UKNOWN, Action.Read },
            {Request.UserDefinedFaultLogging, Action.Read },
            {Request.WriteToFlash, Action.Read },
            {Request.WriteToReverseTransferArea, Action.Read },
        };

        public Request SvcRequest { get { return _svcRequest; } }

        public SvcReq(XElement instr, Data data, Pou pou, bool annotateID) : base(instr, data, pou, annotateID)
        {
        }

        /// <summary>
        /// Reads _svcRequest, so it reports the UKNOWN entry until PreProcess has decoded a
        /// function code.
        /// </summary>
        public Action ParameterAction()
        {
            if (_parameterAction.ContainsKey(_svcRequest))
            {
                return _parameterAction[_svcRequest];
            }

            return Action.Read;
        }
        public override bool PreProcess(Pou pou, MsgFlag flag)
        {
            string msgSub = "";
            IInsBase instr = null;
            // EN may be fed by any kind of instruction, not only an input variable.
            instr = FindFirstInput(_EN);
            bool validEN = false;
            bool validFNC = false;
            bool validPRM = false;
            //Need to process EN
            if (instr != null)
            {
                // A known feeder is linked both ways: it lists this block among its outputs, and
                // this block lists the feeder among its inputs. An Unknown feeder is accepted
                // without links, so it raises no error.
                if (instr.baseInstr != BaseInstrEnum.Unknown)
                {
                    instr.idOut.Add(localId);
                    idIn.Add(instr.localId);
                    InVariable inv;
                    if ((inv = instr as InVariable) != null)
                    {
                        // Only an input variable is given a transfer size; any other feeder is
                        // linked but left unsized.
                        inv.Transfer = SizedDataFor(_EN);
                    }
                    validEN = true;
                }
                else
                {
                    validEN = true; //bypass
                }
            }
            // Reached only when nothing is wired to EN. Processing goes on, so FNC and PRM
            // problems are still reported in the same pass.
            if(!validEN)
            {
                Messages.Add(MsgElement.Severity.Error, msgSub, "In POU {0}, Could not find the instruction feeding the SvcReq EN parameter", _pou.Name);
            }
            //Need to process FNC
            instr = FindFirstInput(_FNC);
            InVariable ivar = null;
            if (instr != null)
            {
                // FNC must be an input variable whose expression parses as an integral constant. A
                // variable name or a real constant leaves validFNC false and the feeder unlinked.
                ivar = instr as InVariable;
                if (ivar != null)
                {
                    Constant constant = new Constant(ivar.Expression);
                    if (constant.IsValid && constant.Domain == Constant.DomainEnum.INTEGRAL)
                    {
                        validFNC = true;
                        //Set the output connection
                        ivar.idOut.Add(localId);
                        idIn.Add(ivar.localId);
                        ivar.Transfer = SizedDataFor(_FNC);
                        int value = constant.IntValue;
                        // Maps the number onto a name; for example 9 becomes ReadSweepTime, while
                        // 31, which Request does not define, becomes UKNOWN.
                        if(Enum.IsDefined(typeof(Request),value))
                        {
                            _svcRequest = (Request)value;
                        }
                        else
                        {
                            _svcRequest = Request.UKNOWN;
                        }
                    }
                }
            }
            if(!validFNC)
            {
                // When FNC is missing or is not an integral constant, _svcRequest is left
                // unchanged.
                Messages.Add(MsgElement.Severity.Error, msgSub, "In POU {0}, Could not find Svc Req Function code", _pou.Name);
            }
            //Need to process PRM
            instr = FindFirstInput(_PRM);
            if (instr != null)
            {
                ivar = instr as InVariable;
                if (ivar != null)
                {
                    // PRM is resolved by name within the scope of the POU passed in, and only a
                    // variable that resolves gets linked. Its transfer size is built from that
                    // variable's base type and base count.
                    Variable v = _data.ByScopedName(pou.Name, ivar.Expression, true);
                    if (v != null)
                    {
                        SizedData size = new SizedData(ivar.Expression, v.DataType.BaseType, v.DataType.BaseCount);
                        ivar.idOut.Add(localId);
                        idIn.Add(ivar.localId);
                        ivar.Transfer = size;
                        validPRM = true;
                    }
                }
            }
            if(!validPRM)
            {
                Messages.Add(MsgElement.Severity.Error, msgSub, "In POU {0}, Could not find Svc Req PRM parameter", _pou.Name);
            }
            // Returns true even when errors were logged, so problems surface only through
            // Messages. base.PreProcess is not called here.
            return true;
        }
        public override string ToString()
        {
            // Uses no left padding and includes the rung number.
            return ToString(0);
        }
        /// <summary>
        /// When rungNum is false, RungNumberPadding takes the place of the rung text. The instance
        /// name appears only when it is set. The decoded request name, such as ReadSweepTime, is
        /// printed in parentheses just before the input annotations.
        /// </summary>
        public override string ToString(int basePaddingWidth, bool rungNum = true)
        {
            return string.Format("{0}{1}BLOCK {2}{3} {4} ({5}){6}",
                new string(' ', basePaddingWidth),
                (rungNum) ? string.Format(rungFormat, rungId) : RungNumberPadding(),
                IdText(),
                typeName,
                ((instanceName != null) ? string.Format(" {0}",instanceName) : ""),
                SvcRequest.ToString(),
                AnnotateInputs());
        }
    }
}
