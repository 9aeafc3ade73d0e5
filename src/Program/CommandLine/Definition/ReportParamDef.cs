/*
 * Declares the command-line options for the variable access report: regex filters on name, address
 * and description, memory, type and access criteria filters, sort order, column choice and widths,
 * CSV output, column explanations and an output file. The constructor builds each argument object
 * with its short and long switch, help text and lowest licensed functionality tier, then registers
 * them in Options. Expanded help is written as '|'-separated pieces, one per criterion letter.
 */
namespace Lanvonor.Program.CommandLine.Definition
{
    using System;
    using System.Collections.Generic;

    using Lanvonor.Program.CommandLine.Processing;
    using Lanvonor.Program.CommandLine.Definition.SpecialTypes;
    using Lanvonor.Extensions;
    using Lanvonor.Program.Licensing;


internal class ReportParamDef : DefBase
{
    public ArgAccessCriteriaList AccessCriteriaList { get; set; }
    public ArgString NameRegex { get; set; }
    public ArgString AddressRegex { get; set; }
    public ArgString DescriptionRegex { get; set; }
    public ArgMemoryCriteria MemoryCriteria { get; set; }
    public ArgTypeCriteria TypeCriteria { get; set; }
    public ArgSortCriteria SortCriteria { get; set; }
    public ArgColumnSelect ColumnSelect { get; set; }
    public ArgColumnWidth ColumnWidth { get; set; }
    public ArgBool AsCSV { get; set; }
    public ArgBool ExplainList { get; set; }
    public ArgString ReportFile { get; set; }


    /// <summary>
    /// Initializes a new instance of the <see cref="ReportParamDef"/> class.
    /// </summary>
    public ReportParamDef()
    {
        // Different filter kinds AND together, so a NameRegex plus MemoryCriteria "I" keeps only
        // input variables whose names match.
        Title = "Variable Access Report Parameter Arguments (note that all applied filter criteria types will be AND'ed together)" + "\n";

        // The three regex filters share the Standard tier, while options such as ExplainList and
        // ReportFile need only Trial.
        NameRegex = new ArgString()
        {
            ShortName = "fRN",
            LongName = "Filter-By-Name",
            Description = "Filter report by name Regex",
            ParameterName = "NameRegex",
            ReqMinFunc = Licensed.Functionality.Standard
        };

        // Per its help text, symbolic variables are excluded automatically, so only variables with
        // a real address can match this filter.
        AddressRegex = new ArgString()
        {
            ShortName = "fRA",
            LongName = "Filter-By-Address",
            Description = "Filter report by address Regex, (automatically excludes symbolic variables)",
            ParameterName = "AddressRegex",
            ReqMinFunc = Licensed.Functionality.Standard
        };

        DescriptionRegex = new ArgString()
        {
            ShortName = "fRD",
            LongName = "Filter-By-Description",
            Description = "Filter report by description Regex",
            ParameterName = "DescriptionRegex",
            Expanded = string.Empty,
            ReqMinFunc = Licensed.Functionality.Standard
        };

        // AsCSV and ExplainList set no ParameterName, unlike the string and criteria options.
        AsCSV = new ArgBool()
        {
            ShortName = "rC",
            LongName = "As-Csv",
            Description = "Generate reports in CSV format",
            ReqMinFunc = Licensed.Functionality.Standard
        };

        ExplainList = new ArgBool()
        {
            ShortName = "rE",
            LongName = "Explain-List",
            Description = "Explain the columns in the variable lists",
            ReqMinFunc = Licensed.Functionality.Trial
        };

        // Per its help text, a Report Base Directory, when given, is prepended, so "out.txt" ends
        // up inside that directory.
        ReportFile = new ArgString()
        {
            ShortName = "rF",
            LongName = "Report-File",
            Description = "Report Filename to save the report data to",
            Expanded = "(if the Report Base Directory is specified,| it will be prepended to the file name)",
            ParameterName = "ReportFile",
            ReqMinFunc = Licensed.Functionality.Trial
        };

        // Memory letters combine with OR, so "IO" selects variables that are inputs or outputs;
        // <Symbolic> variables count as memory here.
        MemoryCriteria = new ArgMemoryCriteria()
        {
            ShortName = "fM",
            LongName = "Filter-By-Memory",
            Description = "Filter report by variables that meet the memory criteria (IOMCGS)",
            Expanded = "(Multiple criteria will be OR'ed)|" +
                       "I - Input Variables: %I and %AI|" +
                       "O - Output Variables: %Q and %AQ|" +
                       "M - Memory Variables: %L, %M, %P, %R, %T, %W and <Symbolic>|" +
                       "C - Chained/Aliased to another variable|" +
                       "G - Global Variables: %G, %GA, %GB, %GC, %GD and %GE|" +
                       "S - System Variables: %S, %SA, %SB, %SC|",
            ParameterName = "MemoryCriteria",
            ReqMinFunc = Licensed.Functionality.Trial
        };

        // Type letters also OR together, e.g. "GL" keeps both global and local variables.
        TypeCriteria = new ArgTypeCriteria()
        {
            ShortName = "fT",
            LongName = "Filter-By-Type",
            Description = "Filter report by variables that meet the type criteria (IOXGLMU)",
            Expanded = "(Multiple criteria will be OR'ed)|" +
                       "I - Block Input Variables|" +
                       "O - Block Output Variables|" +
                       "X - Block Input/Output Variables|" +
                       "M - Block Member Variables|" +
                       "G - Global Variables|" +
                       "L - Local Variables|" +
                       "U - Unknown Variable Types|",
            ParameterName = "TypeCriteria",
            ReqMinFunc = Licensed.Functionality.Trial
        };

        // Each letter pair gives one field, lowercase for descending and uppercase for ascending;
        // "Na" sorts by name ascending, then by address descending within equal names.
        SortCriteria = new ArgSortCriteria()
        {
            ShortName = "rS",
            LongName = "Sort-Criteria",
            Description = "Sort report by order of (nNdDaA)",
            Expanded = "(Multiple criteria will be applied in order)|" +
                       "n - Name Descending|" +
                       "N - Name Ascending|" +
                       "d - Data Type Descending|" +
                       "D - Data Type Ascending|" +
                       "a - Address Descending|" +
                       "A - Address Ascending|",
            ParameterName = "SortCriteria",
            ReqMinFunc = Licensed.Functionality.Standard
        };
        
        // Omitting this option leaves the columns N, D, A, C and E; V and M appear only when asked
        // for.
        ColumnSelect = new ArgColumnSelect()
        {
            ShortName = "rCS",
            LongName = "Column-Select",
            Description = "Select columns included in the report (NDACVME)",
            Expanded = "(If not specified then it defaults to NDACE)|" +
                       "N - Name|" +
                       "D - Data Type|" +
                       "A - Address|" +
                       "V - Variable Definition|" +
                       "C - Access Criteria|" +
                       "M - Memory Group|" +
                       "E - Description|",
            ParameterName = "ColumnSelect",
            ReqMinFunc = Licensed.Functionality.Trial
        };
        
        // Only N, D, A and E widths can be set, and a width below a column's title length is
        // raised to it, per the help; "N48:D16" leaves A and E at their data-sized minimum.
        ColumnWidth = new ArgColumnWidth()
        {
            ShortName = "rCW",
            LongName = "Column-Width",
            Description = "Set the minimum width of non-CSV report columns (Nnn:Dnn:Ann:Enn)",
            Expanded = "(If not specified then a width defaults to| " +
                       "minimum required size for the data.|" +
                       "Columns cannot be smaller than their titles)|" +
                       "N - Name|" +
                       "D - Data Type|" +
                       "A - Address|" +
                       "E - Description|" +
                       "nn - Width of the column in characters|" +
                       "EG: N48:D16 sets Name to 48 and Data Type to 16 chars.| ",
            ParameterName = "ColumnWidth",
            ReqMinFunc = Licensed.Functionality.Trial
        };
        

        // Each lowercase letter negates its uppercase partner, letters within a group AND together
        // and '/'-separated groups OR together: "IW/R" keeps variables that are input-scanned and
        // written, or that are read.
        AccessCriteriaList = new ArgAccessCriteriaList()
        {
            ShortName = "fA",
            LongName = "Filter-By-Access",
            Description = "Filter report by variables that meet the access criteria (iIqQrRwWsSxXbB)",
            Expanded = "(Multiple criteria in a group will be AND'ed together)|" +
                       "(Multiple criteria groups of <Group1>/<Group2>...  are OR'ed together)|" +
                       "i - Is Not Input Scan|" +
                       "I - Is Input Scan|" +
                       "q - Is Not Output Scan|" +
                       "Q - Is Output Scan|" +
                       "r - Is Not Read|" +
                       "R - Is Read|" +
                       "w - Is Not Written|" +
                       "W - Is Written|" +
                       "s - Is Not Computed Read|" +
                       "S - Is Computed Read|" +
                       "x - Is Not Computed Write|" +
                       "X - Is Computed Write|" +
                       "b - Is Not Block Access|" +
                       "B - Is Block Access|",
            ParameterName = "AccessCriteria",
            ReqMinFunc = Licensed.Functionality.Standard
        };

        // Options are registered with the access filter first, ahead of the order the properties
        // are declared in; the other options follow in a fixed order.
        Options.Add(AccessCriteriaList);

        Options.Add(MemoryCriteria);
        Options.Add(NameRegex);
        Options.Add(AddressRegex);
        Options.Add(DescriptionRegex);
        Options.Add(TypeCriteria);
        Options.Add(SortCriteria);
        Options.Add(ColumnSelect);
        Options.Add(ColumnWidth);
        Options.Add(AsCSV);
        Options.Add(ExplainList);
        Options.Add(ReportFile);
    }
}
}
