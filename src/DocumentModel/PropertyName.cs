/*
 * A persistable property name: a text name plus a Guid identifier, both saved as string scalars
 * under "name" and "property-name-id" and read back by LoadObjectData.
 */
using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for PropertyName.
	/// </summary>
	internal class PropertyName : PersistableObject
	{
		private string _Name;
		private Guid _PropertyNameId;
		public PropertyName(PersistableDocument doc) : base(doc)
		{
		}
		public PropertyName(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public override string TypeName
		{
			get { return "Quaratia:PropertyName"; }
		}
		public Guid PropertyNameId
		{
			get { return _PropertyNameId; }
			set { _PropertyNameId = value; }
		}
		public override void CommitObjectData()
		{
			// A null name goes through the string Scalar constructor, which stores an empty
			// string, so it loads back as empty rather than null.
			AssociatedContext.SaveEntry("name", new Scalar(_Name, this.AssociatedContext.DocumentContext));
			// The Guid is saved in its text form and parsed back with new Guid(string) on load.
			AssociatedContext.SaveEntry("property-name-id", new Scalar(_PropertyNameId.ToString(), this.AssociatedContext.DocumentContext));
		}
		public override void LoadObjectData()
		{
			_Name = (string)((Scalar)AssociatedContext.GetEntry("name")).Value;
			// A saved id is read back; a file without one gives the property name a new identifier.
			Scalar id = (Scalar)AssociatedContext.GetEntry("property-name-id");
			_PropertyNameId = (id == null) ? Guid.NewGuid() : new Guid((string)id.Value);
		}
	}
}
