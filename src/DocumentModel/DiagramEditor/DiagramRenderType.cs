/*
 * Lists the two ways a diagram can be rendered: as graphics or as HTML.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor
{
    internal enum DiagramRenderType
    {
        Graphics,
        Html,
    }
}
