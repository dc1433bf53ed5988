using System;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class SiteTreeMap : TreeMap
	{
		public SiteTreeMap(PersistableDocument doc) : base(doc)
		{
		}

		
		public SiteTreeMap(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override string TypeName
		{
			get { return "Quaratia:SiteTreeMap"; }
		}

		/// <summary>
		/// Saves the page as an object reference and reloads the page it refers to.
		/// </summary>
		protected override Saveable GetSaveable(object data, DocumentPersistenceContext docCtx)
		{
			return new ObjectReference((PersistableObject) data, docCtx);
		}

		protected override object LoadSaveable(Saveable savedData)
		{
			return ((ObjectReference) savedData).ReferredObject;
		}

	}
}
