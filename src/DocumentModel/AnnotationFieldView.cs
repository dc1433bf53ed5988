/*
 * Holds a named, ordered list of DocumentPropertyKeyItem objects as a persistable object, with
 * methods to add, remove and reorder items. CommitObjectData writes the name as a Scalar and the
 * items as an OrderedList of ObjectReferences under "name" and "propertykey-items". LoadObjectData
 * reads the same two keys back and resolves each reference to its item, appending items in saved
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;


namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal class AnnotationFieldView : PersistableObject
    {
        public AnnotationFieldView(PersistableDocument doc) : base(doc)
        {
        }

        public AnnotationFieldView(PersistableDocument doc, Guid id) : base(doc, id)
        {
        }

        // Public members

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy, so callers see and can change the stored order
        /// directly.
        /// </summary>
        public ArrayList PropertyKeyItems { get { return this._DocumentPropertyKeyItems; } }
        public void AddPropertyKeyItem(DocumentPropertyKeyItem item)
        {
            this._DocumentPropertyKeyItems.Add(item);
        }

        public void RemovePropertyKeyItem(DocumentPropertyKeyItem item)
        {
            // Removing an item that is not in the list does nothing.
            if(this._DocumentPropertyKeyItems.Contains(item))
            {
                this._DocumentPropertyKeyItems.Remove(item);
            }
        }

        /// <summary>
        /// Moves an item by delta positions, or leaves the list unchanged if the target index would
        /// fall outside it. With five items, moving index 3 by +1 gives index 4, but +2 would need
        /// index 5 and is ignored; a delta of zero also does nothing.
        /// </summary>
        public void MovePropertyKeyItem(DocumentPropertyKeyItem item, int delta)
        {
            if(this._DocumentPropertyKeyItems.Contains(item))
            {
                int idx = this._DocumentPropertyKeyItems.IndexOf(item);
                if (delta < 0 && idx + delta >= 0)
                {
                    this._DocumentPropertyKeyItems.RemoveAt(idx);
                    this._DocumentPropertyKeyItems.Insert(idx + delta, item);
                }
                else if (delta > 0 && idx + delta < _DocumentPropertyKeyItems.Count)
                {
                    this._DocumentPropertyKeyItems.RemoveAt(idx);
                    this._DocumentPropertyKeyItems.Insert(idx + delta, item);
                }
            }
        }

        // DocumentObject implementations

        public override string TypeName
        {
            get { return "Quaratia:AnnotationFieldView"; }
        }
        
        public override void CommitObjectData()
        {
            this.AssociatedContext.SaveEntry("name", new Scalar(this._Name, this.AssociatedContext.DocumentContext));
            
            OrderedList propertyKeyItemList = new OrderedList(this.AssociatedContext.DocumentContext);
            // The list is registered with the context before it is filled, and the references are
            // added to it afterwards.
            this.AssociatedContext.SaveEntry("propertykey-items", propertyKeyItemList);
            foreach (DocumentPropertyKeyItem item in this._DocumentPropertyKeyItems)
            {
                propertyKeyItemList.SaveEntry(new ObjectReference(item, this.AssociatedContext.DocumentContext));
            }
        }
        
        public override void LoadObjectData()
        {
            _Name = (string)((Scalar)this.AssociatedContext.GetEntry("name")).Value;
            OrderedList propertyKeyItemList = (OrderedList)AssociatedContext.GetEntry("propertykey-items");
            Saveable[] itemListEntries = propertyKeyItemList.Entries;
            foreach (Saveable propertyKeyItem in itemListEntries)
            {
                ObjectReference dpki = (ObjectReference)propertyKeyItem;
                // Items are appended rather than replaced, so loading expects the list to start
                // out empty.
                this._DocumentPropertyKeyItems.Add((DocumentPropertyKeyItem)dpki.ReferredObject);
            }
        }

        // Private members
        private string _Name;
        private ArrayList _DocumentPropertyKeyItems = new ArrayList();
    }
}
