/*
 * Defines the link action that opens its target in the current window. It supplies the description
 * and editor text for that action, and a fixed type name.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	using System;

	/// <summary>
	/// Summary description for InteractionLinkCurrentAction.
	/// </summary>
	internal class InteractionLinkCurrentAction : InteractionLinkAction
	{
		public InteractionLinkCurrentAction(PersistableDocument doc) : base(doc)
		{
		}

		public InteractionLinkCurrentAction(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override string Description
		{
			get
			{
				return "Open " + TargetText + " in Current Window";
			}
		}

		public override string EditorText
		{
			get
			{
				return "Open <a>Link</a> in Current Window";
			}
		}

		public override string TypeName
		{
			get
			{
				// InteractionTreeMap.CaseContainsActionType and GetAction find this action by
				// comparing this exact string.
				return "Quaratia:InteractionLinkCurrentAction";
			}
		}
	}
}
