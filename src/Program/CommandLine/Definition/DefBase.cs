/*
 * Holds a titled list of command-line options and reports whether any option is unlicensed for a
 * given functionality.
 */
using System.Collections.Generic;

using Lanvonor.Program.CommandLine.Processing;
using static Lanvonor.Program.Licensing.Licensed;

namespace Lanvonor.Program.CommandLine.Definition {
  internal class DefBase :IArgOptions {

    public List<IArgBase> Options {set;get;}

    public string Title { get; set; }

    public DefBase() {
      Options= new List<IArgBase>();
    }

    /// <summary>
    /// Returns false when Options is null or empty. The loop checks every option rather than
    /// stopping at the first unlicensed one.
    /// </summary>
    public bool HasUnlicensed(Functionality licensedFunctionality) {
      if (Options == null) return false;

      var hasUnlicensed = false;
      foreach (var opt in Options) {
          hasUnlicensed |= ! opt.IsLicensed(licensedFunctionality);
      }

      return hasUnlicensed;
    }

  }
}
