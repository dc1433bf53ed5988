/*
 * Declares the handler signature for library element events, which receive ElementEventArgs.
 */
namespace Quaratia.Legacy.Version3_1.Libraries
{
    internal delegate void ElementEventHandler(object sender, ElementEventArgs e);
}
