namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    #region StyleEventHandler
    /// <summary>
    /// Represents the method that will handle a StyleModified event.
    /// </summary>
    internal delegate void StyleEventHandler(object sender, StyleEventArgs e);
    #endregion
}
