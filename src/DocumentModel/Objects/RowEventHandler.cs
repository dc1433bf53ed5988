/*
 * Declares the handler signature for row events, which receive RowEventArgs.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal delegate void RowEventHandler(object sender, RowEventArgs e);
}
