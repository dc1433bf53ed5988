/*
 * Converts a design document between its live object graph and a flat list of per-object keyed
 * dictionaries. Subclasses supply the storage medium through the abstract Save(contexts),
 * LoadObjectContexts and DocumentVersion. Save() builds one context per live object, has each
 * object commit its data into its context, then drops contexts unreachable from the root; Write()
 * then hands the surviving contexts to the subclass. Load() expects LoadObjectContexts to register
 * contexts through AddObject. It optionally assigns fresh identifiers, constructs the root
 * DesignDocument before every other object, and only then loads each object's data, root first.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.Libraries;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving
{
	/// <summary>
	/// Base for a concrete persistence format. SetDocument throws once a document is present, so
	/// Load only succeeds on an instance constructed with a null document; an instance built around
	/// a live document serves saving.
	/// </summary>
	internal abstract class DocumentPersistenceContext
	{
        // This class holds information about each object in the document tree.
        internal class ObjectPersistenceContext : KeyedDictionary, IPrivateObjectPersistenceContext
        {
            /// <summary>
            /// Identifier passed to AddObject from the medium; the single-argument constructor used
            /// for live objects leaves it at its default.
            /// </summary>
            private Guid _UniqueIdentifier;
            private string _TypeName;
            /// <summary>
            /// Object bound to this context, set by LoadObject when it is created from its type
            /// name or by SetPersistableObject for an existing live object.
            /// </summary>
            private PersistableObject _PersistedObject;
            /// <summary>
            /// Replacement identifier set through SetNewId by ResetObjectIds; while it equals
            /// Guid.Empty, UniqueIdentifier falls back to _UniqueIdentifier.
            /// </summary>
            private Guid _NewUniqueIdentifier = Guid.Empty;

            /// <summary>
            /// Used by GetContext for live objects, which carry no identifier or type name here; a
            /// null type name reaches the default case of LoadObject and throws.
            /// </summary>
            public ObjectPersistenceContext(DocumentPersistenceContext ctx)
                : base(ctx)
            {
            }

            /// <summary>
            /// Used by AddObject while loading: the stored identifier and type name drive
            /// LoadObject.
            /// </summary>
            public ObjectPersistenceContext(DocumentPersistenceContext ctx, Guid uniqueIdentifier, string typeName) : base(ctx)
            {
                _UniqueIdentifier = uniqueIdentifier;
                _TypeName = typeName;
            }

            public Guid UniqueIdentifier
            {
                get 
                {
                    // A replacement identifier wins, so objects built by LoadObject after
                    // ResetObjectIds get the new value while OriginalUniqueIdentifier still
                    // returns the stored one.
                    if (!_NewUniqueIdentifier.Equals(Guid.Empty))
                        return _NewUniqueIdentifier;
                    return _UniqueIdentifier; 
                }
            }
            public Guid OriginalUniqueIdentifier
            {
                get
                {
                    return _UniqueIdentifier;
                }
            }

            public PersistableObject PersistedObject
            {
                get
                {
                    return _PersistedObject;
                }
            }

            #region IPrivateObjectPersistenceContext Members

            /// <summary>
            /// Only code inside DocumentPersistenceContext can name the private interface, so only
            /// it can replace an identifier.
            /// </summary>
            void IPrivateObjectPersistenceContext.SetNewId(Guid newId)
            {
                _NewUniqueIdentifier = newId;
            }

            /// <summary>
            /// Factory that maps the stored type name to a concrete object, built with this
            /// context's current identifier (the reset one, if any). The root DesignDocument takes
            /// only the identifier; every other type also receives the owning document, which is
            /// why Load builds the root first and passes it in. An unlisted type name throws
            /// InvalidOperationException, so a new persistable type needs its own case here.
            /// </summary>
            PersistableObject IPrivateObjectPersistenceContext.LoadObject(DesignDocument doc)
            {
                Guid id = UniqueIdentifier;
                PersistableObject uio;
                // Factory method for loading object data
                switch (_TypeName)
                {
                    case "Quaratia:DesignDocument":
                        uio = new DesignDocument(id);
                        break;
                    case "Quaratia:Sitemap":
                        uio = new Sitemap(doc, id);
                        break;
                    case "Quaratia:Page":
                        uio = new Page(doc, id);
                        break;
                    case "Quaratia:Diagram":
                        uio = new Diagram(doc, id);
                        break;
                    case "Quaratia:Node":
                        uio = new Node(doc, id);
                        break;
                    case "Quaratia:Tree":
                        uio = new Tree(doc, id);
                        break;
                    case "Quaratia:ResizeBox":
                        uio = new ResizeBox(doc, id);
                        break;
					case "Quaratia:Annotation":
						uio = new Annotation(doc, id);
						break;

                    case "Quaratia:DiagramObject:Checkbox":
                        uio = new Checkbox(doc, id);
                        break;
                    case "Quaratia:DiagramObject:TextBox":
                        uio = new TextBox(doc, id);
                        break;
                    case "Quaratia:DiagramObject:Button":
                        uio = new Button(doc, id);
                        break;
                    case "Quaratia:DiagramObject:ListBox":
                        uio = new ListBox(doc, id);
                        break;
                    case "Quaratia:DiagramObject:ComboBox":
                        uio = new ComboBox(doc, id);
                        break;
                    case "Quaratia:DiagramObject:ImageBox":
                        uio = new ImageBox(doc, id);
                        break;
                    case "Quaratia:DiagramObject:RadioButton":
                        uio = new RadioButton(doc, id);
                        break;
                    case "Quaratia:DiagramObject:RichTextPanel":
                        uio = new RichTextPanel(doc, id);
                        break;
                    case "Quaratia:DiagramObject:Hyperlink":
                        uio = new Hyperlink(doc, id);
                        break;
                    case "Quaratia:DiagramObject:TextArea":
                        uio = new TextArea(doc, id);
                        break;
                    case "Quaratia:DiagramObject:Rectangle":
                        uio = new RectangleObject(doc, id);
                        break;

                    case "Quaratia:PropertyName":
                        uio = new PropertyName(doc, id);
                        break;
                    case "Quaratia:PropertyKeyItem":
                        uio = new DocumentPropertyKeyItem(doc, id);
                        break;
                    case "Quaratia:PropertyKey":
                        uio = new DocumentPropertyKey(doc, id);
                        break;
                    case "Quaratia:Link":
                        uio = new Link(doc, id);
                        break;
                    case "Quaratia:Target":
                        uio = new Target(doc, id);
                        break;
                    case "Quaratia:Prototype":
                        uio = new Prototype(doc, id);
                        break;
                    case "Quaratia:Report":
                        uio = new Report(doc, id);
                        break;
                    case "Quaratia:SelectObject":
                        uio = new SelectObject(doc, id);
                        break;

                    case "Quaratia:Library":
                        uio = new Library(doc, id);
                        break;
                    case "Quaratia:ReferenceLibraryElement":
                        uio = new ReferenceLibraryElement(doc, id);
                        break;
                    case "Quaratia:TemplateLibraryElement":
                        uio = new TemplateLibraryElement(doc, id);
                        break;
                    case "Quaratia:DiagramLibraryElement":
                        uio = new DiagramLibraryElement(doc, id);
                        break;
                    case "Quaratia:Reference":
                        uio = new Reference(doc, id);
                        break;
                    case "Quaratia:Template":
                        uio = new Template(doc, id);
                        break;
                    case "Quaratia:DiagramObject:Reference":
                        uio = new ReferenceDiagramObject(doc, id);
                        break;
                    case "Quaratia:DiagramObject:RichTextHyperlink":
                        uio = new RichTextHyperlink(doc, id);
                        break;
                    case "Quaratia:Style":
                        uio = new Style(doc, id);
                        break;

                    case "Quaratia:DiagramObject:Table":
                        uio = new Table(doc, id);
                        break;
                    case "Quaratia:DiagramObject:TableCell":
                        uio = new TableCell(doc, id);
                        break;
                    case "Quaratia:DiagramObject:VerticalLine":
                        uio = new VerticalLine(doc, id);
                        break;
                    case "Quaratia:DiagramObject:HorizontalLine":
                        uio = new HorizontalLine(doc, id);
                        break;

                    default:
                        throw new InvalidOperationException("Unrecognized Type");
                }
                // Stored before returning so Load can reach the instance through PersistedObject
                // for the Associate and LoadObjectData pass.
                _PersistedObject = uio;
                return uio;
            }
            /// <summary>
            /// Binds an already existing live object during saving, where no type name is available
            /// for LoadObject.
            /// </summary>
            void IPrivateObjectPersistenceContext.SetPersistableObject(PersistableObject uio)
            {
                _PersistedObject = uio;
            }

            #endregion
        }

        /// <summary>
        /// Set either by AddObject for the "Quaratia:DesignDocument" type, or by GetContexts for
        /// the live document.
        /// </summary>
        private ObjectPersistenceContext _DocumentObjectContext; // the root document object

        /// <summary>
        /// Template whose styles Load copies into the loaded document when it is not null.
        /// </summary>
        private PersistableDocument _DocumentTemplate;
		/// <summary>
		/// Live document being saved, or the document Load produces; SetDocument allows it to be
		/// set only once.
		/// </summary>
		private PersistableDocument _Document;

        /// <summary>
        /// Every context of this pass in the order added; the root can sit anywhere in it, which is
        /// why Load finds it through _DocumentObjectContext.
        /// </summary>
        private ArrayList _ObjectContexts = new ArrayList();
        /// <summary>
        /// Maps each live object to its context, filled only by GetContexts; FillReferences uses it
        /// to step from a referenced object into that object's own data.
        /// </summary>
        private Hashtable _ObjectsToContexts = new Hashtable();
        /// <summary>
        /// In SaveAndClose mode, Save and Load dissociate each object from its context as soon as
        /// its data is committed or loaded.
        /// </summary>
        private DocumentPersistenceMode _Mode;

        private bool _ResetIds;
        /// <summary>
        /// Maps each stored identifier to its replacement, filled by ResetObjectIds and exposed
        /// through NewIdTable.
        /// </summary>
        private Hashtable _NewIdTable = new Hashtable();

        protected DocumentPersistenceContext(PersistableDocument doc, PersistableDocument docTemplate, DocumentPersistenceMode mode, bool resetIds)
        {
            _Document = doc;
            _DocumentTemplate = docTemplate;
            _Mode = mode;
            _ResetIds = resetIds;
        }

        protected DocumentPersistenceContext(PersistableDocument doc, PersistableDocument docTemplate, DocumentPersistenceMode mode): this(doc, docTemplate, mode, false)
        {
        }

        /// <summary>
        /// Throws if a document is already present, so the document handed to the constructor
        /// cannot be swapped by Load.
        /// </summary>
        protected void SetDocument(PersistableDocument doc)
        {
            if (_Document == null)
                _Document = doc;
            else
                throw new InvalidOperationException("You cannot change the document once it has been set.");
        }


        public bool ResetIds
        {
            get
            {
                return _ResetIds;
            }
        }

        public Hashtable NewIdTable
        {
            get
            {
                return _NewIdTable;
            }
        }

		public PersistableDocument Document
		{
			get
			{
				return _Document;
			}
		}

		public PersistableDocument DocumentTemplate
		{
			get
			{
				return _DocumentTemplate;
			}
		}


		/// <summary>
		/// Subclass writes the given contexts to its medium; Write supplies the list as
		/// CompactContexts left it.
		/// </summary>
		protected abstract void Save(ObjectPersistenceContext[] contexts);

        /// <summary>
        /// captures the current state of the live document in the persistence contexts.
        /// </summary>
        public void Save()
        {
            // Builds one context per object in the live document and records the root, which
            // CompactContexts uses as its starting point.
            GetContexts();
            ObjectPersistenceContext[] list =
                (ObjectPersistenceContext[]) _ObjectContexts.ToArray(typeof (ObjectPersistenceContext));
            foreach (ObjectPersistenceContext ctx in list)
            {
                // Associate hands the context over before the argument-less CommitObjectData runs
                // on the same object.
                ctx.PersistedObject.Associate(ctx);
                ctx.PersistedObject.CommitObjectData();
                if (_Mode == DocumentPersistenceMode.SaveAndClose)
                    ctx.PersistedObject.Dissociate();
            }
            // Runs only after every object has committed, because reachability is traced through
            // the references stored inside the contexts.
            CompactContexts();
        }

        /// <summary>
        /// saves the document to disk using the state of the document stored in the DocumentPersistenceContext object.
        /// </summary>
        /// 
        public void Write()
        {
            // Writes whatever the contexts hold now, so Save must run first for the output to
            // reflect the live document.
            Save((ObjectPersistenceContext[])_ObjectContexts.ToArray(typeof(ObjectPersistenceContext)));
        }

		/// <summary>
		/// creates deep copy of the document stored in the underlying file.  The loaded document is returned.
		/// </summary>
		public DesignDocument Load()
		{
            // The subclass reads the medium and registers each stored object through AddObject,
            // which is also what records the root checked below.
            LoadObjectContexts();
            // Identifiers are replaced before any object is constructed, because LoadObject builds
            // each object with UniqueIdentifier.
            if (ResetIds)
                ResetObjectIds();
			if (_DocumentObjectContext == null)
				throw new InvalidOperationException("There must be one document object in the document file.");
			IPrivateObjectPersistenceContext privDocContext = _DocumentObjectContext;
			// The root is built first with no owning document; the DesignDocument it yields is
			// then passed to every other constructor.
			privDocContext.LoadObject(null);
			DesignDocument doc = (DesignDocument)_DocumentObjectContext.PersistedObject;
			// Styles from the template are copied before the remaining objects are created.
			if (DocumentTemplate != null)
				DocumentTemplate.CopyStyles(doc);
			SetDocument(doc);
			foreach (ObjectPersistenceContext ctx in _ObjectContexts)
			{
				if (!ctx.Equals(_DocumentObjectContext))
				{
					privDocContext = ctx;
					privDocContext.LoadObject(doc);
				}
			}
			// Every object has been constructed before any LoadObjectData call; the root's data is
			// loaded first, then the others in list order.
			_DocumentObjectContext.PersistedObject.Associate(_DocumentObjectContext);
			_DocumentObjectContext.PersistedObject.LoadObjectData();
			if (_Mode == DocumentPersistenceMode.SaveAndClose)
				_DocumentObjectContext.PersistedObject.Dissociate();
			foreach (ObjectPersistenceContext ctx in _ObjectContexts)
			{
				if (ctx != _DocumentObjectContext)
				{
					ctx.PersistedObject.Associate(ctx);
					ctx.PersistedObject.LoadObjectData();
					if (_Mode == DocumentPersistenceMode.SaveAndClose)
						ctx.PersistedObject.Dissociate();
				}
			}

			// Runs once, after every object's data has been loaded.
			doc.FinishLoad();

			return doc;
		}

		protected abstract void LoadObjectContexts();

        /// <summary>
        /// Closes the document.  This should be called before abandoning a live (i.e. non-copied) document.
        /// </summary>
        public void Close()
        {
            // Dissociates every object in the context list, the root included.
            foreach (ObjectPersistenceContext ctx in _ObjectContexts)
            {
                ctx.PersistedObject.Dissociate();
            }
        }


        /// <summary>
        /// Gives each context a fresh Guid. The pair is stored before SetNewId because afterwards
        /// UniqueIdentifier returns the replacement, and the table would then be keyed by the new
        /// value instead of the stored one.
        /// </summary>
        private void ResetObjectIds()
        {
            foreach (ObjectPersistenceContext ctx in _ObjectContexts)
            {
                IPrivateObjectPersistenceContext pCtx = ctx;
                Guid newId = Guid.NewGuid();
                _NewIdTable[ctx.UniqueIdentifier] = newId;
                pCtx.SetNewId(newId);
            }
        }


        /// <summary>
        /// Format version of the medium, supplied by the subclass.
        /// </summary>
        public abstract Version DocumentVersion { get;}

        /// <summary>
        /// Adds an object to the document.  The object will be written to or loaded from the persistence medium based upon the UniqueIdentifier and TypeName given
        /// </summary>
        public ObjectPersistenceContext AddObject(Guid uniqueIdentifier, string typeName)
        {
            // A second context with the DesignDocument type name throws, keeping a single root for
            // Load.
            ObjectPersistenceContext ctx = new ObjectPersistenceContext(this, uniqueIdentifier, typeName);
            _ObjectContexts.Add(ctx);
            if (typeName.Equals("Quaratia:DesignDocument"))
            {
                if (_DocumentObjectContext != null)
                    throw new InvalidOperationException("There can only be one design document in a document file.");
                _DocumentObjectContext = ctx;
            }
            return ctx;
        }

        /// <summary>
        /// queries the document for relevant information about the document
        /// </summary>
		public void GetContexts()
		{
			ObjectPersistenceContext ctx;
			// The root is recognized by equality with Document rather than by type name, since
			// these contexts carry none.
			foreach (PersistableObject uio in PersistableObject.GetObjects(Document))
			{
				ctx = GetContext(uio);
				this._ObjectContexts.Add(ctx);
				// Lets FillReferences follow an ObjectReference from an object into that object's
				// context.
				this._ObjectsToContexts[uio] = ctx;
				if (uio.Equals(Document))
					_DocumentObjectContext = ctx;
			}
        }

        /// <summary>
        /// Fetches information about a specific object for the document.
        /// </summary>
        private ObjectPersistenceContext GetContext(PersistableObject uio)
        {
            ObjectPersistenceContext ctx = new ObjectPersistenceContext(this);
            IPrivateObjectPersistenceContext pr = ctx;
            pr.SetPersistableObject(uio);
            return ctx;
        }

        /// <summary>
        /// Drops the contexts of objects that can no longer be reached from the document.
        /// </summary>
        private void CompactContexts()
        {
            // populate table with reachable persistable objects
			Hashtable refTable = new Hashtable();
            // First pass: an empty table stands in for the strong set, so FillReferences follows
            // only Strong references and strongRefs ends up holding the root plus every object
            // reachable along Strong references alone.
            Hashtable strongRefs = new Hashtable();
            strongRefs.Add(_DocumentObjectContext.PersistedObject, new object());
            FillReferences(strongRefs, new Hashtable(1), _DocumentObjectContext);
            // Second pass from the root: a Weak reference is now also followed when its target is
            // already in strongRefs. refTable becomes the set of objects whose contexts are kept.
            refTable.Add(_DocumentObjectContext.PersistedObject, new object());
            FillReferences(refTable, strongRefs, _DocumentObjectContext);
			// The old list is swapped out and rebuilt in its original order with only the contexts
			// whose object is in refTable.
			ArrayList contextsToAdd = this._ObjectContexts;
			this._ObjectContexts = new ArrayList();
			foreach (ObjectPersistenceContext ctx in contextsToAdd)
			{
                if (refTable.ContainsKey(ctx.PersistedObject))
				{
                    // Each kept context is also pruned of weak references to objects outside
                    // refTable.
                    RemoveUnusedWeakRefs(refTable, ctx);
					this._ObjectContexts.Add(ctx);
				}
            }
        }

        /// <summary>
        /// Walks one Saveable tree and removes weak references; it receives refTable from
        /// CompactContexts as the set of kept objects.
        /// </summary>
        private void RemoveUnusedWeakRefs(Hashtable strongRefs, Saveable s)
        {
            // don't loop on primitives
            if (s is Scalar || s is BinaryData)
            {
                return;
            }

            // A bare reference has no children; weak references are removed by the list and
            // dictionary cases below, which own the slot holding them.
            if (s is ObjectReference)
            {
                return;
            }

            if (s is OrderedList)
            {
                OrderedList ol = (OrderedList)s;
                Saveable[] origEntries = ol.Entries;
                // Walks backwards so RemoveAt only shifts entries already visited: for [A, weak,
                // C], index 2 is recursed, index 1 is removed, and index 0 still points at A.
                // Every weak entry in a list is removed, whatever its target.
                for (int i = origEntries.Length - 1; i >= 0; i--)
                {
                    Saveable savedObject = origEntries[i];
                    ObjectReference or = savedObject as ObjectReference;
                    if (or != null && or.Type == ObjectReferenceType.Weak)
                    {
                        ol.RemoveAt(i);
                    }
                    else
                    {
                        this.RemoveUnusedWeakRefs(strongRefs, savedObject);
                    }
                }
                return;
            }
            if (s is KeyedDictionary)
            {
                KeyedDictionary dict = s as KeyedDictionary;
                // Keys returns a fresh array, so removing entries inside this loop does not
                // disturb the iteration.
                foreach(Keyable key in dict.Keys)
                {
                    ObjectReference keyRef = key as ObjectReference;
                    // A weak key whose target is null or not kept loses the whole entry.
                    if (keyRef != null && keyRef.Type == ObjectReferenceType.Weak && (keyRef.ReferredObject == null || !strongRefs.ContainsKey(keyRef.ReferredObject)))
                    {
                        dict.RemoveEntry(key);
                    }
                    else
                    {
                        RemoveUnusedWeakRefs(strongRefs, key);
                        Saveable savedValue = dict.GetEntry(key);
                        ObjectReference valRef = savedValue as ObjectReference;
                        // A weak value whose target is null or not kept is replaced by a null
                        // ObjectReference under the same key, so the key stays present.
                        if (valRef != null && valRef.Type == ObjectReferenceType.Weak && (valRef.ReferredObject == null || !strongRefs.ContainsKey(valRef.ReferredObject)))
                        {
                            dict.RemoveEntry(key);
                            dict.SaveEntry(key, new ObjectReference(null, savedValue.DocumentContext));
                        }
                        else
                        {
                            RemoveUnusedWeakRefs(strongRefs, savedValue);
                        }
                    }
                }
                return;   
            }
            // Any other Saveable subtype throws, so a new kind of Saveable needs a case here and
            // in FillReferences.
            throw new InvalidOperationException("Unrecognized Saveable Type.");
        }

        /// <summary>
        /// Adds to refTable every object reachable from s and recurses into each newly added
        /// object's context; checking refTable before recursing stops reference cycles from looping
        /// forever.
        /// </summary>
        private void FillReferences(Hashtable refTable, Hashtable strongRefs, Saveable s)
		{
            // don't loop on primitives
            if (s is Scalar || s is BinaryData)
            {
                return;
            }

            // check if reference is strong
            if (s is ObjectReference)
            {
                ObjectReference or = s as ObjectReference;
                // Null references add nothing.
                if (!or.IsNull)
                {
                    // A Strong reference is always followed; a Weak one only when its target is in
                    // strongRefs, which is empty during the first pass.
                    if (or.Type == ObjectReferenceType.Strong || strongRefs.ContainsKey(or.ReferredObject))
                    {
                        if (!refTable.ContainsKey(or.ReferredObject))
                        {
                            refTable[or.ReferredObject] = new object();
                            // The target's context comes from _ObjectsToContexts, so traversal
                            // depends on the map built by GetContexts.
                            FillReferences(refTable, strongRefs, (Saveable)_ObjectsToContexts[or.ReferredObject]);
                        }
                    }
                }
                return;
            }

            if (s is OrderedList)
            {
                OrderedList ol = (OrderedList)s;
                foreach (Saveable savedObject in ol.Entries)
                {
                    FillReferences(refTable, strongRefs, savedObject);
                }
                return;
            }
            if (s is KeyedDictionary)
            {
                KeyedDictionary dict = s as KeyedDictionary;
                foreach (Keyable key in dict.Keys)
                {
                    ObjectReference keyRef = key as ObjectReference;
                    // Entries whose key is a weak reference to an object outside strongRefs are
                    // skipped, value included; non-reference keys are always followed.
                    if(keyRef == null || keyRef.Type == ObjectReferenceType.Strong || strongRefs.ContainsKey(keyRef.ReferredObject))
                    {
                        FillReferences(refTable, strongRefs, key);
                        FillReferences(refTable, strongRefs, dict.GetEntry(key));
                    }
                }
                return;   
            }
            throw new InvalidOperationException("Unrecognized Saveable Type.");
        }

        /// <summary>
        /// Private, so only this class and its nested context type can bind objects, replace
        /// identifiers or build objects from type names.
        /// </summary>
        private interface IPrivateObjectPersistenceContext
        {
            void SetPersistableObject(PersistableObject uio);
            void SetNewId(Guid newId);
            PersistableObject LoadObject(DesignDocument doc);
        }

	}
}
