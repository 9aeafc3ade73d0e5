/*
 * Shared regex: fieldName captures text after the first dot, e.g. "Blk.Sub.X" gives "Sub.X".
 */
namespace Lanvonor.Utility
{

using System.Text.RegularExpressions;


internal class Regexes
{
    public static Regex FieldSelect = new Regex(@"^[^\.]+\.(?<fieldName>.+)$", 
            RegexOptions.IgnoreCase);
}
}
