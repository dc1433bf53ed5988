using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Information about a custom property of the PersistableDocumentClass being deleted.
	/// </summary>
	internal class PropertyDeletedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Both values are set once in the constructor and are read-only afterwards, so handlers
		/// cannot change what was deleted.
		/// </summary>
		string _DeletedPropertyName;
		DocumentDataType _DeletedPropertyType;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="propertyName">The name of the property being deleted.</param>
		/// <param name="type">The type of the property being deleted.</param>
		public PropertyDeletedEventArgs(string propertyName, DocumentDataType type)
		{
			this._DeletedPropertyName = propertyName;
			this._DeletedPropertyType = type;
		}

		/// <summary>
		/// Gets the name of the property being deleted.
		/// </summary>
		public string DeletedPropertyName
		{
			get { return _DeletedPropertyName; }
		}
		/// <summary>
		/// Gets the type of the property being deleted.
		/// </summary>
		public DocumentDataType DeletedPropertyType
		{
			get { return _DeletedPropertyType; }
		}
	}
}
