using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Lanvonor.DataCache;
using Lanvonor.Instructions.Utility;
using Lanvonor.POU;
using Lanvonor.Utility.Messages;
using Lanvonor.Variables;

namespace Lanvonor.Instructions
{
  internal class Custom : Block
  {
    public Custom(XElement instr, Data data, Pou pou, bool annotateID)
      : base(instr, data, pou, annotateID)
    {
      IsCustom = true;
    }

    /// <summary>
    /// The block library definition wins when it yields a result; the name lookups below run only
    /// when there is no definition or it returns null.
    /// </summary>
    public override SizedData SizedDataFor(string parameter)
    {
      BlockDef blockDef = _data.BlockLibrary.Get(typeName);

      SizedData res;

      if( blockDef != null ) {

        res = blockDef.SizedDataFor(parameter, this);

        if ( res != null ) {
          return res;
        }
      }

      //
      // Flail about
      //

      Variable variable = null;

      // We go for blocktype.parameter.value
      string name = string.Format("{0}.{1}", typeName, parameter);
      variable = _data.ByName(name);

      // Tries the type-qualified name first, then the instance-qualified name; whichever matches
      // is the name reported in the result.
      if( variable == null ) {
        // try blockname.parameter.value
        name = string.Format("{0}.{1}", instanceName, parameter);
        variable = _data.ByName(name);
      }

      SizedData sizedData = null;

      if (variable == null) {
        // With no matching variable an empty SizedData is returned, so callers always get a
        // non-null result.
        sizedData = new SizedData();
      }
      else {
        sizedData = new SizedData(name, variable.DataType.BaseType, variable.DataType.BaseCount);
      }

      return sizedData;
    }

    public override bool Process( MsgFlag flag )
    {
      // Every custom function block has a hidden member called Y0
      // which must always be written or the function block will not run.

      // First check the main instance
      if (!SetAccessInBlock(instanceName, _readWriteBlock, rungId, flag))
        return true;

      // Check to see if we can handle the parameters
      // NOTE - there could really be anything connected to the parameters.
      //        So, we need to deduce and set the access on the parameters.

      //
      // With at least 2.05 on B3Nx, we need to look for any variables who's names
      // start with the block type name.
      //

      // Tries the instance name as given first, then qualified by the POU name, as
      // SetAccessInBlock does.
      string instance = instanceName;
      Variable instanceVar = _data.ByName(instance);
      if (instanceVar == null) {
        instance = $"{_pou.Name}.{instanceName}";
        instanceVar = _data.ByName(instance);
      }

      if ( instanceVar != null ) {

        // Selects every variable whose name starts with the block's base type and a dot, so
        // each declared member of the type is visited.
        List<Variable> vars = _data.ByNameRegex(string.Format(@"^{0}\..*$", instanceVar.DataType.BaseType));

        bool gotY0 = false;

        foreach( Variable var in vars) {

          
          if ( var.ClassType == Variable.Class.Input ||
               var.ClassType == Variable.Class.InputOutput ||
               var.ClassType == Variable.Class.Output ||
               var.ClassType == Variable.Class.Member
             ) {

            Match fmatch = Lanvonor.Utility.Regexes.FieldSelect.Match(var.Name.Value);

            if ( fmatch.Success ) {

              string field = fmatch.Groups["fieldName"].Value;

              // Maps a member of the type onto the same field of this instance, so type-level
              // access is copied to the instance's own variable.
              string newInstanceName = string.Format("{0}.{1}", instance, field);

              //
              // This is why all this matters
              //
              Variable instanceMember = _data.ByName(newInstanceName);

              if ( instanceMember != null ) {

                // Union-ize the Access
                instanceMember.Access.Accumulate(var.Access);

                switch( instanceMember.ClassType ) {

                  case Variable.Class.Input:

                    // An input counts as written only when something is wired to it; a pin with an
                    // empty connection list is not a write.
                    if ( connectionsIn.ContainsKey( field) ) {
                      instanceMember.Access.IsWrite = connectionsIn[field] != null && connectionsIn[field].Count > 0;
                    }

                    break;

                  case Variable.Class.Output:

                    if( connectionsOut.ContainsKey(field) ) {
                      if ( connectionsOut[field].backIDs == null ) {
                        Console.WriteLine("*&*&*&*& OOOPS");
                      }
                      instanceMember.Access.IsRead = connectionsOut[field].backIDs != null && connectionsOut[field].backIDs.Count > 0;
                    }
                    else { 
                      // An output with no outgoing connection is never read by the rung.
                      instanceMember.Access.IsRead = false; // it's write-only
                    }

                    break;
                }

              }

              if (String.Compare("y0", field, true) == 0)
                gotY0 = true;
            }
          }

          // Runs once per member visited, so Y0 is marked written whenever no Y0 member has been
          // seen so far, not only after the whole list.
          if (!gotY0)
          {
            string y0 = string.Format("{0}.{1}", instance, "Y0");
            Variable vY0 = _data.ByName(y0);

            if (vY0 != null)
              vY0.Access.IsWrite = true;
          }

        
        }

      }


      return base.Process(flag);
    }
  }
}
