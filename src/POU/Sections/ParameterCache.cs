using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lanvonor.Variables;

namespace Lanvonor.POU.Sections
{
  internal class ParameterCache
  {

    // The pin numbers are defined by the parameter order in the class definition
    private Regex _paramName = new Regex(@"^(?<Interface>[X|Y])(?<Index>\d+)$", RegexOptions.IgnoreCase);

    private List<Variable> _input = new List<Variable>();
    private List<Variable> _output = new List<Variable>();
    private List<Variable> _inout = new List<Variable>();

    public ParameterCache()
    {
    }

    public void Add(Variable var)
    {

      //
      // Only import explicitl-defined user variables
      //
      if (var.GenerationType != Variable.Generation.Explicit)
        return;

      switch (var.ClassType )
      {
        case Variable.Class.Input:
          _input.Add(var);
          break;

        case Variable.Class.Output:
          _output.Add(var);
          break;

        case Variable.Class.InputOutput:
          _inout.Add(var);
          break;

        default:    // locals, externals, etc.
          return;
      }

    }

    public Variable Match(string name)
    {

      Match m = _paramName.Match(name);

      if (!m.Success)
        return null;

      string inter = m.Groups["Interface"].Value.ToString();
      int index = int.Parse(m.Groups["Index"].Value.ToString());

      // The pin numbers are defined by the parameter order in the class definition

      List<Variable> group = null;

      switch (inter.ToLower())
      {
        case "x":
          group = _input;
          break;

        case "y":
          group = _output;
          break;

        // In-out variables are gathered but no pin prefix ever selects them.
        default:
          return null;
      }

      // Index 0 or one beyond the group size returns null; for example Y3 with two outputs returns
      // null.
      if (index < 1 || index > group.Count)
        return null;

      return group[index - 1];

    }

  }
}
