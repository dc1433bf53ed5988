/*
 * Carries one document edit and a flag telling handlers whether to set an undo point; both are
 * fixed when the object is built.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
	internal class DocumentEditEventArgs
	{
		private DocumentEdit _Edit;
		private bool _SetUndoPoint;

		public DocumentEditEventArgs(DocumentEdit edit, bool setUndoPoint)
		{
			_Edit = edit;
			_SetUndoPoint = setUndoPoint;
		}

		public DocumentEdit Edit
		{
			get { return _Edit; }
		}

		public bool SetUndoPoint
		{
			get { return _SetUndoPoint; }
		}
	}
}
