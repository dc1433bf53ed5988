/*
 * Declares the handler signature for document edit events, which receive DocumentEditEventArgs.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
    internal delegate void DocumentEditEventHandler(object sender, DocumentEditEventArgs e);
}
