namespace Lanvonor.Software.Xml.ProjectT.TypesT.DataTypeT.BaseTypeT
{
    /// <summary>
    /// Maps the baseType element of a dataType; no part of its content is read.
    /// </summary>
    public class BaseType
    {
    }
}
