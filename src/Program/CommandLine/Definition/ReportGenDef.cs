using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

using Lanvonor.Program.CommandLine.Processing;
using Lanvonor.Program.Licensing;
using Lanvonor.Reporting.Access;
using Lanvonor.Utility;

namespace Lanvonor.Program.CommandLine.Definition
{
	internal class ReportGenDef : DefBase
	{
		public ArgBool		ReportVars					{ get; set; }							// Account Required
		public ArgString	ReportDir					{ get; set; }							// Account Optional

		public ArgString	ReportDefFile				{ get; set; }							// Account Optional
		
		public ReportGenDef()
		{
			Title = "Variable Access Report Generation Arguments\n";
			ReportVars = new ArgBool()					{ ShortName = "rV", LongName = "Report-Vars", Description = "Required to report on variables. If not present the source files only get processed", ReqMinFunc = Licensed.Functionality.Trial  };
			ReportDir = new ArgString()					{ ShortName = "rD", LongName = "Report-Dir", Description = "Base directory for all reports", Expanded = "(Only used when Report Filename has also been specified)|", ParameterName = "ReportDir", ReqMinFunc = Licensed.Functionality.Standard };

			ReportDefFile = new ArgString()				{ ShortName = "rP", LongName = "Report-Param-File", Description = "List of report parameter definitions in plain text file (one per line)", Expanded = string.Empty, ParameterName = "ReportParamFile", ReqMinFunc = Licensed.Functionality.Standard };
			
			Options.Add(ReportVars);
			Options.Add(ReportDir);
			Options.Add(ReportDefFile);
		}

		/// <summary>
		/// Each non-empty line is parsed as its own command line against a ReportParamDef. Problems
		/// are reported into progArgs. Returns null if the option is unset, the file is missing or
		/// unreadable, or no line holds a definition.
		/// </summary>
		public List<ReportParamDef> ProcessReportDefFile(ArgProcessing progArgs)
		{
																											// File name wasn't declared, but was expected
			if (!ReportDefFile.IsSet)
			{
				progArgs.AddMessage(String.Format("{0}{1} <{2}>  Was not set, but was expected", ArgBase.MarkerShort, ReportDefFile.ShortName, ReportDefFile.ParameterName));
				return null;
			}
																											// Make sure the file exists
			if (!File.Exists(ReportDefFile.Value))
			{
				progArgs.AddMessage(String.Format("{0}{1} {2}  File was not found", ArgBase.MarkerShort, ReportDefFile.ShortName, ReportDefFile.Value));
				return null;
			}
																											// Read each line in the file (into our own list, as we'll scan it a couple of times)
			List<string> lines = new List<string>();
			string line;
			try
			{
				using (StreamReader sr = new StreamReader(ReportDefFile.Value))
				{
					while ((line = sr.ReadLine()) != null)
					{
						lines.Add(line);
					}
					sr.Close();
				}
			}
			catch
			{
				progArgs.AddMessage(String.Format("{0}{1} {2}  Failed to read the file", ArgBase.MarkerShort, ReportDefFile.ShortName, ReportDefFile.Value));
				return null;
			}
																											// Found the file - read it line by line looking for parameters
			List<ReportParamDef> rpdList = new List<ReportParamDef>();
			int lineNum = 0;
			foreach (string fline in lines)
			{
				lineNum++;
																											// Any remainder is meant as a comment
				string rpdLine = Regex.Replace(fline, @"\/\/.*$|\#.*$|\/\*.*\*\/", string.Empty).Trim();
				if (rpdLine.Length != 0)																	// The line had stuff on it
				{
					// A null separator splits on any whitespace, and empty entries are dropped.
					List<string> rpdArgs = rpdLine.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).ToList();
					ReportParamDef rpd = new ReportParamDef();
					List<IArgOptions> optList = new List<IArgOptions>();
					optList.Add(rpd);
					// A fresh processor per line keeps one line's results apart from the next, and
					// checks the line's options against the program's own licence.
					// Messages are prefixed "file(line)", e.g. "defs.txt(3)".
					ArgProcessing rpdArgObj = new ArgProcessing(progArgs.Licensed, null, null, null, null, null, optList, null);
					rpdArgObj.ErrorPrefix = string.Format("{0}({1})", Path.GetFileName(ReportDefFile.Value), lineNum);
					rpdArgObj.Process(rpdArgs);
					if (!rpdArgObj.IsValid)
					{
						progArgs.AddMessage(rpdArgObj.Messages);
						progArgs.AddUnused(rpdArgObj.Unused);
					}
					// Added even when invalid, so callers must check progArgs.IsValid before using
					// the list.
					rpdList.Add(rpd);
				}
			}
			if (rpdList.Count == 0)
			{
				progArgs.AddMessage(String.Format("{0}{1} {2}  No report definitions were found in the file", ArgBase.MarkerShort, ReportDefFile.ShortName, ReportDefFile.Value));
				return null;
			}
			return rpdList;
		}
	}
}
