/*
 * Stores a free-text description for a persistable object, saved and loaded as the "description"
 * entry.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	using System;
	using System.ComponentModel;

	using Quaratia.Legacy.Version3_1.DocumentModel;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;


	internal class InteractionCase : PersistableObject
	{
		private string _Description;

		public InteractionCase(PersistableDocument doc) : base(doc)
		{
		}
		public InteractionCase(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				_Description = value;
			}
		}
		/// <summary>
		/// Wraps the description in a Scalar bound to this document context and saves it under
		/// "description".
		/// </summary>
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("description",new Scalar(_Description, AssociatedContext.DocumentContext));
		}
		/// <summary>
		/// Reads back the entry CommitObjectData wrote and stores its value's text form.
		/// </summary>
		public override void LoadObjectData()
		{
			_Description = ((Scalar)AssociatedContext.GetEntry("description")).Value.ToString();
		}
		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionCase";
			}
		}
	}
}
