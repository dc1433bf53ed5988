/*
 * Draws a filled rectangle for the diagram, either onto a Graphics surface or as HTML. Render
 * picks the target from the context type and then always calls the base Render. In HTML it writes
 * a positioned DIV, renders each child object into the same context, and then writes a transparent
 * IMG carrying the rectangle's script id. RenderMove acts only for Graphics and paints at
 * MovedRectangle instead of Rectangle.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;

	using Quaratia.Legacy.Version3_1.Drawing;
	using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
	using Quaratia.Legacy.Version3_1.Editors;

	internal class RectangleObject : TextRectangleBase
	{		
		public RectangleObject(PersistableDocument doc) : base(doc)
		{

		}
		public RectangleObject(PersistableDocument doc, Guid id) : base(doc, id)
		{

		}
		
		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramObject:Rectangle";
			}
		}

		public override TextEditCapabilities TextEditCapabilities
		{
			get
			{
				return TextEditCapabilities.FontFamily | TextEditCapabilities.FontSize |
					TextEditCapabilities.Bold | TextEditCapabilities.Italic | TextEditCapabilities.Underline |
					TextEditCapabilities.FontColor | 
					TextEditCapabilities.FillColor | 
					TextEditCapabilities.HorizontalAlignLeft | TextEditCapabilities.HorizontalAlignCenter | TextEditCapabilities.HorizontalAlignRight |
					TextEditCapabilities.VerticalAlignTop | TextEditCapabilities.VerticalAlignMiddle | TextEditCapabilities.VerticalAlignBottom | 
					TextEditCapabilities.BorderColor | 
					TextEditCapabilities.BorderWidth |
					TextEditCapabilities.StyleName;
			}
		}

		public override bool AllowTransparentFillColor
		{
			get
			{
				return true;

			}
		}

		public override void Render(DiagramRenderingContext ctx)
		{
			// Any context type other than Graphics or Html falls through to base.Render alone.
			if(ctx.Type ==DiagramRenderType.Graphics)
			{
				Render(((System.Drawing.Graphics)ctx.Context));
			}
			else if(ctx.Type == DiagramRenderType.Html)
			{
				Render(((HtmlRenderingContext)ctx.Context));
			}
			base.Render(ctx);
		}
		/// <summary>
		/// Writes a DIV using the base styles, then the children's markup, then the IMG overlay,
		/// all into one shared buffer.
		/// </summary>
		private void Render(HtmlRenderingContext hrc)
		{
			hrc.Html.AppendFormat(
				string.Format(@"
<DIV style=""{0};"">
</DIV>", 
					GetBaseStyles(hrc.ContainingReference)));
			foreach(DiagramObject d in this.DiagramObjects)
			{
				// Each child is set as CurrentObject first, so ids it requests are keyed to that
				// child.
				hrc.CurrentObject = d;
				d.Render(new DiagramRenderingContext(hrc, DiagramRenderType.Html));
			}
			// Set back to this rectangle so the IMG id below is generated for the rectangle, not
			// for its last child.
			hrc.CurrentObject = this;
			hrc.Html.AppendFormat(string.Format(@"
<IMG id={0} src=""Resources/transparent.gif"" style=""{1}"">
",
				hrc.CurrentScriptObjectId,
				GetBaseStylesNoBorder(hrc.ContainingReference)));
		}

		/// <summary>
		/// Builds a CSS absolute position and size in the document's HTML units, formatted with
		/// _BaseCulture.
		/// </summary>
		private string GetBaseStylesNoBorder(
			ReferenceDiagramObject containingReference)
		{
			string UnitBaseStr = UnitFunctions.HtmlUnits(this.ContainingDocument.MeasurementUnits);
			DualRectangle rr = this.GetContainingReferenceOffset(containingReference);
			DualRectangle ro = this.GetParentOffsetRectangle();


			// Left is the rectangle's Left plus the parent offset, plus the reference offset when
			// inside a reference. For example, Left 10, parent offset 5 and reference offset 100
			// give 115; with no reference they give 15.
			string baseStyles = 
				string.Format(
				DiagramObject._BaseCulture,
@"position:absolute; left:{0}" + UnitBaseStr + "; top:{1}" + UnitBaseStr + "; width:{2}" + UnitBaseStr + "; height:{3}" + UnitBaseStr + 
					"",
				containingReference == null ?  RoundSingle(this.Rectangle.Left + ro.Left) : RoundSingle(this.Rectangle.Left + ro.Left + rr.Left),
				containingReference == null ? RoundSingle(this.Rectangle.Top + ro.Top) : RoundSingle(this.Rectangle.Top + ro.Top + rr.Top),
				RoundSingle(this.Rectangle.Width),
				RoundSingle(this.Rectangle.Height));
			return baseStyles;
		}

		/// <summary>
		/// Redraws only for Graphics; other context types draw nothing while moving.
		/// </summary>
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if(ctx.Type == DiagramRenderType.Graphics)
			{
				this.RenderMove(((System.Drawing.Graphics)ctx.Context));
			}
		}
		private void Render(System.Drawing.Graphics gfx)
		{
			this.Render(gfx, this.Rectangle);
		}
		private void RenderMove(System.Drawing.Graphics gfx)
		{
			this.Render(gfx, this.MovedRectangle);
		}

		private void Render(
			System.Drawing.Graphics gfx,
			System.Drawing.RectangleF rect)
		{
			// Fills with a SolidBrush of FillColor and disposes the brush after the fill.
			Brush b = new SolidBrush(this.FillColor);
			gfx.FillRectangle(
				b,
				rect);
			b.Dispose();
		}
	}
}
