/*
 * A persistable entry that pairs a value with a selected flag. The value is either a string or a
 * PropertyName. Saving writes a PropertyName as an object reference and any other value as its
 * ToString text, and writes the flag as "True" or "False". Loading decides the value's type from
 * the kind of entry that was saved.
 */
using System;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects.EditorDialogs;

namespace Quaratia.Legacy.Version3_1.DocumentModel {
	internal class SelectObject : PersistableObject {
		#region Fields

		private object _SelObject;
		private bool _Selected;
		#endregion

		#region Construction
		public SelectObject(PersistableDocument doc, object obj, bool select) : base(doc) {
			this._SelObject = obj;
			this._Selected = select;
		}

		public SelectObject(PersistableDocument doc, Guid id) : base(doc, id) {
		}
		#endregion

		#region Properties
		public object Object {
			get { return this._SelObject; }
			set { this._SelObject = value; }
		}

        public string TextValue
        {
            get
            {
                // A string is returned as is. Any other value is cast to PropertyName and its Name
                // is returned.
                if (Object is string)
                    return (string)Object;
                else
                {
                    PropertyName propName = (PropertyName)Object;
                    return propName.Name;
                }
            }
            set
            {
                Object = value;
            }
        }

		public bool Selected {
			get { return this._Selected; }
			set { this._Selected = value; }
		}

		public override string TypeName {
			get { return "Quaratia:SelectObject"; }
		}

		#endregion

		#region Methods
		public SelectObject Copy(PersistableDocument newDoc) {
			// The copy holds the same value instance, not a clone of it.
			SelectObject SelectCopy = (SelectObject)CopyToDocument(newDoc);
			SelectCopy.Object = this.Object;
			SelectCopy.Selected = this.Selected;
			return SelectCopy;
		}
		#endregion

		#region Methods
		public override void CommitObjectData() {
			if (this._SelObject is PropertyName)
				AssociatedContext.SaveEntry("object", new ObjectReference((PropertyName)this.Object, AssociatedContext.DocumentContext));
			else
				AssociatedContext.SaveEntry("object", new Scalar(this._SelObject.ToString(),
					AssociatedContext.DocumentContext));
			// bool.ToString gives "True" or "False", which LoadObjectData compares against.
			AssociatedContext.SaveEntry("selected", new Scalar(this._Selected.ToString(),
				AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData() {
			// Any text other than exactly "False" loads as selected.
			this._Selected = ((Scalar)AssociatedContext.GetEntry("selected")).Value.Equals("False") ? false : true;
			if (AssociatedContext.GetEntry("object") is ObjectReference)
				this._SelObject = (PropertyName)((ObjectReference)AssociatedContext.GetEntry("object")).ReferredObject;
			else
				this._SelObject = (string)((Scalar)AssociatedContext.GetEntry("object")).Value;
		}
		#endregion
	}
}
