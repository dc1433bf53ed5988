/*
 * Defines an interaction action with no settings of its own: it passes the document and optional
 * identifier to the base action and returns fixed text for its description, editor label and type
 * name.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionCloseCurrentAction : InteractionAction
	{
		public InteractionCloseCurrentAction(PersistableDocument doc) : base(doc)
		{
		}

		public InteractionCloseCurrentAction(PersistableDocument doc, Guid id) : base(doc, id)
		{}
		

		public override string Description
		{
			get
			{
				return "Close Current Window";
			}
		}

		public override string EditorText
		{
			get
			{
				return "Close Current Window";
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionCloseCurrentAction";
			}
		}
	}
}
