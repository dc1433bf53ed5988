namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
    /// <summary>
    /// a Saveable is an element that should be persisted as an element of a parent.  This class, and its derived classes,
    /// form a tree of Saveable objects.  Root-level Saveable objects have their own unique identifier in the document.
    /// </summary>
    internal abstract class Saveable
    {
        /// <summary>
        /// Shared by every Saveable of one document, and used to build new Scalar and
        /// ObjectReference elements.
        /// </summary>
        private DocumentPersistenceContext _DocumentContext;
        public Saveable(DocumentPersistenceContext ctx)
        {
            _DocumentContext = ctx;
        }

        public DocumentPersistenceContext DocumentContext
        {
            get
            {
                return _DocumentContext;
            }
        }
    }
}
