/*
 * Holds a section's instructions twice: in insertion order in _list, and keyed by localId in
 * _dict. Add keeps the two in step by refusing a second instruction with a localId already
 * present. CallList, CallTypes and CustomTypes are rebuilt from _list on every read, so they
 * reflect all additions so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lanvonor.Instructions;

namespace Lanvonor.POU.Sections
{
  internal class InstructionCache
  {
    private List<IInsBase> _list = new List<IInsBase>();
    public List<IInsBase> List
    {
      get { return _list; }
    }
    private Dictionary<int, IInsBase> _dict = new Dictionary<int, IInsBase>();
    public Dictionary<int, IInsBase> Dict
    {
      get { return _dict; }
    }

    public List<string> CallList
    {
      get { return getCallList(); }
    }

    public HashSet<string> CallTypes
    {
      get { return GetCallTypes(); }
    }

    public HashSet<string> CustomTypes
    {
      get { return GetCustomTypes(); }
    }

    public InstructionCache()
    {
    }

    /// <summary>
    /// The first instruction with a given localId is kept. A later duplicate is dropped, and the
    /// method returns false.
    /// </summary>
    public bool Add(IInsBase instr)
    {
      if ( ! _dict.ContainsKey(instr.localId)) {
        _dict.Add(instr.localId, instr);
        _list.Add(instr);

        return true;
      }

      return false;
    }

    /// <summary>
    /// Call instructions add their instanceName and Custom instructions add their typeName. Order
    /// and duplicates are kept. An item flagged IsCall or IsCustom that is neither class adds
    /// nothing.
    /// </summary>
    private List<string> getCallList()
    {
      // Gather all FB typenames and instances
      var list = _list.Where( instr => instr.IsCall || instr.IsCustom);      

      List<string> type_instances = new List<string>();

      foreach( IInsBase instr in list) {

        Call call = instr as Call;

        if( call != null) {
          type_instances.Add(call.instanceName);
          continue;
        }

        Custom custom = instr as Custom;
        if ( custom != null) {
          type_instances.Add(custom.typeName);
          continue;
        }
      }

      return type_instances;
    }

    private HashSet<string> GetCallTypes()
    {

      // Gather all FB typenames, instances and custom typenames.
      var list = _list.Where(instr => instr.IsCall || instr.IsCustom);

      // Case-insensitive, so names such as Tmr1 and TMR1 end up as one entry.
      HashSet<string> type_instances = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

      foreach (IInsBase instr in list)
      {

        Call call = instr as Call;

        if (call != null)
        {
          type_instances.Add(call.instanceName);
          continue;
        }

        Custom custom = instr as Custom;
        if (custom != null)
        {
          type_instances.Add(custom.typeName);
          continue;
        }
      }

      return type_instances;
    }

    /// <summary>
    /// Same set as GetCallTypes, but with only Custom type names and no call instances.
    /// </summary>
    private HashSet<string> GetCustomTypes()
    {

      // Gather all custom typenames
      var list = _list.Where(instr => instr.IsCustom);

      HashSet<string> type_instances = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);


      foreach (IInsBase instr in list)
      {

        Custom custom = instr as Custom;
        if (custom != null)
        {
          type_instances.Add(custom.typeName);
          continue;
        }

      }

      return type_instances;
    }
  }
}
