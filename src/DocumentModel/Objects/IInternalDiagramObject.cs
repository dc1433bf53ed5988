namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    /// <summary>
    /// Marks a diagram object as internal; DiagramObject.IsInternal tests for it.
    /// </summary>
    internal interface IInternalDiagramObject
    {
    }
}
