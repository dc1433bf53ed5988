/*
 * Diagram object drawn like a multi-line text box: in Graphics output it paints a white sunken box
 * with a hatched vertical scrollbar and scroll buttons, and in HTML output it writes a TEXTAREA
 * element. Its text is laid out in the object rectangle minus the scrollbar width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal class TextArea : PlainTextObject
	{
		/// <summary>
		/// New text areas default to white fill, word wrap, top-left alignment and a 10-point
		/// Courier New font.
		/// </summary>
		public TextArea(PersistableDocument doc)
			: base(doc)
		{
			FillColor = Color.White;
			Wordwrap = true;
			HorizontalAlignment = StringAlignment.Near;
			VerticalAlignment = StringAlignment.Near;
			Font = new Font("Courier New", 10f);

		}
		public TextArea(PersistableDocument doc, Guid id)
			: base(doc, id)
		{
		}
		/// <summary>
		/// The system scrollbar width goes through TransformSize from world to device space and is
		/// taken off the right side, so text does not run under the drawn scrollbar.
		/// </summary>
		public override DualRectangle GetTextRectangle(Graphics gfx)
		{
			DualSize size = new DualSize(SystemInformation.VerticalScrollBarWidth, 0);
			DualSize size2 = DrawingFunctions.TransformSize(CoordinateSpace.World, CoordinateSpace.Device, size, gfx);
			DualRectangle rec = Rectangle;
			rec.Width -= size2.Width;
			return rec;
		}
		public override void Render(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
				Render((Graphics)ctx.Context);
			else if (ctx.Type == DiagramRenderType.Html)
				Render((HtmlRenderingContext)ctx.Context);
			base.Render(ctx);
		}
		private void Render(HtmlRenderingContext hrc)
		{
			System.Text.StringBuilder sb = hrc.Html;
			string format = "\r\n<TEXTAREA id={0} style=\"{1}; {3}\">{2}</TEXTAREA>\r\n";
			
			sb.Append(string.Format(format,hrc.CurrentScriptObjectId, GetBaseStyles(hrc.ContainingReference), TextAsHtml,GetFontStyles()));
		}
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
				RenderMove((Graphics)ctx.Context);
		}
		private void Render(Graphics gfx)
		{
			Render(gfx, Rectangle);
		}
		private void RenderMove(Graphics gfx)
		{
			Render(gfx, MovedRectangle);
		}
		/// <summary>
		/// The rectangle is transformed, then drawing happens in pixels with the transform reset,
		/// and Save and Restore put the caller's transform and page unit back. With r = (0, 0, 101,
		/// 51), a border of 2 and a scrollbar width of 17, the strip is (82, 2, 17, 47), the up
		/// button (82, 2, 17, 17) and the down button (82, 32, 17, 17).
		/// </summary>
		private void Render(Graphics gfx, RectangleF rect)
		{
			DualRectangle dr = DrawingFunctions.TransformRectangle(CoordinateSpace.Device, CoordinateSpace.World, rect, gfx);
			Rectangle r = (Rectangle)dr;
			r.Width += 1;
			r.Height += 1;
			GraphicsState oldState = gfx.Save();
			gfx.PageUnit = GraphicsUnit.Pixel;
			gfx.ResetTransform();
			Brush whiteCanvasBrush = new SolidBrush(Color.White);
			gfx.FillRectangle(whiteCanvasBrush, r);
			whiteCanvasBrush.Dispose();
			ControlPaint.DrawBorder3D(gfx, r, Border3DStyle.Sunken);
			DualSize border3dsize = SystemInformation.Border3DSize;
			int vsbwidth = SystemInformation.VerticalScrollBarWidth;
			DualRectangle scrollbarRect = new DualRectangle(r.X+r.Width-border3dsize.Width-vsbwidth,r.Y+border3dsize.Height, vsbwidth, r.Height-2*border3dsize.Height);
			gfx.FillRectangle(_ScrollbarBrush,scrollbarRect);
			DualRectangle upArrowRect=new DualRectangle(scrollbarRect.X,scrollbarRect.Y,scrollbarRect.Width,scrollbarRect.Width);
			ControlPaint.DrawScrollButton(gfx,(Rectangle)upArrowRect,ScrollButton.Up,ButtonState.Normal);
			DualRectangle downArrowRect=new DualRectangle(scrollbarRect.X,scrollbarRect.Bottom-scrollbarRect.Width,scrollbarRect.Width,scrollbarRect.Width);
			ControlPaint.DrawScrollButton(gfx,(Rectangle)downArrowRect,ScrollButton.Down,ButtonState.Normal);
			gfx.Restore(oldState);
		}
		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramObject:TextArea";
			}
		}
		/// <summary>
		/// Shared by all instances: a 50 percent hatch of the system scrollbar colour over white.
		/// </summary>
		static Brush _ScrollbarBrush=new HatchBrush(HatchStyle.Percent50,SystemColors.ScrollBar,Color.White);


	}
}
