/*
 * Keeps an ordered set of named, typed property definitions for one document object type, with a
 * name-to-slot map alongside the list for lookups by name. Each edit (add, move, reorder, rename,
 * delete) updates the list first and then rewrites the map entries for the slots that shifted,
 * after which Changed fires; deletes also raise PropertyDeleted with the removed name and type.
 * Lookups by name unbox the map entry directly, so a name missing from the map throws instead of
 * giving a default. The type name, the list and the map are written to and read back from the
 * persistence context as three entries.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for DocumentPropertyKey.
	/// </summary>
	internal delegate void PropertyDeletedEventHandler(object sender, PropertyDeletedEventArgs e);
	internal class DocumentPropertyKey : PersistableObject
	{
		public event PropertyDeletedEventHandler PropertyDeleted;
		public event EventHandler Changed;
		private void OnChanged(EventArgs e)
		{
			if(Changed != null) Changed(this, e);
		}
		/// <summary>
		/// Set by the type-name constructor, by Copy or by LoadObjectData; the Guid constructor
		/// leaves it null until data is loaded.
		/// </summary>
		private string _DocumentObjectTypeName;
		/// <summary>
		/// Definition items in display order; each item's slot here must equal the value stored for
		/// its name in _NameIndexMap.
		/// </summary>
		private ArrayList _KeyItems = new ArrayList();
		private Hashtable _NameIndexMap = new Hashtable();
		public DocumentPropertyKey(PersistableDocument doc, string typeName) : base (doc)
		{
			_DocumentObjectTypeName = typeName;
		}
		public DocumentPropertyKey(PersistableDocument doc, Guid id) : base (doc, id)
		{
		}
		public string DocumentObjectTypeName
		{
			get { return _DocumentObjectTypeName; } 
		}
		public override string TypeName
		{
			get { return "Quaratia:PropertyKey"; }
		}
		public DocumentPropertyKey Copy(PersistableDocument newDoc)
		{
			DocumentPropertyKey doc = (DocumentPropertyKey)CopyToDocument(newDoc);
			// The copy starts with no Changed subscribers and fresh collections, and its items are
			// rebuilt through AddProperty so they are created in the copy's document; only name,
			// type and select-list text carry over.
			doc.Changed = null;
			doc._DocumentObjectTypeName = this._DocumentObjectTypeName;
			doc._KeyItems = new ArrayList();
			doc._NameIndexMap = new Hashtable();
			foreach(DocumentPropertyKeyItem item in this._KeyItems)
			{
				DocumentPropertyKeyItem newItem = doc.AddProperty(item.Name, item.Type);
				if(newItem != null)
				{
					newItem.SelectListText = item.SelectListText;
				}
			}
			return doc;
		}
		public DocumentPropertyKeyItem AddProperty(string name, DocumentDataType type)
		{
			// A duplicate name returns null without touching the list or raising Changed, so
			// callers must check the result.
			foreach(DocumentPropertyKeyItem item in _KeyItems)
				if(item.Name.Equals(name))
					return null;
			DocumentPropertyKeyItem keyItem = new DocumentPropertyKeyItem(ContainingDocument, name, type);
			// ArrayList.Add returns the new slot, which is the last one, so no other map entry
			// needs rewriting.
			int newIndex = _KeyItems.Add(keyItem);
			_NameIndexMap[name] = newIndex;
			OnChanged(EventArgs.Empty);
			return keyItem;
		}
		public void MoveProperty(string name, int delta)
		{
			// A delta that would move the item past either end leaves the order unchanged, though
			// Changed still fires. For [a,b,c], MoveProperty("c", -2) removes c from slot 2 and
			// inserts it at 0, giving [c,a,b], then rewrites the map from slot 0.
			int index = (int)_NameIndexMap[name];
			if(delta < 0 && index + delta >= 0)
			{
				DocumentPropertyKeyItem keyItem = (DocumentPropertyKeyItem)_KeyItems[index];
				_KeyItems.RemoveAt(index);
				_KeyItems.Insert(index + delta, keyItem);
				ResetNameIndexMap(index + delta);
			}
			else if(delta > 0 && index + delta < _KeyItems.Count)
			{
				DocumentPropertyKeyItem keyItem = (DocumentPropertyKeyItem)_KeyItems[index];
				_KeyItems.RemoveAt(index);
				_KeyItems.Insert(index + delta, keyItem);
				// With a positive delta, slot index is the lowest one whose item changed: [a,b,c]
				// with a moved by +2 becomes [b,c,a] and all three entries are rewritten.
				ResetNameIndexMap(index);
			}
			OnChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Rewrites the map entry of each item from startIndex to the end; slots before startIndex
		/// were not shifted by the edit, so their entries stay valid.
		/// </summary>
		private void ResetNameIndexMap(int startIndex)
		{
			for(int i = startIndex; i < _KeyItems.Count; i++)
			{
				DocumentPropertyKeyItem item = (DocumentPropertyKeyItem)_KeyItems[i];
				_NameIndexMap[item.Name] = i;
			}
		}
		public void DeleteProperty(string name)
		{
			int index = (int)_NameIndexMap[name];
			DeleteProperty(index);
			OnChanged(EventArgs.Empty);
		}
		public void DeleteProperty(int index)
		{
			DocumentPropertyKeyItem item = (DocumentPropertyKeyItem)_KeyItems[index];
			_KeyItems.RemoveAt(index);
			// The deleted name's entry is removed before the rewrite, because the rewrite only
			// touches names still in the list; listeners are told afterwards, when list and map
			// already reflect the deletion.
			_NameIndexMap.Remove(item.Name);
			ResetNameIndexMap(index);
			if(this.PropertyDeleted != null)
				this.PropertyDeleted(this, new PropertyDeletedEventArgs(item.Name, item.Type));
			OnChanged(EventArgs.Empty);
		}
		public bool IsPropertyDefined(string name)
		{
			int i = GetPropertyIndex(name);
			// GetPropertyIndex gives -1 for an unknown name, so this is false for it.
			return (i >= 0 && _KeyItems.Count > i);
		}
		public int GetPropertyIndex(string name)
		{
			object o = _NameIndexMap[name];
			if(o != null)
				return (int)o;
			return -1;
		}
		public void ReorderProperty(string name, int newIndex)
		{
			int oldIndex = (int)_NameIndexMap[name];
			ReorderProperty(oldIndex, newIndex);
			OnChanged(EventArgs.Empty);
		}
		public void ReorderProperty(int oldIndex, int newIndex)
		{
			DocumentPropertyKeyItem item = (DocumentPropertyKeyItem)_KeyItems[oldIndex];
			_KeyItems.RemoveAt(oldIndex);
			// newIndex counts slots after the item is removed, so for [a,b,c] moving slot 0 to 2
			// gives [b,c,a]; the map is rewritten from the smaller of the two slots.
			_KeyItems.Insert(newIndex, item);
			ResetNameIndexMap(Math.Min(oldIndex, newIndex));
			OnChanged(EventArgs.Empty);
		}
		public string[] KeyNames
		{
			get
			{
				// Builds a new array in list order on each call, so callers can change it without
				// affecting the key.
				string[] retn = new string[_KeyItems.Count];
				for(int i = 0; i < retn.Length; ++i)
					retn[i] = ((DocumentPropertyKeyItem)_KeyItems[i]).Name;
				return retn;
			}
		}
		public PropertyName[] PropertyNames
		{
			get
			{
				PropertyName[] names = new PropertyName[_KeyItems.Count];
				for(int i = 0; i < names.Length; ++i)
				{
					names[i] = ((DocumentPropertyKeyItem)_KeyItems[i]).PropertyName;
				}
				return names;
			}
		}
		public int PropertyCount
		{
			get { return _KeyItems.Count; }
		}
		public PropertyName GetPropertyName(string name)
		{
			int index = (int)_NameIndexMap[name];
			return ((DocumentPropertyKeyItem)(_KeyItems[index])).PropertyName;
		}
		/// <summary>
		/// Works by slot, so it reads the list directly and does not consult the map.
		/// </summary>
		public void GetPropertyInfo(int index, out string name, out DocumentDataType dataType)
		{
			DocumentPropertyKeyItem item = (DocumentPropertyKeyItem)_KeyItems[index];
			name = item.Name;
			dataType = item.Type;
		}
		public DocumentDataType GetPropertyDataType(string name)
		{
			int index = (int)_NameIndexMap[name];
			return ((DocumentPropertyKeyItem)(_KeyItems[index])).Type;
		}
		public string[] GetPropertySelectListItems(string name)
		{
			int index = (int)_NameIndexMap[name];
			return ((DocumentPropertyKeyItem)(_KeyItems[index])).SelectListItems;
		}
		public string GetPropertySelectListText(string name)
		{
			int index = (int)_NameIndexMap[name];
			return ((DocumentPropertyKeyItem)(_KeyItems[index])).SelectListText;
		}
		public void SetPropertySelectListText(string name, string text)
		{
			int index = (int)_NameIndexMap[name];
			((DocumentPropertyKeyItem)(_KeyItems[index])).SelectListText = text;
			OnChanged(EventArgs.Empty);
		}
		/// <summary>
		/// Renaming changes the name on the item, so the entry under the old name is removed and
		/// the map is rebuilt from slot 0.
		/// </summary>
		public void RenameProperty(string oldName, string newName)
		{
			int index = (int)_NameIndexMap[oldName];
			((DocumentPropertyKeyItem)(_KeyItems[index])).PropertyName.Name = newName;
			_NameIndexMap.Remove(oldName);
			ResetNameIndexMap(0);
			OnChanged(EventArgs.Empty);
		}
		public override void CommitObjectData()
		{
			// Three entries are written: the type name, the items as object references in list
			// order, and the name-to-slot map with each slot stored as an Integer scalar parsed
			// from its text.
			AssociatedContext.SaveEntry("propertykey-type", new Scalar(_DocumentObjectTypeName, this.AssociatedContext.DocumentContext));
			OrderedList itemList = new OrderedList(this.AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("propertykey-items", itemList);
			foreach(DocumentPropertyKeyItem item in _KeyItems)
			{
				itemList.SaveEntry(new ObjectReference(item, this.AssociatedContext.DocumentContext));
			}
			KeyedDictionary nameIndexMap = new KeyedDictionary(this.AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("name-index", nameIndexMap);
			foreach(DocumentPropertyKeyItem kp in _KeyItems)
			{
				nameIndexMap.SaveEntry(kp.Name, new Scalar(ScalarType.Integer, _NameIndexMap[kp.Name].ToString(), this.AssociatedContext.DocumentContext));
			}
		}
		public override void LoadObjectData()
		{
			// Items are appended to the list and the map is filled from the saved dictionary
			// rather than rebuilt, so lookups rely on the saved slots matching the saved list
			// order.
			_DocumentObjectTypeName = (string)((Scalar)AssociatedContext.GetEntry("propertykey-type")).Value;
			OrderedList itemList = (OrderedList)AssociatedContext.GetEntry("propertykey-items");
			Saveable[] entries = itemList.Entries;
			foreach(Saveable s in entries)
			{
				ObjectReference or = (ObjectReference)s;
				_KeyItems.Add((DocumentPropertyKeyItem)or.ReferredObject);
			}
			KeyedDictionary nameIndexMap = (KeyedDictionary)AssociatedContext.GetEntry("name-index");
			foreach(Keyable k in nameIndexMap.Keys)
			{
				// An Integer scalar holds a boxed int, which is why its value can be unboxed
				// directly; the key scalar's value is the property name.
				_NameIndexMap[((Scalar)k).Value] = (int)((Scalar)nameIndexMap.GetEntry(k)).Value;
			}
		}
	}
}
