/*
 * Draws a list-box diagram object either onto a Graphics surface or as HTML markup, choosing by
 * the rendering context's type, then passes the context on to the base render. The HTML path
 * writes a SELECT element with one OPTION per entry of Options, marking selected entries and
 * adding the multiple attribute when Multiple is set. The Graphics path paints a sunken frame and
 * a vertical scrollbar in device pixels, then lays out option text row by row inside the frame
 * until height or options run out. RenderMove reuses the same drawing at MovedRectangle, for
 * Graphics contexts only.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal class ListBox : Objects.ListObject
	{
		/// <summary>
		/// Static, so one hatch brush fills the scrollbar track for every ListBox drawn.
		/// </summary>
		private static Brush _ScrollbarBrush = new HatchBrush(HatchStyle.Percent50, SystemColors.ScrollBar,Color.White);


		#region Constructors

		public ListBox(PersistableDocument doc)
			: base(doc)
		{
		}

		public ListBox(PersistableDocument doc, System.Guid id)
			: base(doc, id)
		{
		}
		#endregion

		public override void Render(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
			{
				Render((Graphics)ctx.Context);
			}
			else if(ctx.Type == DiagramRenderType.Html)
			{
				Render((HtmlRenderingContext)ctx.Context);
			}
			
			base.Render (ctx);
		}

		private void Render(HtmlRenderingContext hrc)
		{
			// Placeholders: 0 is the script object id, 1 the base styles, 2 the multiple flag, 3
			// the font styles. size=2 fixes two visible rows.
			hrc.Html.AppendFormat("\r\n<SELECT id={0} size=2 {2} style=\"{1}; {3}\">", hrc.CurrentScriptObjectId, GetBaseStyles(hrc.ContainingReference), Multiple ? "multiple" : "", GetFontStyles());
			
			foreach(SelectObject o in Options)
			{
				// Option text is HTML-encoded; the selected flag becomes a bare attribute or
				// nothing.
				hrc.Html.AppendFormat("\r\n<OPTION {1}>{0}</OPTION>", System.Net.WebUtility.HtmlEncode(o.TextValue), o.Selected ? "selected" : "");
			}
			
			hrc.Html.Append("\r\n</SELECT>\r\n");

		}

		/// <summary>
		/// Only Graphics contexts draw the moved outline. Other contexts draw nothing, and unlike
		/// Render the base method is not called.
		/// </summary>
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
			{
				RenderMove((Graphics)ctx.Context);
			}
			
		}

		private void Render(Graphics gfx)
		{
			Render(gfx, (RectangleF)this.Rectangle);
		}

		private void RenderMove(Graphics gfx)
		{
			Render(gfx, (RectangleF)this.MovedRectangle);
		}

		/// <summary>
		/// Works in two passes. The frame and scrollbar are drawn in device pixels with the
		/// transform reset, then Restore returns to rect's units for the text rows.
		/// </summary>
		private void Render(Graphics gfx, RectangleF rect)
		{
			Brush b = new SolidBrush(ForeColor);
			gfx.FillRectangle(Brushes.White, rect);

			DualRectangle dRect = DrawingFunctions.TransformRectangle(CoordinateSpace.Device, CoordinateSpace.World, rect, gfx);
			Rectangle outer = (Rectangle)dRect;
			// The converted device rectangle is grown by one pixel in width and height before the
			// frame and scrollbar are placed on it.
			outer.Width += 1;
			outer.Height += 1;

			// Saving here lets Restore undo the pixel unit and the reset transform before the text
			// pass.
			GraphicsState gfxState = gfx.Save();

			gfx.PageUnit = GraphicsUnit.Pixel;
			gfx.ResetTransform();

			Brush fill = new SolidBrush(this.FillColor);
			gfx.FillRectangle(fill, outer);
			fill.Dispose();
			
			ControlPaint.DrawBorder3D(gfx, outer, Border3DStyle.Sunken);
			
			DualSize border3DSize = SystemInformation.Border3DSize;
			int scrollbarWidth = SystemInformation.VerticalScrollBarWidth;			

			// Example: with outer at X 10 and width 100, a 2-pixel border and a 17-pixel
			// scrollbar, the track starts at 10 + 100 - 2 - 17 = 91 and spans the height less both
			// borders.
			DualRectangle scrollbarRect = new DualRectangle(outer.X + outer.Width - border3DSize.Width - scrollbarWidth, outer.Y + border3DSize.Height, scrollbarWidth, outer.Height - 2*border3DSize.Height);
			gfx.FillRectangle(_ScrollbarBrush, scrollbarRect);

			// Both buttons are squares as wide as the track, one at its top and one at its bottom.
			DualRectangle upBtn = new DualRectangle(scrollbarRect.X, scrollbarRect.Y, scrollbarRect.Width, scrollbarRect.Width);
			ControlPaint.DrawScrollButton(gfx, (Rectangle)upBtn, ScrollButton.Up, ButtonState.Normal);
			
			DualRectangle downBtn = new DualRectangle(scrollbarRect.X, scrollbarRect.Bottom - scrollbarRect.Width, scrollbarRect.Width, scrollbarRect.Width);
			ControlPaint.DrawScrollButton(gfx, (Rectangle)downBtn, ScrollButton.Down, ButtonState.Normal);
			
			gfx.Restore(gfxState);

			StringFormat sf = new StringFormat();
			sf.Trimming = StringTrimming.Character;

			// Row height for the text pass, taken from measuring one character in the control's
			// font.
			DualSize textSize = (DualSize)gfx.MeasureString("a", Font, 1);

			// Border size and scrollbar rectangle are converted with the opposite space order to
			// rect's conversion, so the text rectangle can be built in rect's own units.
			DualSize pad3DDevice = DrawingFunctions.TransformSize(CoordinateSpace.World, CoordinateSpace.Device, border3DSize, gfx);

			DualRectangle device = DrawingFunctions.TransformRectangle(CoordinateSpace.World, CoordinateSpace.Device, scrollbarRect, gfx);

			// Each text row is inset by the border on the left and top, and narrowed by both
			// borders plus the scrollbar width.
			DualRectangle textRect = new DualRectangle(rect.X + pad3DDevice.Width, rect.Y + pad3DDevice.Height, rect.Width - 2*pad3DDevice.Width - device.Width, textSize.Height);
						
			System.Collections.ArrayList options = this.Options;
			int ptr = 0;

			// ptr walks Options. The loop ends on a null option, which comes from running out of
			// entries or from an entry that is not a SelectObject.
			SelectObject option = ((options.Count > ptr) ? options[ptr++] : null) as SelectObject;
			
			// Rows are drawn only while a whole row fits above rect's bottom, so a partial last
			// row is left out.
			while(textRect.Bottom <= rect.Bottom && option != null)
			{
				if(option.Selected)
				{
					gfx.FillRectangle(SystemBrushes.Highlight, textRect);
					gfx.DrawString(option.TextValue, Font, SystemBrushes.HighlightText, textRect);
				}
				else
				{
					gfx.DrawString(option.TextValue, Font, b, textRect);
				}

				textRect.Y += textSize.Height;

				option = ((options.Count > ptr) ? options[ptr++] : null) as SelectObject;
			}
			b.Dispose();
		}


		public override bool AllowMultiple
		{
			get 
			{ 
				return true;
			}
		}

		#region IDocumentElement Members

		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramObject:ListBox";
			}
		}

		#endregion
	}
}
