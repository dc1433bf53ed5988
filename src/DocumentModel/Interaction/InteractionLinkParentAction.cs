/*
 * Link action that opens its target in the parent window. It overrides only the display texts and
 * type name of InteractionLinkAction, and puts the inherited TargetText into Description.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction {
	using System;

	internal class InteractionLinkParentAction : InteractionLinkAction {
		
		#region Public Constructors

		public InteractionLinkParentAction(PersistableDocument doc) : base(doc) {}
		public InteractionLinkParentAction(PersistableDocument doc, Guid id) : base(doc, id) {}
		
		#endregion

		#region Public Properties

		public override string Description {
			get { return "Open " + TargetText + " in Parent Window"; }
		}

		/// <summary>
		/// Unlike Description, this text is fixed and wraps the word Link in an a tag instead of
		/// using the actual target.
		/// </summary>
		public override string EditorText {
			get { return "Open <a>Link</a> in Parent Window"; }
		}

		public override string TypeName {
			get { return "Quaratia:InteractionLinkParentAction"; }
		}
		
		#endregion
	}
}
