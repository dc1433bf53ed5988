/*
 * Names the kinds of edit a diagram can undergo, covering shapes, grouping, stacking order, links,
 * annotations and templates.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
    internal enum DiagramEditAction
    {
        Delete,
        Move,
        Resize, 
        Add,
        Group,
        Ungroup,
        BringToFront,
        SendToBack,
        BringForward,
        SendBackward,
        AddLink,
        RemoveLink,
        AddAnnotation,
        RemoveAnnotation,
        SetTemplate,
    }
}
