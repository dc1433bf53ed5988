/*
 * Defines an action that opens an interaction target in the current window, and saves and restores
 * that target as a reference entry named "target" after the base action's own data.
 */
using System;
using System.ComponentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	internal class InteractionLinkAction : InteractionAction
	{
		private InteractionTarget _Target = null;

		public InteractionLinkAction(PersistableDocument doc) : base(doc)
		{
			_Target = new InteractionTarget(doc);
		}

		/// <summary>
		/// Leaves _Target null until LoadObjectData sets it from the saved "target" entry.
		/// </summary>
		public InteractionLinkAction(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public InteractionTarget Target
		{
			get { return _Target; }
		}


		public string TargetText
		{
			get
			{
				// Falls back to "Link" when the target has no display text, so Description then
				// reads "Open Link in Current Window".
				return Target.HyperlinkDisplay.Length > 0 ? Target.HyperlinkDisplay : "Link";
			}
		}

		public override string Description
		{
			get
			{
				return "Open " + TargetText + " in Current Window";
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionLinkAction";
			}
		}

		public override void CommitObjectData()
		{
			base.CommitObjectData();
			this.AssociatedContext.SaveEntry("target", new ObjectReference(_Target, this.AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();
			// The "target" entry must be an ObjectReference to an InteractionTarget, or the casts
			// throw.
			_Target = (InteractionTarget) ((ObjectReference) this.AssociatedContext.GetEntry("target")).ReferredObject;
		}
	}
}
