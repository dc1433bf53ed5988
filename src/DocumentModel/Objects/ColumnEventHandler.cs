/*
 * Declares the handler signature for column events, which receive ColumnEventArgs.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal delegate void ColumnEventHandler(object sender, ColumnEventArgs e);
}
