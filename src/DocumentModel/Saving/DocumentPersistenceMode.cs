/*
 * Names how a document is persisted: static, dynamic, or save and close.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    internal enum DocumentPersistenceMode
    {
        Static,
        Dynamic,
        SaveAndClose,
    }
}
