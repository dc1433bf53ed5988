namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    /// <summary>
    /// Marks a diagram object as public; DiagramObject.Ispublic tests for it.
    /// </summary>
    internal interface IpublicDiagramObject
    {
    }
}
