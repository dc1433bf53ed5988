/*
 * A named library of elements that keeps each element twice: in a list that holds insertion order
 * and in a Hashtable keyed by name that enforces unique names. Adding assigns a generated name
 * when none is given, sets the parent library and subscribes to the element's Renamed event so the
 * name key follows later renames. Added, renamed and removed elements are announced through
 * events. Saving writes the name, the ordered list and the name table as separate entries, and
 * loading reads the same entries back.
 */
using System;
using System.Collections;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.Libraries
{
	/// <summary>
	/// Carries the element that an ElementAdded, ElementRenamed or ElementRemoved event is about.
	/// </summary>
	internal class ElementEventArgs
	{
		ILibraryElement _Element;
		public ElementEventArgs(ILibraryElement el)
		{
			_Element=el;
		}
		public ILibraryElement Element
		{
			get
			{
				return _Element;
			}
		}
	}


    internal class Library : PersistableObject
    {
        string _Name="";
        public Library(PersistableDocument doc) : base(doc) { }
        public Library(PersistableDocument doc, Guid id) : base(doc, id) { }

        public event ElementEventHandler ElementAdded;
        public event ElementEventHandler ElementRenamed;
        public event ElementEventHandler ElementRemoved;

        private void OnElementAdded(ElementEventArgs e) { if (ElementAdded != null)ElementAdded(this, e); }
        private void OnElementRenamed(ElementEventArgs e) { if (ElementRenamed != null)ElementRenamed(this, e); }
        private void OnElementRemoved(ElementEventArgs e) { if (ElementRemoved != null)ElementRemoved(this, e); }

        public string Name { get { return _Name; } set { _Name = value; } }

        /// <summary>
        /// This list keeps insertion order and is what Elements returns and what is saved as
        /// library-elements; _Elements maps names to elements for lookups and collision checks.
        /// </summary>
        ArrayList _LibraryElements=new ArrayList();
        Hashtable _Elements=new Hashtable();
        /// <summary>
        /// Tries format with suffix 1, 2, 3 and so on until the result is not a key in _Elements:
        /// with "New Element 1" taken, "New Element {0}" gives "New Element 2". The format needs a
        /// {0} placeholder, since otherwise every attempt yields the same string.
        /// </summary>
        public string GetUniqueUnusedName(string format)
        {
            int suffix=1;
            string newName;
            bool duplicated;
            while (true)
            {
                newName = string.Format(format,suffix);
                duplicated = IsNameCollision(newName, _Elements);

                if (!duplicated)
                    return newName;
                suffix++;
            }
        }
        private bool IsNameCollision(string newID , Hashtable ht)
        {
            return ht.ContainsKey(newID);
        }

        /// <summary>
        /// A null or empty name is replaced with a generated one; a given name already in use
        /// throws before anything is changed.
        /// </summary>
        public virtual void AddElement(ILibraryElement el)
        {
            if (el.Name == null || el.Name.Length == 0)
                el.Name = GetUniqueUnusedName("New Element {0}");
            else if (IsNameCollision(el.Name,_Elements))
                throw new InvalidOperationException("You cannot have two elements with the same name.");
            _Elements.Add(el.Name, el);
            _LibraryElements.Add(el);
            el.ParentLibrary = this;
            // This subscription is what keeps the name table in step when the element is renamed
            // later.
            el.Renamed += new EventHandler(LibraryElement_Renamed);
            OnElementAdded(new ElementEventArgs(el));
        }

        /// <summary>
        /// Runs after the element's name has changed: the new name is checked against the table,
        /// then the entry that still points at the element under its old key is moved to the new
        /// key. The break matters, because the table has just been changed while its Keys are being
        /// enumerated, and going on would make the enumerator throw.
        /// </summary>
        void LibraryElement_Renamed(object sender, EventArgs e)
        {
            LibraryElement le=(LibraryElement)sender;
            if (IsNameCollision(le.Name, _Elements))
                throw new InvalidOperationException("You cannot have two elements with the same name.");
            foreach(string key in _Elements.Keys)
            {
                if (_Elements[key].Equals(le))
                {
                    _Elements.Remove(key);
                    _Elements.Add(le.Name, le);
                    break;
                }
            }
            if (ElementRenamed != null)
                ElementRenamed(this, new ElementEventArgs(le));
        }

        public virtual void AddRange(ILibraryElement[] el)
        {
            foreach (ILibraryElement o in el)
                AddElement(o);
        }

        /// <summary>
        /// The element is found by its current name in the table and by reference in the list.
        /// </summary>
        public virtual void RemoveElement(ILibraryElement el)
        {
            _Elements.Remove(el.Name);
            _LibraryElements.Remove(el);
            OnElementRemoved(new ElementEventArgs(el));
        }

        public bool HasLibraryElement(string name)
        {
            return _Elements.ContainsKey(name);
        }

        /// <summary>
        /// Only reference elements are checked, by comparing the Diagram of each one's contained
        /// reference.
        /// </summary>
        public bool DiagramIsInReference(Diagram d)
        {
            foreach(ILibraryElement o in _LibraryElements)
            {
                if (o is ReferenceLibraryElement)
                {
                    ReferenceLibraryElement ref_lib=(ReferenceLibraryElement)o;
                    if (ref_lib.ContainedReference.Diagram == d)
                        return true;
                }
            }
            return false;
        }
        public bool HasTemplate(Template t)
        {
            foreach (ILibraryElement o in _LibraryElements)
            {
                if (o is TemplateLibraryElement)
                {
                    TemplateLibraryElement temp_lib = (TemplateLibraryElement)o;
                    if (temp_lib.ContainedTemplate == t)
                        return true;
                }
            }
            return false;
        }
        public bool HasReference(Reference r)
        {
            foreach (ILibraryElement o in _LibraryElements)
            {
                if (o is ReferenceLibraryElement)
                {
                    ReferenceLibraryElement ref_lib = (ReferenceLibraryElement)o;
                    if (ref_lib.ContainedReference == r)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ToArray builds a new array on each call, so changing the result does not change the
        /// library.
        /// </summary>
        public ILibraryElement[] Elements
        {
            get
            {
                return (ILibraryElement[])_LibraryElements.ToArray(typeof(ILibraryElement));
            }
        }
        /// <summary>
        /// Hashtable returns null for a missing key, so an unknown name gives null.
        /// </summary>
        public ILibraryElement GetLibraryElement(string name)
        {
            return (ILibraryElement)_Elements[name];
        }

        public override string TypeName
        {
            get
            {
                return "Quaratia:Library";
            }
        }
        /// <summary>
        /// The elements are saved twice, as an ordered list of object references and as a
        /// name-to-reference dictionary; LoadObjectData reads back the same three entry names.
        /// </summary>
        public override void CommitObjectData()
        {
            AssociatedContext.SaveEntry("name", new Scalar(_Name, AssociatedContext.DocumentContext));
            OrderedList ls = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("library-elements", ls);
            foreach(LibraryElement el in _LibraryElements)
            {
                ls.SaveEntry(new ObjectReference(el, AssociatedContext.DocumentContext));
            }
            KeyedDictionary ht = new KeyedDictionary(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("elements", ht);
            foreach(string key in _Elements.Keys)
            {
                ht.SaveEntry(new Scalar(key, AssociatedContext.DocumentContext), new ObjectReference((LibraryElement)_Elements[key], AssociatedContext.DocumentContext));
            }
        }

        /// <summary>
        /// The loaded elements get the Renamed subscription, like elements added through
        /// AddElement, but no ParentLibrary here.
        /// </summary>
        public override void LoadObjectData()
        {
            _Name= (string)((Scalar)AssociatedContext.GetEntry("name")).Value;
            OrderedList ls = (OrderedList)AssociatedContext.GetEntry("library-elements");
            foreach (Saveable o in ls.Entries)
            {
                ObjectReference r = (ObjectReference)o;
                _LibraryElements.Add((ILibraryElement)r.ReferredObject);
                ((ILibraryElement)r.ReferredObject).Renamed += new EventHandler(LibraryElement_Renamed);
            }
            KeyedDictionary ht = (KeyedDictionary)AssociatedContext.GetEntry("elements");
            // The name keys come from the saved dictionary, not from the elements' own names.
            foreach (Keyable k in ht.Keys)
            {
                _Elements[(string)((Scalar)k).Value] = (ILibraryElement)((ObjectReference)ht.GetEntry(k)).ReferredObject;
            }
        }
    }
}
