/*
 * Declares what a diagram editor offers: applying document edits, adding objects and links,
 * selecting or clearing objects, showing an object's editor, and reaching its diagram.
 */
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal interface IDiagramEditor
	{
		void ApplyEdit(DocumentEdit edit);
		bool AddObject(DiagramObject obj);
		void AddLink(DiagramObject obj);
		void SelectObject(DiagramObject obj);
		void ShowEditor(DiagramObject obj);
		void SelectObjects(DiagramObjectCollection c);
		void ClearSelection();
		Diagram Diagram{get;}
	}
}
