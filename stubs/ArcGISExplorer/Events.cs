/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Application.Events namespace. The add-in
 * only imports the namespace and uses none of its types; a namespace exists in an assembly only
 * through a type, so this one holds a single empty internal class.
 */
namespace ESRI.ArcGISExplorer.Application.Events
{
    /// <summary>
    /// Keeps the namespace in the assembly; not used.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
