namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    #region TreeMapNodeEventHandler
    /// <summary>
    /// Represents the method that will handle a NodeModified event.
    /// </summary>
    internal delegate void TreeMapNodeEventHandler(object sender, TreeMapNodeEventArgs e);
    #endregion

}
