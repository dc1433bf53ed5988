/*
 * Records a diagram object's invalidation rectangle before and after an edit, so both areas can be
 * repainted. The constructor measures the "before" rectangle. Commit measures the "after" one and
 * then raises the base Committed event. Each measurement draws on a temporary control's Graphics
 * with the parent's current transform applied, and disposes both right away.
 */
using System.Drawing;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{	
	internal class DiagramObjectEdit : DocumentEdit
	{
		private DiagramObject _EditedObject;
		private DualRectangle _ObjectRectangleBeforeEdit;
		private DualRectangle _ObjectRectangleAfterEdit;

		public DiagramObjectEdit(DiagramObject obj)
		{
			_EditedObject = obj;

			Control ctl = new Control();

			Graphics gfx = ctl.CreateGraphics();

			obj.Parent.ApplyCurrentTransform(gfx);

			_ObjectRectangleBeforeEdit = (DualRectangle)obj.GetInvalidRectangle(gfx,true);
			
			gfx.Dispose();
			ctl.Dispose();
		}

		public DiagramObject EditedObject
		{
			get { return _EditedObject; }
		}

		public override void Commit()
		{
			// Measured before base.Commit, so Committed handlers see the new rectangle; RollBack
			// does not remeasure, so the "after" value stays null until the first Commit.
			ResetPostRectangle();
			
			base.Commit();
		}

		protected void ResetPostRectangle()
		{
			Control ctl = new Control();

			Graphics gfx = ctl.CreateGraphics();

			_EditedObject.Parent.ApplyCurrentTransform(gfx);

			_ObjectRectangleAfterEdit = (DualRectangle)_EditedObject.GetInvalidRectangle(gfx,true);

			gfx.Dispose();
			ctl.Dispose();
		}

		public DualRectangle ObjectRectangleBeforeEdit
		{
			get { return _ObjectRectangleBeforeEdit; }
		}

		public DualRectangle ObjectRectangleAfterEdit
		{
			get { return _ObjectRectangleAfterEdit; }
		}

	}
}
