using System;
using System.Collections;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Describes one custom property: its name, data type and the options for a select list.
	/// </summary>
	internal class DocumentPropertyKeyItem : PersistableObject
	{
		private PropertyName _PropertyName;
		private DocumentDataType _Type;
		private string _SelectListText = "";

		/// <summary>
		/// Create new Document Property Key Item.
		/// </summary>
		/// <param name="doc">Document that owns this Document Property Key Item.</param>
		public DocumentPropertyKeyItem(PersistableDocument doc, string name, DocumentDataType type)
			: base(doc)
		{
			// The name is held in a separate PropertyName object, which is saved by reference
			// rather than as plain text.
			this._PropertyName = new PropertyName(doc);
			this._PropertyName.Name = name;
			this._Type = type;
		}

		/// <summary>
		/// Create Document Property Key Item instance from previously created instance.
		/// </summary>
		/// <param name="doc">Document to which object belongs.</param>
		/// <param name="id">ID of the object.</param>
		public DocumentPropertyKeyItem(PersistableDocument doc, Guid id)
			: base(doc, id)
		{
		}

		public string Name
		{
			get
			{
				return this._PropertyName.Name;
			}
		}

		public DocumentDataType Type
		{
			get
			{
				return _Type;
			}
		}

		public PropertyName PropertyName
		{
			get
			{
				return this._PropertyName;
			}
		}

		/// <summary>
		/// Builds a fresh array on every call.
		/// </summary>
		public string[] SelectListItems
		{
			get
			{
				ArrayList items = new ArrayList();
				// Splitting on both '\r' and '\n' makes a CRLF pair yield an empty piece; dropping
				// empty pieces removes those and any blank lines, so "A\r\nB\r\n" gives {"A",
				// "B"}.
				foreach(string item in this._SelectListText.Split('\n', '\r'))
				{
					if(item.Length > 0)
					{
						items.Add(item);
					}
				}

				return (string[])items.ToArray(typeof(string));
			}
		}

		public string SelectListText
		{
			get
			{
				return this._SelectListText;
			}
			set
			{
				this._SelectListText = value;
			}
		}

		/// <summary>
		/// UI can use this to present a Type name for object in a user interface.
		/// </summary>
		public override string TypeName
		{
			get { return "Quaratia:PropertyKeyItem"; }
		}

		/// <summary>
		/// Call base if overriding.  Stores the data for a document object.
		/// </summary>
		public override void CommitObjectData()
		{
			this.AssociatedContext.SaveEntry("property-name", new ObjectReference(this._PropertyName, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("data-type", new Scalar(DocumentDataTypeFunctions.GetString(_Type), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("select-list", new Scalar(_SelectListText, this.AssociatedContext.DocumentContext));
		}

		/// <summary>
		/// Call base if overriding.  Reloads the data for a document object.
		/// </summary>
		public override void LoadObjectData()
		{
			this._PropertyName = (PropertyName) ((ObjectReference) this.AssociatedContext.GetEntry("property-name")).ReferredObject;
			// The type round-trips through its string form, so GetString and GetDocumentDataType
			// must stay inverse.
			this._Type = DocumentDataTypeFunctions.GetDocumentDataType((string) ((Scalar) this.AssociatedContext.GetEntry("data-type")).Value);
			this._SelectListText = (string) ((Scalar) this.AssociatedContext.GetEntry("select-list")).Value;
		}
	}
}
