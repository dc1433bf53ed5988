using System;
using System.Text;
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DrawingRectangle = Quaratia.Legacy.Version3_1.Drawing.DualRectangle;
using DrawingSize = Quaratia.Legacy.Version3_1.Drawing.DualSize;
using DrawingPoint = Quaratia.Legacy.Version3_1.Drawing.DualPoint;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Draws a horizontal line through the vertical centre of its rectangle.
	/// </summary>
	internal class HorizontalLine : RectangularDiagramObject
	{

		#region Constructor

		/// <summary>
		/// Initializes a new HorizontalLine.
		/// </summary>
		/// <param name="doc">Document that will contain the new HorizontalLine.</param>
		public HorizontalLine(PersistableDocument doc) : base(doc) 
		{
			// The top and bottom handles are locked, so users can change only the line's width.
			ResizeBoxes[ResizeBoxPosition.Bottom].AllowUserMove = false;
			ResizeBoxes[ResizeBoxPosition.BottomLeft].AllowUserMove = false;
			ResizeBoxes[ResizeBoxPosition.BottomRight].AllowUserMove = false;
			ResizeBoxes[ResizeBoxPosition.Top].AllowUserMove = false;
			ResizeBoxes[ResizeBoxPosition.TopLeft].AllowUserMove = false;
			ResizeBoxes[ResizeBoxPosition.TopRight].AllowUserMove = false;
		}
		/// <summary>
		/// Initializes a new HorizontalLine.
		/// </summary>
		/// <param name="doc">Document that will contain the new HorizontalLine.</param>
		/// <param name="id">Unique ID for the new HorizontalLine.</param>
		public HorizontalLine(PersistableDocument doc, Guid id) : base(doc, id) { }

		#endregion

		#region Properties

		/// <summary>
		/// Gets a human-readable name for this object type.
		/// </summary>
		public override string TypeName
		{
			get	{ return "Quaratia:DiagramObject:HorizontalLine"; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Renders the HorizontalLine to a Graphics object or to an HTML page.
		/// </summary>
		/// <param name="ctx">Rendering context encapsulating a Graphics object or an HtmlWriter.</param>
		public override void Render(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
			{
				Render((Graphics)ctx.Context);
			}
			else if (ctx.Type == DiagramRenderType.Html)
			{
				Render((HtmlRenderingContext)ctx.Context);
				// The base rendering runs only for HTML; graphic rendering does not call it.
				base.Render(ctx);
			}
		}
		/// <summary>
		/// Renders the HorizontalLine to an HTML page.
		/// </summary>
		/// <param name="hrc">HtmlRenderingContext encapsulating an HtmlWriter and other useful info.</param>
		private void Render(HtmlRenderingContext hrc)
		{
			hrc.Html.AppendFormat(
				@"
<DIV id={0} style=""{1};"">
</DIV>
", hrc.CurrentScriptObjectId, GetHLineBaseStyles(hrc.ContainingReference));
		}

		private string GetHLineBaseStyles(ReferenceDiagramObject containingReference)
		{
			string units = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);
			DrawingRectangle refOffset = GetContainingReferenceOffset(containingReference);
			DrawingRectangle parentOffset = GetParentOffsetRectangle();
			float top = this.Rectangle.Top;
			float height = this.Rectangle.Height;
			// Top and height are converted before centring and converted back afterwards when the
			// document does not use pixels.
			if (!units.Equals("px"))
			{
				top = Quaratia.Legacy.Version3_1.Drawing.UnitFunctions.Convert(DiagramUnits.Pixels, ContainingDocument.MeasurementUnits, top);
				height = Quaratia.Legacy.Version3_1.Drawing.UnitFunctions.Convert(DiagramUnits.Pixels, ContainingDocument.MeasurementUnits, height);
			}


			// Place the line at the vertical centre of the object, offset by half the border width.
			top = this.RoundSingle(top + height / 2 - (float)Math.Floor(this.BorderWidth / 2));

			if (!units.Equals("px"))
			{
				top = Quaratia.Legacy.Version3_1.Drawing.UnitFunctions.Convert(ContainingDocument.MeasurementUnits, DiagramUnits.Pixels, top);
			}
			// The DIV's height is the border width, so the box is only as tall as the drawn line.
			// A negative border width leaves out the border style.
			return string.Format(
				_BaseCulture,
				@"position:absolute; left:{0}" + units + "; top:{1}" + units + "; width:{2}" + units + "; height:{3}" + units + "; {4}; ",
				(containingReference == null) ? RoundSingle(Rectangle.Left + parentOffset.Left) : RoundSingle(Rectangle.Left + parentOffset.Left + refOffset.Left),
				(containingReference == null) ? RoundSingle(top + parentOffset.Top) : RoundSingle(top + parentOffset.Top + refOffset.Top),
				RoundSingle(Rectangle.Width),
				RoundSingle(BorderWidth),
				(BorderWidth < 0) ? "" : GetHLineBorderStyles());
		}

		/// <summary>
		/// Gets the CSS border style used to draw the line in HTML.
		/// </summary>
		private string GetHLineBorderStyles()
		{
			// A border width of 0 becomes 1px, so the line still shows as a hairline, as it does
			// on screen.
			return string.Format("BORDER-TOP:{0} {1} {2}",
				"solid",
				(BorderWidth == 0) ? "1px" : BorderWidth.ToString(_BaseCulture) + "px",
				GetHexRgbValue(BorderColor));
		}

		/// <summary>
		/// Renders the HorizontalLine at its moved position to a Graphics object.
		/// </summary>
		/// <param name="ctx">Rendering context encapsulating a Graphics object or an HtmlWriterWriter.</param>
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
			{
				RenderMove((Graphics)ctx.Context);
			}
		}
		/// <summary>
		/// Renders the HorizontalLine with the given Graphics object.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		private void Render(Graphics gfx)
		{
			Render(gfx, Rectangle);
		}
		/// <summary>
		/// Renders the HorizontalLine at its moved position.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		private void RenderMove(Graphics gfx)
		{
			Render(gfx, MovedRectangle);
		}
		/// <summary>
		/// Renders the HorizontalLine at the specified position with the specified Graphics object.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		/// <param name="rect">Position at which to render the HorizontalLine.</param>
		private void Render(Graphics gfx, RectangleF rect)
		{
			// Work out the points
			DrawingPoint p1 = new DrawingPoint(rect.Left, rect.Y + rect.Height / 2);
			// A negative border width means no line is drawn.
			DrawingPoint p2 = new DrawingPoint(rect.Right, rect.Y + rect.Height / 2);
			// Only draw if there's a border to draw
			if (BorderWidth < 0)
			{
				return;
			}

			Pen borderPen;
			// A positive width is converted through GetWorldBorderSize for the current transform
			// before the pen is made.
			if (BorderWidth > 0)
			{                 
				DrawingSize borderSize = this.GetWorldBorderSize(gfx);
				borderPen = new Pen(BorderColor, borderSize.Width);
			}
			else
			{
				// A zero-width GDI+ pen always draws one pixel wide, whatever the transform.
				borderPen = new Pen(BorderColor, 0f);
			}
			gfx.DrawLine(borderPen, p1, p2);
			borderPen.Dispose();
		}

		/// <summary>
		/// Only the border colour and width can be edited.
		/// </summary>
		public override TextEditCapabilities TextEditCapabilities
		{
			get { return TextEditCapabilities.BorderColor | TextEditCapabilities.BorderWidth; }
		}

		#endregion
	}
}
