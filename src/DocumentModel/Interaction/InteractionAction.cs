/*
 * A persistable document object saved under the name "Quaratia:InteractionAction" that holds no
 * data of its own: its text properties return empty strings and its save and load steps do
 * nothing.
 */
using System;

using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;


namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
    [QuaratiaSaveable("Quaratia:InteractionAction")]
	internal class InteractionAction : PersistableObject
	{
        public InteractionAction(PersistableDocument doc) : base(doc)
        {
		}
		public InteractionAction(PersistableDocument doc, Guid id) : base(doc,id)
		{
		}

		/// <summary>
		/// Returns an empty string here; subclasses may override it to supply their own text.
		/// </summary>
		public virtual string Description
		{
			get
			{
				return "";
			}
		}

		public virtual string EditorText
		{
			get
			{
				return "";
			}
		}

		#region Saving


		public override void CommitObjectData()
		{
		}

		public override void LoadObjectData()
		{
		}

		#endregion

		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionAction";
			}
		}
	}

}
