/*
 * A link action that opens its target in a popup window and persists a reference to that popup as
 * the "popup" entry. The document-only constructor creates a new popup. The Guid constructor
 * leaves _Popup null until LoadObjectData restores it.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Interaction
{
	using System;
	using System.ComponentModel;

	using Quaratia.Legacy.Version3_1.DocumentModel;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;


	internal class InteractionLinkPopupAction : InteractionLinkAction
	{
		private InteractionPopup _Popup;
		public InteractionLinkPopupAction(PersistableDocument doc) : base(doc)
		{
			_Popup = new InteractionPopup(doc);
		}
		public InteractionLinkPopupAction(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}
		public InteractionPopup Popup
		{
			get
			{
				return _Popup;
			}
		}
		public override string Description
		{
			get
			{
				// For a TargetText of "Help", this gives "Open Help in Popup Window".
				return "Open " + this.TargetText + " in Popup Window";
			}
		}
		public override string EditorText
		{
			get
			{
				return "Open <a>Link</a> in <a>Popup</a> Window";
			}
		}
		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionLinkPopupAction";
			}
		}
		public override void CommitObjectData()
		{
			// Base data is saved first, then the popup entry is added to the same context.
			base.CommitObjectData ();
			AssociatedContext.SaveEntry("popup",new ObjectReference(_Popup, AssociatedContext.DocumentContext));
		}
		public override void LoadObjectData()
		{
			base.LoadObjectData ();
			// Expects the "popup" entry to be an ObjectReference to an InteractionPopup; any other
			// type fails the cast.
			_Popup = (InteractionPopup)((ObjectReference)AssociatedContext.GetEntry("popup")).ReferredObject;
		}
	}
}
