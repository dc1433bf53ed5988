/*
 * Names the four edits a tree node can undergo: add, delete, move and rename.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
    internal enum TreeEditType
    {
        AddNode,
        DeleteNode,
        MoveNode,
        RenameNode,
    }
}
