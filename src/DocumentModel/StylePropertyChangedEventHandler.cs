namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    #region StylePropertyChangedEventHandler
    /// <summary>
    /// Represents the method that will handle a StylePropertyChanged event.
    /// </summary>
    internal delegate void StylePropertyChangedEventHandler(object sender, StylePropertyChangedEventArgs e);
    #endregion
}
