namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    #region PropertyDeletedEventHandler
    /// <summary>
    /// Represents the method that will handle a PropertyDeleted event.
    /// </summary>
    internal delegate void PropertyDeletedEventHandler(object sender, PropertyDeletedEventArgs pdea);
    #endregion

}
