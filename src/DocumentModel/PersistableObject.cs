using System;

using System.Collections;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    /// <summary>
    /// This PersistableObject class serves as the base for all objects that are able to be persisted to disk.
    /// </summary>
    internal abstract class PersistableObject
    {
        #region Static Methods

        /// <summary>
        /// The registry maps a document's UniqueIdentifier to a Hashtable of object id to
        /// WeakReference, so registration never keeps an object alive. It is static and shared by
        /// every document in the process.
        /// </summary>
        private static Hashtable _DocumentTable = new Hashtable();

        /// <summary>
        /// Creates the per-document table on first use, so a lookup for an unknown or cleared
        /// document yields an empty table rather than null.
        /// </summary>
        private static Hashtable GetObjectTable(PersistableDocument doc)
        {
            Hashtable ht = _DocumentTable[doc.UniqueIdentifier] as Hashtable;
            if (ht == null)
            {
                ht = new Hashtable();
                _DocumentTable[doc.UniqueIdentifier] = ht;
            }
            return ht;
        }

        public static void ClearObjects(PersistableDocument doc)
        {
            // Stores null rather than removing the key; the next GetObjectTable call treats null
            // as missing and starts a fresh, empty table.
            _DocumentTable[doc.UniqueIdentifier] = null;
        }
        public static void ClearAllObjects()
        {
            _DocumentTable.Clear();
        }

        public static PersistableObject GetObject(PersistableDocument doc, Guid id)
        {
            Hashtable ht = PersistableObject.GetObjectTable(doc);
            // The table only ever holds WeakReference values, so the cast cannot fail on entries
            // written by this class.
            WeakReference wr = (WeakReference)ht[id];
            if (wr == null)
                return null;

            // IsAlive and Target are read separately; if a collection runs between the two reads,
            // Target can already be null and null is returned.
            if (wr.IsAlive)
            {
                return (PersistableObject)wr.Target;
            }
            else
            {
                // A dead entry is pruned lazily here, on lookup; GetObjects skips dead entries
                // without removing them.
                ht.Remove(id);
                return null;
            }
        }


        public static PersistableObject[] GetObjects(PersistableDocument doc)
        {
            Hashtable ht = PersistableObject.GetObjectTable(doc);
            ArrayList al = new ArrayList();
            foreach (WeakReference wr in ht.Values)
            {
                // The target is read once, so one that dies meanwhile is left out, not added as null.
                object target = wr.Target;
                if (target != null)
                    al.Add(target);
            }
            return (PersistableObject[])al.ToArray(typeof(PersistableObject));
        }
        #endregion

        #region Abstract Methods & Properties

        /// <summary>
        /// This method is responsible for reading off the state of this PersistableObject and storing it into the associated DocumentPersistenceContext.ObjectPersistenceContext object.
        /// </summary>
        public abstract void CommitObjectData();
        /// <summary>
        /// This method is responsible for reading off the state associated with this PersistableObject from the associated DocumentPersistenceContext.ObjectPersistenceContext object and reconstituting it.
        /// </summary>
        public abstract void LoadObjectData();
        /// <summary>
        /// This property returns the name of the class, or of the class being used to save this object's state.
        /// </summary>
        public abstract string TypeName { get;}

        #endregion

        #region Public Events

        /// <summary>
        /// This event is raised when the Associate method is called.
        /// </summary>
        public event EventHandler ContextAssociated;
        /// <summary>
        /// This event is raised when the Dissociate method is called.
        /// </summary>
        public event EventHandler ContextDissociated;

        /// <summary>
        /// Called to raise the ContextAssociated event.
        /// </summary>
        /// <param name="e">Not used.</param>
	    protected virtual void OnContextAssociated(EventArgs e)
	    {
		    if (ContextAssociated != null)
			    ContextAssociated(this, e);
	    }

        /// <summary>
        /// Called to raise the ContextDissociated event.
        /// </summary>
        /// <param name="e">Not used.</param>
        protected virtual void OnContextDissociated(EventArgs e)
        {
            if (ContextDissociated != null)
                ContextDissociated(this, e);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a PersistableObject with a the new, unique, auto-generated ID.
        /// </summary>
        /// <param name="doc">The containing PersistableDocument for this PersistableObject.</param>
        protected PersistableObject(PersistableDocument doc)
            : this(doc, Guid.NewGuid()) { }

        /// <summary>
        /// Creates a PersistableObject with a specific unique identifier.
        /// </summary>
        /// <param name="doc">The containing PersistableDocument for this PersistableObject.</param>
        /// <param name="id">A unique identifier which is to be assigned to this PersistableObject. This ID must not be Guid.Empty.</param>
        /// <exception cref="System.InvalidOperationException">Either the parameter id is invalid or the parameter doc is null and this is not an instance of PersistableDocument.</exception>
        protected PersistableObject(PersistableDocument doc, Guid id)
        {
            // Guid.Empty is refused because the id is the registry key and the basis of Equals and
            // GetHashCode.
            if (id == Guid.Empty)
                throw new InvalidOperationException("Guids must not be empty");
            if (doc == null)
            {
                // A document is its own containing document, so its own registration lands in the
                // table keyed by its own UniqueIdentifier.
                if (this is PersistableDocument)
                    doc = (PersistableDocument)this;
                else
                    throw new InvalidOperationException("The containing document can only be null if the object is a document.");
            }
            _ContainingDocument = doc;
            // Registering from the base constructor happens before any derived constructor body
            // runs, so the object is in the registry while it is still only partly built.
            SetUniqueId(id);
        }

        /// <summary>
        /// Changes the unique id of the object.
        /// </summary>
        /// <param name="id">The new unique identifier to be used for this object.</param>
        protected virtual void SetUniqueIdentifier(Guid id)
        {
            // Only changes the field; the registry still lists the object under its old id.
            // ResetUniqueId updates both.
            this._UniqueIdentifier = id;
        }
        #endregion

        #region Public Methods & Properties



        /// <summary>
        /// Gets the unique identifier given to this particular Persistable object.
        /// </summary>
        public virtual Guid UniqueIdentifier
        {
            get { return _UniqueIdentifier; }
        }

        /// <summary>
        /// Gets the unique identifier given to this particular Persistable object formatted in a way so it can be used with JavaScript.
        /// </summary>
        public virtual string UniqueIdentifierForScript
        {
            // Keeps the leading "u" and strips the dashes from the default Guid format, e.g.
            // 0f8fad5b-d9cb-469f-a165-70867728950e becomes u0f8fad5bd9cb469fa16570867728950e.
            get { return "u" + this._UniqueIdentifier.ToString().Replace("-", ""); }
        }

        /// <summary>
        /// Equality is by UniqueIdentifier alone, so two instances with the same id compare equal
        /// even when they belong to different documents.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null)
                return false;
            if (!(o is PersistableObject))
                return false;
            return (((PersistableObject)o).UniqueIdentifier.Equals(this.UniqueIdentifier));
        }

        public static bool operator ==(PersistableObject d1, PersistableObject d2)
        {
            // Exactly one side null gives false; both null falls through to ReferenceEquals below
            // and gives true, so d1.Equals is only reached with both non-null.
            if (object.ReferenceEquals(d1, null) && !object.ReferenceEquals(d2, null)
                || !object.ReferenceEquals(d1, null) && object.ReferenceEquals(d2, null))
                return false;
            if (object.ReferenceEquals(d1, d2))
                return true;
            return d1.Equals(d2);
        }

        public static bool operator !=(PersistableObject d1, PersistableObject d2)
        {
            return !(d1 == d2);
        }

        /// <summary>
        /// Must stay consistent with Equals: both are based only on UniqueIdentifier.
        /// </summary>
        public override int GetHashCode()
        {
            return this.UniqueIdentifier.GetHashCode();
        }
        #endregion

        #region Module Methods

        /// <summary>
        /// Returns the hashtable associated with this PersistableObject object's containing document.
        /// </summary>
        private Hashtable GetObjectTable()
        {
            return GetObjectTable(this.ContainingDocument);
        }

        /// <summary>
        /// This is called by the constructor to initialize our id and to associate the document's ids with this object.
        /// </summary>
        /// <param name="id">The unique id for this object</param>
        private void SetUniqueId(Guid id)
        {
            _UniqueIdentifier = id;
            Hashtable ht = this.GetObjectTable();
            WeakReference wr = new WeakReference(this);
            ht[id] = wr;
        }

        /// <summary>
        /// This method is called by subclasses to give this object a new unique id and register it under that id in the containing document's id mapping.
        /// </summary>
        protected void ResetUniqueId()
        {
            Hashtable ht = this.GetObjectTable();
            WeakReference old = ht[this._UniqueIdentifier] as WeakReference;
            // The old entry is removed only when it still points at this instance, so an entry
            // that another object holds under the same id is left alone.
            if (old != null && object.ReferenceEquals(old.Target, this))
                ht.Remove(this._UniqueIdentifier);
            SetUniqueId(Guid.NewGuid());
        }
        #endregion

        #region Protected Members

        /// <summary>
        /// Returns a copy of this PersistableObject where the value of the ContainingDocument property is the passed value
        /// </summary>
        /// <param name="newDoc">The new value of the ContainingDocument property in the new object.</param>
        /// <returns>A copy of this PersistableObject.</returns>
        protected PersistableObject CopyToDocument(PersistableDocument newDoc)
        {
            // MemberwiseClone is shallow: reference fields, including _AssociatedContext and the
            // event handler lists, are shared with the source until reassigned.
            PersistableObject obj = (PersistableObject)this.MemberwiseClone();
            obj._ContainingDocument = newDoc;
            // The clone gets a fresh id and is registered under newDoc; the source keeps its id
            // and registration.
            obj.SetUniqueId(Guid.NewGuid());
            return obj;
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets the document that this object belongs to.
        /// </summary>
        public PersistableDocument ContainingDocument
        {
            get { return _ContainingDocument; }
        }

        #region public Quaratia.Legacy.Version3_1.DocumentModel.Saving.DocumentPersistenceContext.ObjectPersistenceContext AssociatedContext

        /// <summary>
        /// Associates an object persistence context with this PersistableObject.
        /// </summary>
        /// <param name="ctx">The ObjectPersistenceContext with which this PersistableObject is to associate itself.</param>
        public virtual void Associate(Quaratia.Legacy.Version3_1.DocumentModel.Saving.DocumentPersistenceContext.ObjectPersistenceContext ctx)
        {
            this._AssociatedContext = ctx;
            OnContextAssociated(EventArgs.Empty);
        }

        /// <summary>
        /// Dissociates the object persistence context associated with this PersistableObject.
        /// </summary>
        /// <remarks>
        /// The object persistence context ObjectPersistenceContext object is set to null.
        /// </remarks>
        public virtual void Dissociate()
        {
            this._AssociatedContext = null;
            OnContextDissociated(EventArgs.Empty);
        }

        /// <summary>
        /// Gets the ObjectPersistenceContext associated with this PersistableObject.
        /// </summary>
        public Quaratia.Legacy.Version3_1.DocumentModel.Saving.DocumentPersistenceContext.ObjectPersistenceContext AssociatedContext
        {
            get { return _AssociatedContext; }
        }
        #endregion


        public virtual string PropertyIdentifier { get { return this.TypeName; } }


        #endregion

        #region Private Fields

        /// <summary>
        /// This is the PersistableDocument which contains this PersistableObject.
        /// </summary>
        PersistableDocument _ContainingDocument;

        /// <summary>
        /// This is the ObjectPersistenceContext object corresponding to this PersistableObject.
        /// </summary>
        Quaratia.Legacy.Version3_1.DocumentModel.Saving.DocumentPersistenceContext.ObjectPersistenceContext _AssociatedContext;

        /// <summary>
        /// This is the unique identifier for this object.
        /// </summary>
        Guid _UniqueIdentifier;
        #endregion
    }
}
