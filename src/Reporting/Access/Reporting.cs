/*
 * Builds the variable reports: each report definition selects variables from the data cache's
 * Variables, orders them, and writes one line per variable as plain text or CSV. VarReportList
 * walks the definitions in order and, when a report names a file, points Console.Out at that file
 * for the length of the report, restoring the saved console writer afterwards. VarReport first
 * adds a short summary of the report's settings to the shared message list and then writes the
 * report body through MsgList with the given flag. Only the plain-text form gets parameter and
 * column headers plus a closing count; CSV gets one heading row and the data rows. Filtering,
 * de-duplication, the chained LINQ sort and column sizing all happen inside VarReport, with
 * Criteria, FileHelper and CriteriaHelper as formatting and matching helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;
using Lanvonor.Program.CommandLine.Definition;
using SummaryFlags = Lanvonor.Program.CommandLine.Definition.SummaryFlags;
using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Utility.Messages;
using Lanvonor.Extensions;
using Lanvonor.Variables;
using Lanvonor.Utility;

namespace Lanvonor.Reporting.Access
  {
  class Reporting
    {
    /// <summary>
    /// Passes its arguments straight to Variable.ExplainColumns; VarReport calls it with indent 2
    /// when the report asks for an explanation of the columns.
    /// </summary>
    public static void ExplainList(int indent, MsgFlag flag, bool IsReport, ColumnSelectOpt columns)
    {
    Variable.ExplainColumns(indent, flag, IsReport, columns);
    }

    /// <summary>
    /// Runs every report in list order and returns true only if each one opened its output and
    /// VarReport succeeded; a null list returns false before any message is added.
    /// </summary>
    public static bool VarReportList(Lanvonor.DataCache.Data data, SummaryFlags.SourceParams files, List<ReportParamDef> reports, string reportBaseDir, MsgList messages, MsgFlag flag)
      {
      string CodeTag = "";
      if (reports == null)
        {
        return false;
        }

      bool result = true;  // true if everything OK, false if there's been a problem

      FileStream fs;
      StreamWriter wr;
      // The console writer in place on entry, saved so that each file-directed report can hand
      // Console.Out back to it.
      TextWriter stdOut = Console.Out;
      bool ok;

      int pos = 0;
      Separators.GenericSection(messages, Separators.Type.Group, pos, 2, "Variable Reports", true);

      int rptNum = 0;
      int rptCount = reports.Count;

      // Report summaries are indented four columns deeper than the group header, and VarReport
      // indents its own summary lines by this amount.
      int iIndent = pos + 4;
      string summaryIndent = new string(' ', pos + 4);

      foreach (ReportParamDef report in reports)
        {
        rptNum++;
        Separators.GenericSection(messages, Separators.Type.Section, pos + 2, 2, string.Format("Report {0} of {1}", rptNum, rptCount), true);
        // A blank or empty ReportFile value sends the report to the console; anything else is
        // joined onto reportBaseDir and opened with FileMode.Create, so an existing file is
        // overwritten.
        if (!report.ReportFile.Value.IsNullOrBlank())
          {
          // We need to direct all output to a file
          ok = false;
          try
            {
            string reportFilepath = Path.Combine(reportBaseDir, report.ReportFile.Value);
            fs = new FileStream(reportFilepath, FileMode.Create, FileAccess.Write);
            wr = new StreamWriter(fs);
            // While the report runs, console output goes to the file; it is flushed, closed
            // and restored right after, so later reports and messages go back to the real console.
            Console.SetOut(wr);
            ok = true;
            messages.Add(MsgElement.Severity.Normal, string.Format("{0}Directed to file {1}", summaryIndent, Path.GetFullPath(reportFilepath)));
            }
          catch
            {
            // If the file cannot be opened, the error is logged, the overall result becomes false
            // and the loop goes on to the next report rather than stopping.
            messages.Add(MsgElement.Severity.Error, CodeTag, $"In Generating reports, Skipping report {rptNum}, as failed to open report file for writing: {report.ReportFile.Value}");
            result = false;
            ok = false;
            }
          if (ok)
            {
            try
              {
              // The non-short-circuit &= still runs VarReport after an earlier failure, so one bad
              // report does not block the rest. The finally block restores the console even when
              // VarReport throws.
              result &= VarReport(data, files, report, iIndent, messages, flag);
              }
            finally
              {
              Console.Out.Flush();
              // Closing the current writer also closes the report file before the saved console
              // writer is put back.
              Console.Out.Close();
              Console.SetOut(stdOut);
              }
            }
          else
            {
            result = false;
            }
          }
        else
          {
          // This is direct to console
          messages.Add(MsgElement.Severity.Normal, string.Format("{0}Directed to console", summaryIndent));
          result &= VarReport(data, files, report, iIndent, messages, flag);
          // Only a flush is needed here, because Console.Out was never swapped out for this
          // report.
          Console.Out.Flush();
          Console.SetOut(stdOut);
          }
        }


      messages.Add(MsgElement.Severity.Normal, null);
      messages.Add(MsgElement.Severity.Normal, "Finished processing all of the reports");
      return result;
      }


    /// <summary>
    /// Compares one access flag with a criterion: Ignore always matches, NotSet needs the flag
    /// false, Set needs it true; any other state never matches.
    /// </summary>
    static private bool Criteria(AccessCriteriaOpt.State criteriaState, bool variableState)
      {
      if (criteriaState == AccessCriteriaOpt.State.Ignore)
        {
        return true;
        }
      else if (criteriaState == AccessCriteriaOpt.State.NotSet && !variableState)
        {
        return true;
        }
      else if (criteriaState == AccessCriteriaOpt.State.Set && variableState)
        {
        return true;
        }
      else
        {
        return false;
        }
      }

    /// <summary>
    /// Returns the spaces needed to pad text out to width. For example, width 10 and "Code" give 6
    /// spaces; text as long as the width or longer gets none.
    /// </summary>
    static string FileHelperPadding(int width, string text)
      {
      int n = text.Length;
      return new string(' ', width > n ? width - n : 0);

      }

    /// <summary>
    /// Lists one source group: the tag, a colon and padding, then the first target on that line and
    /// each further target on its own line beneath it. The target column is indent + width + 2 on
    /// every line, because the continuation lines use width spaces plus two to stand in for the
    /// colon and the separating space. A group with null Targets prints "(none)".
    /// </summary>
    static string FileHelper(int indent, int width, SummaryFlags.FileData thisFile)
      {
      string blanks = new string(' ', indent);
      if (thisFile.Targets == null)
        {
        return $"{blanks}{thisFile.Tag}:{FileHelperPadding(width, thisFile.Tag)} (none){Environment.NewLine}";
        }
      StringBuilder stb = new StringBuilder();
      stb.Append($"{blanks}{thisFile.Tag}:{FileHelperPadding(width, thisFile.Tag)} {thisFile.Targets.First()}{Environment.NewLine}");
      foreach (string fn in thisFile.Targets.Skip(1))
        {
        stb.Append($"{blanks}{new string(' ', width)}  {fn}{Environment.NewLine}");
        }
      return stb.ToString();
      }



    /// <summary>
    /// Formats one parameter line: the indent, then "tag:" left-aligned in an 18-column field, the
    /// short option marker with its name, and the details. For example, indent 6, tag "Name Regex",
    /// shortName "n" and details "abc" give 6 spaces, "Name Regex:" padded to 18 characters, the
    /// marker, "n abc". With suppressTag the field stays 18 blanks wide, so the details still line
    /// up.
    /// </summary>
    public static string CriteriaHelper(int indent, string tag, string shortName, string details, bool suppressTag = false)
      {
      string blanks = new string(' ', indent);
      string t = $"{tag}:";
      return $"{blanks}{(suppressTag ? string.Empty : t),-18}{ArgBase.MarkerShort}{shortName} {details}";
      }


    /// <summary>
    /// Produces one report: it logs a summary of the settings, writes the plain-text header when
    /// CSV is not set, gathers the matching variables, sorts them, and writes the rows. It returns
    /// false only when no sorted sequence could be formed.
    /// </summary>
    static public bool VarReport(Lanvonor.DataCache.Data data, SummaryFlags.SourceParams files, ReportParamDef report, int summaryIndent, MsgList messages, MsgFlag flag)
      {
      string CodeTag = "";
      string indent = new string(' ', summaryIndent);
      messages.Add(MsgElement.Severity.Normal, $"{indent}Reporting as: {(report.AsCSV.IsSet ? "CSV" : "Plain text")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}Report is built:");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.NameRegex.IsSet ? $"With a name Regex '{report.NameRegex.Value}'" : "With all names")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.AddressRegex.IsSet ? $"With an address Regex '{report.AddressRegex.Value}'" : "With all addresses")}");
      // The description regex is mentioned only when it is set, and the text says whether the
      // description column is also shown.
      if (report.DescriptionRegex.IsSet)
        {
        if (report.ColumnSelect.Value.Description)
          {
          messages.Add(MsgElement.Severity.Normal, $"{indent}  With a description Regex '{report.DescriptionRegex.Value}', and descriptions are displayed");
          }
        else
          {
          messages.Add(MsgElement.Severity.Normal, $"{indent}  With a description Regex '{report.DescriptionRegex.Value}', but descriptions not displayed");
          }
        }
      StringBuilder stb = new StringBuilder();
      // Builds a text form of the access alternatives for the summary; two criteria come out as
      // "A/B", where each part is that criterion's Dump1(false) text.
      if (report.AccessCriteriaList.IsSet)
        {
        // The alternatives are joined with "/".
        bool appended = false;
        foreach(AccessCriteriaOpt criteria in report.AccessCriteriaList.Value)
          {
          stb.AppendFormat("{0}{1}", (appended ? "/" : ""), criteria.Dump1(false));
          appended = true;
          }
        }
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.AccessCriteriaList.IsSet ? $"With access criteria '{stb.ToString()}'" : "Without access criteria")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.MemoryCriteria.IsSet ? $"With memory criteria '{report.MemoryCriteria.Value.Dump(false)}'" : "Without memory criteria")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.TypeCriteria.IsSet ? $"With type criteria '{report.TypeCriteria.Value.Dump(false)}'" : "Without type criteria")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {(report.SortCriteria.IsSet ? $"With sort criteria '{report.SortCriteria.Value.Dump(false)}'" : "Without sort criteria")}");
      messages.Add(MsgElement.Severity.Normal, $"{indent}  {$"Selected columns '{report.ColumnSelect.Value.Dump(false)}'"}");
      // Everything in this block goes only to the plain-text form, so a CSV report holds nothing
      // but its heading row and data rows.
      if (! report.AsCSV.IsSet)
        {
        int pos = 0;
        Separators.GenericSection(flag, Separators.Type.Group, pos, 2, $"Variables Report, created at {DateTime.Now}", true);
        if (report.ExplainList.IsSet)
          {
          ExplainList(2, flag, true, report.ColumnSelect.Value);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal);
          }
        Separators.GenericSection(flag, Separators.Type.Section, pos + 2, 2, "Report Parameters", true);
        if (files.HasFiles)
          {
          Separators.GenericSection(flag, Separators.Type.SubSection, pos + 4, 2, "Source Files", true);
          }
        // Collects the tags of the source groups that will be printed, so every group can be
        // padded to the same width.
        List<string> tags = new List<string>();
        if (files.Code != null && files.Code.HasFiles) tags.Add(files.Code.Tag);
        if (files.Hardware != null && files.Hardware.HasFiles) tags.Add(files.Hardware.Tag);
        if (files.EGD != null && files.EGD.HasFiles) tags.Add(files.EGD.Tag);
        if (files.BlockInterface != null && files.BlockInterface.HasFiles) tags.Add(files.BlockInterface.Tag);
        if (files.Preload != null && files.Preload.HasFiles) tags.Add(files.Preload.Tag);
        if (files.Force != null && files.Force.HasFiles) tags.Add(files.Force.Tag);

        // Picks the longest tag, keeping the earlier one on a tie; with no groups it yields "" and
        // the width is 0.
        string longestTag = tags.Aggregate("", (max, cur) => max.Length > cur.Length ? max : cur);
        int longest = longestTag.Length;

        if (files.Code != null && files.Code.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.Code));
        if (files.Hardware != null && files.Hardware.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.Hardware));
        if (files.EGD != null && files.EGD.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.EGD));
        if (files.BlockInterface != null && files.BlockInterface.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.BlockInterface));
        if (files.Preload != null && files.Preload.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.Preload));
        if (files.Force != null && files.Force.HasFiles) MsgList.Write(flag, MsgElement.Severity.Normal, FileHelper(pos + 6, longest, files.Force));

        Separators.GenericSection(flag, Separators.Type.SubSection, pos + 4, 2, "Filter Parameters", true);
        if (report.NameRegex.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Name Regex", report.NameRegex.ShortName, report.NameRegex.Value));
          }

        if (report.AddressRegex.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Address Regex", report.AddressRegex.ShortName, report.AddressRegex.Value));
          }

        if (report.DescriptionRegex.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Comment Regex", report.DescriptionRegex.ShortName, report.DescriptionRegex.Value));
          }


        if (report.AccessCriteriaList.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Access Criteria", report.AccessCriteriaList.ShortName, report.AccessCriteriaList.Input));
          // Lines each alternative up under the details column of the line above. The 15 columns
          // here plus the 3-character prefix ("   " or "or ") equal the 18-column tag field in
          // CriteriaHelper.
          string spaces1 = new string(' ', pos + 6 + 15 + ArgBase.MarkerShort.Length + report.AccessCriteriaList.ShortName.Length + 1);
          bool first = true;
          foreach (AccessCriteriaOpt criteria in report.AccessCriteriaList.Value)
            {
            string prefix = first ? "   " : "or ";
            MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}{1}{2} {3}", spaces1, prefix, criteria.Dump1(false), criteria.Dump1(true));
            first = false;
            }
          }

        if (report.MemoryCriteria.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Memory Criteria", report.MemoryCriteria.ShortName, report.MemoryCriteria.Input));
          }

        if (report.TypeCriteria.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Type Criteria", report.TypeCriteria.ShortName, report.TypeCriteria.Input));
          }

        // When no filter of any kind is set, a note says that every variable is included.
        if (!report.AccessCriteriaList.IsSet && !report.MemoryCriteria.IsSet && !report.TypeCriteria.IsSet && !report.NameRegex.IsSet && !report.AddressRegex.IsSet && !report.DescriptionRegex.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}(Default to All variables)", new string(' ', pos + 6));
          }

        Separators.GenericSection(flag, Separators.Type.Section, pos + 4, 2, "Sort Order", true);
        if (report.SortCriteria.IsSet)
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 4, "Sort Criteria", report.SortCriteria.ShortName, $"{report.SortCriteria.Value.Dump(false)}   ({report.SortCriteria.Value.Dump(true)})"));
          }
        else
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, "{0}(Default to By Name)", new string(' ', pos + 6));
          }

        Separators.GenericSection(flag, Separators.Type.Section, pos + 4, 2, "Other", true);
        MsgList.WriteLine(flag, MsgElement.Severity.Normal, null, CriteriaHelper(pos + 6, "Selected Columns", report.ColumnSelect.ShortName, $"{report.ColumnSelect.Value.Dump(false)}   ({report.ColumnSelect.Value.Dump(true)})" ));

        MsgList.WriteLine(flag, MsgElement.Severity.Normal);

        Separators.GenericSection(flag, Separators.Type.Group, pos, 2, $"{new string(' ', 20)}Report Data{new string(' ', 20)}", true);
        }
      List<Variable> allFound = new List<Variable>();

      // The regexes ignore case and are applied with IsMatch, so a pattern can match anywhere in
      // the text unless it is anchored.
      Regex nameRegex = report.NameRegex.IsSet ? new Regex(report.NameRegex.Value, RegexOptions.IgnoreCase) : null;
      Regex addressRegex = report.AddressRegex.IsSet ? new Regex(report.AddressRegex.Value, RegexOptions.IgnoreCase) : null;
      Regex commentRegex = report.DescriptionRegex.IsSet ? new Regex(report.DescriptionRegex.Value, RegexOptions.IgnoreCase) : null;
      // Without access criteria the list holds a single null, so the selection loop still runs
      // once and the null entry turns off access filtering.
      List<AccessCriteriaOpt> accessList = null;
      if (report.AccessCriteriaList.IsSet)
        {
        accessList = report.AccessCriteriaList.Value;
        }
      else
        {
        accessList = new List<AccessCriteriaOpt>();
        accessList.Add(null);
        }
      MemoryCriteriaOpt memoryCriteria = report.MemoryCriteria.IsSet ? report.MemoryCriteria.Value : null;
      TypeCriteriaOpt typeCriteria = report.TypeCriteria.IsSet ? report.TypeCriteria.Value : null;
      string tempDisplay = null;
      // Each access criterion runs its own query and the results are merged, so the alternatives
      // act as an OR; the memory, type and regex filters are ANDed with every one of them.
      foreach (AccessCriteriaOpt access in accessList)
        {
        // Memory and type criteria OR together whichever categories they select, so if a criterion
        // is set but selects no category, nothing matches. An access criterion needs all seven
        // flags to pass Criteria.
        IEnumerable<Variable> selected = data.Variables.Values.Where(sel =>
             (memoryCriteria == null ? true :
              (memoryCriteria.SelectInputs && sel.Address.IsInput)
           || (memoryCriteria.SelectOutputs && sel.Address.IsOutput)
           || (memoryCriteria.SelectMemory && sel.Address.IsMemory)
           || (memoryCriteria.SelectGlobal && sel.Address.IsGlobal)
           || (memoryCriteria.SelectSystem && sel.Address.IsSystem)
           || (memoryCriteria.SelectChained && sel.Address.IsChained)
             )
          && (access == null ? true :
                Criteria(access.InputScan, sel.Access.IsInputScan)
             && Criteria(access.OutputScan, sel.Access.IsOutputScan)
             && Criteria(access.Read, sel.Access.IsRead)
             && Criteria(access.ComputedRead, sel.Access.IsComputedRead)
             && Criteria(access.Write, sel.Access.IsWrite)
             && Criteria(access.ComputedWrite, sel.Access.IsComputedWrite)
             && Criteria(access.Block, sel.Access.IsBlock)
             )
          && ((typeCriteria == null) ? true :
                (typeCriteria.SelectGlobals && sel.IsClassGlobal)
             || (typeCriteria.SelectInputs && sel.IsClassInput)
             || (typeCriteria.SelectInputsOutputs && sel.IsClassInputOutput)
             || (typeCriteria.SelectMembers && sel.IsClassMember)
             || (typeCriteria.SelectLocals && sel.IsClassLocal)
             || (typeCriteria.SelectOutputs && sel.IsClassOutput)
             || (typeCriteria.SelectUnknowns && sel.IsClassUnknown)
             )
          && (nameRegex == null || nameRegex.IsMatch(sel.Name.Value))
          && (addressRegex == null || (sel.Address != null && (tempDisplay = sel.Address.Display) != null && addressRegex.IsMatch(tempDisplay)))
          && (commentRegex == null || commentRegex.IsMatch(sel.Comment))
              );

        foreach (Variable sel in selected)
        {
        // The query is evaluated here, and Contains drops variables already found by an earlier
        // access alternative. Order of first discovery is kept, so the first alternative's matches
        // come first before sorting.
        if (!allFound.Contains(sel))
          {
          allFound.Add(sel);
          }
        }
        }
      // The sort is built as a chain of LINQ stages kept in two arrays. enumerableSort holds the
      // unsorted start, orderedSort holds each OrderBy/ThenBy step, and the Used counters index
      // the latest entry of each.
      const int SortArraySize = 20;
      IEnumerable<Variable>[] enumerableSort = new IEnumerable<Variable>[SortArraySize];
      int enumSortUsed = -1;
      IOrderedEnumerable<Variable>[] orderedSort  = new IOrderedEnumerable<Variable>[SortArraySize];
      int orderedSortUsed = -1;
      // Records whether the newest stage is still unsorted, so the first key uses OrderBy, or
      // already ordered, so later keys use ThenBy.
      VarArrayInUse inUse = VarArrayInUse.none;
      enumerableSort[++enumSortUsed] = allFound.Select(varr => varr);
      inUse = VarArrayInUse.enumerable;

      SortCriteriaOpt sortCriteria = null;
      if (report.SortCriteria.IsSet)
        {
        sortCriteria = report.SortCriteria.Value;
        }
      else
        {
        // With no sort option, a default SortCriteriaOpt parsed from "N" is used; the plain-text
        // header calls this default by name.
        sortCriteria = new SortCriteriaOpt("N");
        }

      if (sortCriteria != null)
        {
        foreach (var sort in sortCriteria.Order)
          {
          int enumBase = enumSortUsed;
          int orderBase = orderedSortUsed;
          VarArrayInUse newStructure = VarArrayInUse.none;
          // A key is applied only while both counters are below SortArraySize - 3 (17). Once
          // either reaches that limit, the remaining keys are skipped and the stage last built is
          // used as it is.
          if (enumSortUsed < SortArraySize - 3 && orderedSortUsed < SortArraySize - 3)
            {
            switch (sort)
              {
              // Address sorting takes two ordered stages: numeric addresses come first, because
              // OrderByDescending on a bool puts true before false, and then Address.Value is
              // sorted in the requested direction within each group.
              case var res when res == SortCriteriaOpt.SortTypes.AddressAsc || res == SortCriteriaOpt.SortTypes.AddressDesc:
                {
                bool ascending = sort == SortCriteriaOpt.SortTypes.AddressAsc;
                switch (inUse)
                  {
                  case VarArrayInUse.enumerable:
                    {
                    orderedSort[++orderedSortUsed] = enumerableSort[enumBase].OrderByDescending(o => o.Address.IsNumeric);
                    orderBase = orderedSortUsed;
                    orderedSort[++orderedSortUsed] = ascending ? orderedSort[orderBase].ThenBy(o => o.Address.Value) : orderedSort[orderBase].ThenByDescending(o => o.Address.Value);
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  case VarArrayInUse.ordered:
                    {
                    // orderBase still points at the previous ordered stage here, so the numeric
                    // grouping is added as a further ThenBy on that stage.
                    orderedSort[++orderedSortUsed] = orderedSort[orderBase].ThenByDescending(o => o.Address.IsNumeric);
                    orderBase = orderedSortUsed;
                    orderedSort[++orderedSortUsed] = ascending ? orderedSort[orderBase].ThenBy(o => o.Address.Value) : orderedSort[orderBase].ThenByDescending(o => o.Address.Value);
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  }
                break;
                }

              case var res when res == SortCriteriaOpt.SortTypes.DataTypeAsc || res == SortCriteriaOpt.SortTypes.DataTypeDesc:
                {
                bool ascending = sort == SortCriteriaOpt.SortTypes.DataTypeAsc;
                switch (inUse)
                  {
                  case VarArrayInUse.enumerable:
                    {
                    orderedSort[++orderedSortUsed] = (ascending ? enumerableSort[enumBase].OrderBy(o => o.DataType.BaseType) : enumerableSort[enumBase].OrderByDescending(o => o.DataType.BaseType));
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  case VarArrayInUse.ordered:
                    {
                    orderedSort[++orderedSortUsed] = ascending ? orderedSort[orderBase].ThenBy(o => o.DataType.BaseType) : orderedSort[orderBase].ThenByDescending(o => o.DataType.BaseType);
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  }
                break;
                }

              case var res when res == SortCriteriaOpt.SortTypes.NameAsc || res == SortCriteriaOpt.SortTypes.NameDesc:
                {
                bool ascending = sort == SortCriteriaOpt.SortTypes.NameAsc;
                switch (inUse)
                  {
                  case VarArrayInUse.enumerable:
                    {
                    orderedSort[++orderedSortUsed] = ascending ? enumerableSort[enumBase].OrderBy(o => o.NameToSort) : enumerableSort[enumBase].OrderByDescending(o => o.NameToSort);
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  case VarArrayInUse.ordered:
                    {
                    orderedSort[++orderedSortUsed] = ascending ? orderedSort[orderBase].ThenBy(o => o.NameToSort) : orderedSort[orderBase].ThenByDescending(o => o.NameToSort);
                    newStructure = VarArrayInUse.ordered;
                    break;
                    }
                  }
                break;
                }

              // A key type that matches no case leaves newStructure as none. From then on no inner
              // switch matches, no later key is applied, and chosenSort stays null, which ends in
              // the error branch below.
              default:
                break;

              }
            // Only keys that passed the size check change inUse; a skipped key leaves it as it
            // was.
            inUse = newStructure;
            }
          }
        }

      // Takes the newest stage of whichever kind is in use. The result is still lazy, so the
      // filtering and sorting work runs each time it is enumerated.
      IEnumerable<Variable> chosenSort = null;
      if (inUse == VarArrayInUse.enumerable)
        {
        chosenSort = enumerableSort[enumSortUsed].Select(varr => varr);
        }
      else if (inUse == VarArrayInUse.ordered)
        {
        chosenSort = orderedSort[orderedSortUsed].Select(varr => varr);
        }

      if (chosenSort != null)
        {
        ColumnWidths widths = new ColumnWidths();

        if (!report.AsCSV.IsSet)
          {
          // Measuring the widths enumerates the sorted sequence once and the row loop enumerates
          // it again. The requested widths are applied after the measured ones, and CSV output
          // gets neither.
          widths.SetWidths(chosenSort);
          widths.RequestedWidths(report.ColumnWidth.Value.Name, report.ColumnWidth.Value.DataType, report.ColumnWidth.Value.Address, report.ColumnWidth.Value.Description);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, Variable.TextHeadings(report.ColumnSelect.Value, widths));
          }
        else
          {
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, Variable.CSVHeadings(report.ColumnSelect.Value));
          }
        // Counts the rows written, for the plain-text summary.
        int i = 0;
        foreach (Variable sel in chosenSort)
          {
          ++i;

          // The same ColumnWidths object is passed for CSV as well, where it was never sized.
          string line = sel.Dump(report.AsCSV.IsSet, report.ColumnSelect.Value, widths);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, line);
          }
        if (!report.AsCSV.IsSet)
          {
          // Gives "No variables", "1 variable" or, for example, "5 variables" matched the
          // selection criteria; the same line is also added to the message list.
          string summary = $"{(i > 0 ? Convert.ToString(i) : "No")} variable{(i == 1 ? "" : "s")} matched the selection criteria";
          MsgList.WriteLine(flag, MsgElement.Severity.Normal);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal, summary);
          MsgList.WriteLine(flag, MsgElement.Severity.Normal);

          messages.Add(MsgElement.Severity.Normal, $"{indent}{summary}");
          }
        }
      else
        {
        // Reached only when inUse ended as none, which happens when an unknown sort key was met.
        messages.Add(MsgElement.Severity.Error, CodeTag, "In Generating reports, Failed to generate a report result for an unknown reason");
        return false;
        }
      return true;
      }

    /// <summary>
    /// Marks which array holds the newest sort stage; none means no usable stage.
    /// </summary>
    private enum VarArrayInUse { enumerable = 0, ordered = 1, none = 2 };

    }
  }
