/*
 * Marks variable access for a timer instruction, then hands off to Block.Process. For OFDT, ONDTR
 * and TMR types in any time unit, only the instance itself is marked read/write. TOF, TON and TP
 * also mark each member named in _parameters with that member's access list. An unknown type logs
 * an error but still reaches base processing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using Lanvonor.DataCache;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;
using Lanvonor.Instructions.Utility;

namespace Lanvonor.Instructions
{
  internal class Timer : Block
  {

    // Define the block parameters and input and output designations
    private static Dictionary<string, List<Access.AccessType>> _parameters = new Dictionary<string, List<Access.AccessType>>
    {
      { "IN",  _readWriteBlock },
      { "PT",  _readWriteBlock },
      { "ENO", _writeBlock     },
      { "ET",  _readWriteBlock },
      { "Q",   _writeBlock     },
      { "TI",  _writeBlock     }
    };

    // Define the derived variables for each parameter
    private static Dictionary<string, Tuple<SizedData.DataType, string>> _derivedVars = new Dictionary<string, Tuple<SizedData.DataType, string>>
    {
      { "IN",  new Tuple<SizedData.DataType, string>(SizedData.DataType.BOOL, "Timer Input")         },
      { "PT",  new Tuple<SizedData.DataType, string>(SizedData.DataType.DINT, "Timer Duration")      },
      { "ENO", new Tuple<SizedData.DataType, string>(SizedData.DataType.BOOL, "Power Flow Out")       },
      { "ET",  new Tuple<SizedData.DataType, string>(SizedData.DataType.DINT, "Elapsed Time")         },
      { "Q",   new Tuple<SizedData.DataType, string>(SizedData.DataType.BOOL, "Timing Completed")     },
      { "TI",  new Tuple<SizedData.DataType, string>(SizedData.DataType.BOOL, "Timing In Progress")  }
    };

    // Expose the derived variables
    public static Dictionary<string, Tuple<SizedData.DataType, string>> DerivedVars
    {
      // Returns the shared static dictionary itself, so any caller that changes it changes it for
      // every Timer.
      get { return _derivedVars; }
    }

    public Timer(XElement instr, Data data, POU.Pou pou, bool annotateID)
      : base(instr, data, pou, annotateID)
    {
    }

    public override bool Process(MsgFlag flag)
    {
      // Stays empty, so the unknown-type error below is logged with no group.
      string group = String.Empty;

      var msg = String.Empty;
      var sev = MsgElement.Severity.Error;

      // The type decides how much access is marked. Every branch that gets past its access checks
      // ends in base.Process.
      switch (type)
      {
        case Type.OFDT_HUNDS:
        case Type.OFDT_SEC:
        case Type.OFDT_TENTHS:
        case Type.OFDT_THOUS:
        case Type.ONDTR_HUNDS:
        case Type.ONDTR_SEC:
        case Type.ONDTR_TENTHS:
        case Type.ONDTR_THOUS:
        case Type.TMR_HUNDS:
        case Type.TMR_SEC:
        case Type.TMR_TENTHS:
        case Type.TMR_THOUS:

          // These blocks each have an instance and close access
          if (!SetAccessInBlock(instanceName, _readWriteBlock, rungId, flag))
            return true;

          break;

        // Each key of _parameters is joined to the instance name. For example, instance T1 and key
        // ET give T1.ET, which is marked with _readWriteBlock.
        case Type.TOF:
        case Type.TON:
        case Type.TP:

          if (!SetAccessInBlock(instanceName, _readWriteBlock, rungId, flag))
            return true;

          foreach (var param in _parameters)
          {
            string stag = string.Format("{0}.{1}", instanceName, param.Key.ToString());

            // A failed member check returns false, while a failed instance check returns true. In
            // both cases base.Process is skipped.
            if (!SetAccessInBlock(stag, param.Value, rungId, flag))
              return false;
          }

          break;

        // An unknown type only adds a message and breaks, so base.Process still runs.
        default:

          msg = string.Format("In POU {0}, rung {1}, Encountered an unknown timer type: '{2}'", _pou.Name, rungId, type.ToString());
          Messages.Add(sev, group, msg);
          break;
      }

      return base.Process(flag);
    }
  }
}
