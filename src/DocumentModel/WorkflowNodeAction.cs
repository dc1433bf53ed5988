/*
 * Names where a new workflow node goes relative to another: as a sibling before or after, as a
 * child, or nowhere.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal enum WorkflowNodeAction
    {
        None,
        InsertSiblingBefore,
        InsertSiblingAfter,
        InsertChild,
    }
}
