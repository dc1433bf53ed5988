/*
 * Draws a text object as a push button, either as a native-style button on a Graphics surface or
 * as an HTML submit input. Render and RenderMove dispatch on the context type, and RenderMove
 * draws at the dragged rectangle. Render draws the button face first and then calls the base, so
 * the text lands on top. New buttons start with word wrap off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal class Button : PlainTextObject
	{
		public Button(PersistableDocument doc) : base(doc)
		{
			// Set only when creating a new button; the id constructor keeps whatever value the
			// base gives or loading sets.
			Wordwrap = false;
		}

		public Button(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override void Render(DiagramRenderingContext ctx)
		{
			switch (ctx.Type)
			{
				case DiagramRenderType.Graphics:
					this.Render((Graphics)ctx.Context);
					break;
				case DiagramRenderType.Html:
					this.Render((HtmlRenderingContext)ctx.Context);
					break;
			}

			base.Render(ctx);
		}

		private void Render(HtmlRenderingContext hrc)
		{
			StringBuilder sb = hrc.Html;

			// {0} is the script object id, {1} the base styles, {2} the escaped text, {3} the font
			// styles.
			string format = @"
<INPUT id={0} type=submit value=""{2}"" style=""{1}; {3}"">
";

			string id = hrc.CurrentScriptObjectId;

			sb.AppendFormat(
				string.Format(
				format,
					id,
					GetBaseStyles(hrc.ContainingReference),
					TextAsHtml,
					GetFontStyles()
				));
		}

		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
				this.RenderMove((Graphics)ctx.Context);
		}

		private void Render(Graphics gfx)
		{
			this.Render(gfx, Rectangle);
		}

		private void RenderMove(Graphics gfx)
		{
			this.Render(gfx, MovedRectangle);
		}

		private void Render(Graphics gfx, RectangleF rect)
		{
			// Converts the world rectangle to device pixels. Drawing then resets the transform and
			// uses display units at scale 1, so the button's size in pixels is fixed by the
			// converted rectangle. Save/Restore brings back the caller's transform and units.
			DualRectangle newRect = DrawingFunctions.TransformRectangle(
				System.Drawing.Drawing2D.CoordinateSpace.Device,
				System.Drawing.Drawing2D.CoordinateSpace.World,
				(DualRectangle)rect,
				gfx);

			Rectangle buttonRect = (Rectangle)newRect;
			
			// Grows the pixel rectangle by one each way; a converted 80×20 rectangle is drawn as
			// 81×21.
			buttonRect.Width += 1;
			buttonRect.Height += 1;

			System.Drawing.Drawing2D.GraphicsState gs = gfx.Save();

			gfx.ResetTransform();

			gfx.PageUnit = GraphicsUnit.Display;
			gfx.PageScale = 1;

			ControlPaint.DrawButton(
				gfx,
				buttonRect,
				ButtonState.Normal
				);

			gfx.Restore(gs);
		}	
	
		public override bool CanEdit
		{
			get { return true; }
		}

		public override string TypeName
		{
			get { return "Quaratia:DiagramObject:Button"; }
		}
	}
}
