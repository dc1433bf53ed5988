/*
 * A rectangular diagram object that draws another diagram, reached through its contained
 * reference, inside its own bounds. Graphics rendering clips to the rectangle (the current one or,
 * during a move, the moved one) and shifts the origin to its corner before asking the referenced
 * diagram to render; the HTML branch produces no output. The reference is saved as an object
 * reference after the base object's data and read back in the same order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Summary description for TemplateDiagramObject.
	/// </summary>
	internal class TemplateDiagramObject : RectangularDiagramObject
	{
		private Reference _ContainedReference;
		public TemplateDiagramObject(Reference rf, PersistableDocument doc) : base(doc)
		{
			_ContainedReference = rf;
		}
		public TemplateDiagramObject(Reference rf, PersistableDocument doc, Guid id) : base(doc, id)
		{
			_ContainedReference = rf;
		}
		public Reference ContainedReference
		{
			get { return _ContainedReference; }
			set { _ContainedReference = value; }
		}
		public override string TypeName
		{
			get { return "Quaratia:DiagramObject:Reference"; }
		}
		public override void CommitObjectData()
		{
			base.CommitObjectData ();
			AssociatedContext.SaveEntry("contained-reference", new ObjectReference(_ContainedReference, this.AssociatedContext.DocumentContext));
		}
		public override void LoadObjectData()
		{
			base.LoadObjectData ();
			_ContainedReference = (Reference)((ObjectReference)AssociatedContext.GetEntry("contained-reference")).ReferredObject;
		}
		public override void Render(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
				Render((Graphics)ctx.Context);
			else if(ctx.Type == DiagramRenderType.Html)
				Render((HtmlRenderingContext)ctx.Context);
		}
		private void Render(HtmlRenderingContext hrc)
		{

		}
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
				RenderMove((Graphics)ctx.Context);
		}
		private void Render(Graphics gfx)
		{
			Render(gfx, this.Rectangle);
		}
		private void RenderMove(Graphics gfx)
		{
			Render(gfx, this.MovedRectangle);
		}
		private void Render(Graphics gfx, RectangleF rect)
		{
			// Saving the state first lets the clip and translation be undone afterwards, so
			// objects drawn later use the caller's settings.
			GraphicsState oldState = gfx.Save();
			gfx.SetClip(rect);
			gfx.TranslateTransform(rect.X, rect.Y);
			// The inner diagram draws at its own coordinates, which the translation places
			// relative to this object's corner; a rect at (50,30) puts the inner origin there.
			_ContainedReference.Diagram.Render(new DiagramRenderingContext(gfx, DiagramRenderType.Graphics));
			gfx.Restore(oldState);
		}
	}
}
