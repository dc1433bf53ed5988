/*
 * A plain-text diagram object drawn as a single-line input box. On a Graphics target it paints a
 * white fill and a sunken 3D border for the current or moved rectangle, then lets the base class
 * render; on an HTML target it appends an INPUT element carrying the object's script id, styles
 * and text. The text area is inset from the bounds by an amount scaled to the current transform.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Summary description for TextBox.
	/// </summary>
	internal class TextBox : PlainTextObject
	{
		public TextBox(PersistableDocument doc) : base(doc)
		{
			// Only new objects turn word wrap off; the Guid constructor does not set it.
			this.Wordwrap = false;
		}

		public TextBox(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}
		public override DualRectangle GetTextRectangle(System.Drawing.Graphics gfx)
		{
			// landmark is the device size of one world unit, so the margins below scale with zoom.
			// With landmark 1x1, a text rectangle at (10,10) sized 100x20 becomes (14,14) sized
			// 94x14, leaving 4 units left and top and 2 right and bottom.
			DualSize landmark = DrawingFunctions.TransformSize(System.Drawing.Drawing2D.CoordinateSpace.World,
				System.Drawing.Drawing2D.CoordinateSpace.Device,
				new DualSize(1.0f, 1.0f),
				gfx);
			DualRectangle textRectangle = base.GetTextRectangle(gfx);
			textRectangle.X += 4.0f*landmark.Width;
			textRectangle.Y += 4.0f*landmark.Height;
			textRectangle.Width -= 6.0f*landmark.Width;
			textRectangle.Height -= 6.0f*landmark.Height;
			return textRectangle;
		}
		public override void Render(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
				Render((Graphics)ctx.Context);
			else if(ctx.Type == DiagramRenderType.Html)
				Render((HtmlRenderingContext)ctx.Context);

			// The box drawing runs before the base call, so whatever the base draws lands on top
			// of the white fill.
			base.Render(ctx);
		}
		private void Render(HtmlRenderingContext hrc)
		{
			StringBuilder sb = hrc.Html;
			// Placeholders are {0} the script object id, {1} the base styles, {2} the text in HTML
			// form and {3} the font styles; {1} and {3} share one style attribute.
			sb.Append(
				String.Format(@"
<INPUT id={0} type=text value=""{2}"" style=""{1}; {3}"">
", hrc.CurrentScriptObjectId, this.GetBaseStyles(hrc.ContainingReference), TextAsHtml, GetFontStyles()));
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
			DualRectangle bounds = DrawingFunctions.TransformRectangle(System.Drawing.Drawing2D.CoordinateSpace.Device,
				System.Drawing.Drawing2D.CoordinateSpace.World,
				rect,
				gfx);
			Rectangle boundsInPx = (Rectangle)bounds;
			boundsInPx.Width += 1;
			boundsInPx.Height += 1;
			Brush whiteBrush = new SolidBrush((System.Drawing.Color.White));
			gfx.FillRectangle(whiteBrush, rect);
			whiteBrush.Dispose();
			// The border is drawn in raw pixels, like the fill's bounds, then the transform is
			// restored.
			System.Drawing.Drawing2D.GraphicsState state = gfx.Save();
			gfx.PageUnit = GraphicsUnit.Pixel;
			gfx.ResetTransform();
			ControlPaint.DrawBorder3D(gfx, boundsInPx, Border3DStyle.Sunken);
			gfx.Restore(state);
		}
		public override string TypeName
		{
			get { return "Quaratia:DiagramObject:TextBox";	}
		}
	}
}
