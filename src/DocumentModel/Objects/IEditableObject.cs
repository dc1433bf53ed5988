/*
 * Contract for objects that report whether they can be edited and that hand a diagram editor an
 * editor object plus its EditMode.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal interface IEditableObject
    {
        bool CanEdit { get; }

        object GetEditor(IDiagramEditor diagEd, out EditMode mode);
    }
}
