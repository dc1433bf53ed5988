/*
 * Contract for an object that runs its own undo and redo and reports whether each is currently
 * allowed.
 */
namespace Quaratia.Legacy.Version3_1.Editors
{
    internal interface IHandlesOwnUndo
    {
        bool AllowUndo { get; }

        bool AllowRedo { get;}

        void Undo();

        void Redo();
 }
}
