/*
 * Draws a vertical line through the horizontal centre of a rectangular diagram object, both on
 * screen and as an absolutely positioned HTML DIV with a left border. The screen path draws from
 * the top to the bottom of the current or the dragged rectangle. The HTML path computes the DIV
 * position from the object's rectangle, its parent offset and an optional containing reference.
 */
using System;
using System.Drawing;
using System.Windows.Forms;



using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	internal class VerticalLine : RectangularDiagramObject {
		/// <summary>
		/// Only the Top and Bottom boxes remain user-draggable, so users can change the line's
		/// length but not its width.
		/// </summary>
		public VerticalLine( PersistableDocument doc )
			: base( doc ) {
			base.ResizeBoxes[ResizeBoxPosition.Left].AllowUserMove = false;
			base.ResizeBoxes[ResizeBoxPosition.BottomLeft].AllowUserMove = false;
			base.ResizeBoxes[ResizeBoxPosition.BottomRight].AllowUserMove = false;
			base.ResizeBoxes[ResizeBoxPosition.Right].AllowUserMove = false;
			base.ResizeBoxes[ResizeBoxPosition.TopLeft].AllowUserMove = false;
			base.ResizeBoxes[ResizeBoxPosition.TopRight].AllowUserMove = false;
		}
		public VerticalLine( PersistableDocument doc, Guid id ) : base( doc, id ) {
		}

		#region TypeName
		public override string TypeName {
			get {
				return "Quaratia:DiagramObject:VerticalLine";
			}
		}
		#endregion

		#region Render
		public override void Render( DiagramRenderingContext ctx ) {
			switch( ctx.Type ) {
				case DiagramRenderType.Graphics:
					this.Render( (Graphics)ctx.Context );
					break;
				case DiagramRenderType.Html:
					Render( (HtmlRenderingContext)ctx.Context );
					// After the DIV is emitted, the base class is called, which for HTML currently
					// emits nothing.
					base.Render( ctx );
					break;
			}
		}
		private void Render( HtmlRenderingContext hrc ) {
			hrc.Html.AppendFormat( string.Format( @"
<DIV id={0} style=""{1};"">
</DIV>
",
				hrc.CurrentScriptObjectId,
				GetVLineBaseStyles( hrc.ContainingReference )
				),
				null,
				null
				);
		}

		/// <summary>
		/// The left position is the rectangle's centre minus half the border width, rounded down.
		/// For example, Left 10, Width 20 and BorderWidth 3 in pixels give 10 + 10 - 1 = 19. For
		/// other units the calculation and rounding happen in document units, and the result is
		/// converted back to pixels.
		/// </summary>
		private string GetVLineBaseStyles( ReferenceDiagramObject containingReference ) {
			string units = UnitFunctions.HtmlUnits( ContainingDocument.MeasurementUnits );

			DualRectangle containingRefRect, elementOffsetRect;
			float left, width;

			containingRefRect = GetContainingReferenceOffset( containingReference );
			elementOffsetRect = GetParentOffsetRectangle();

			left = this.Rectangle.Left;
			width = this.Rectangle.Width;
			if( !units.Equals( "px" ) ) {
				left = UnitFunctions.Convert( DiagramUnits.Pixels, ContainingDocument.MeasurementUnits, left );
				width = UnitFunctions.Convert( DiagramUnits.Pixels, ContainingDocument.MeasurementUnits, width );
			}
			left = RoundSingle( left + width / 2 - (float)Math.Floor( this.BorderWidth / 2 ) );
			if( !units.Equals( "px" ) ) {
				left = UnitFunctions.Convert( ContainingDocument.MeasurementUnits, DiagramUnits.Pixels, left );
			}

			// The DIV width is the border width and its height is the rectangle height. Border
			// styling is omitted when BorderWidth is negative.
			return string.Format( _BaseCulture, @"position:absolute; left:{0}" + units + "; top:{1}" + units + "; width:{2}" + units + "; height:{3}" + units + "; {4}; ",
				containingReference == null ?
					RoundSingle( left + elementOffsetRect.Left ):
					RoundSingle( left + elementOffsetRect.Left + containingRefRect.Left ),
				containingReference == null ?
					RoundSingle( Rectangle.Top + elementOffsetRect.Top ):
					RoundSingle( Rectangle.Top + elementOffsetRect.Top + containingRefRect.Top ),
				RoundSingle( this.BorderWidth ),
				RoundSingle( Rectangle.Height ),
				this.BorderWidth >= 0 ? GetVLineBorderStyles() : ""
				);
		}

		/// <summary>
		/// A zero border width is written as 1px to match the one-pixel screen pen.
		/// </summary>
		private string GetVLineBorderStyles() {
			return string.Format( "BORDER-LEFT:{0} {1} {2}", 
				"solid",
				BorderWidth == 0.0f ? "1px" : BorderWidth.ToString(_BaseCulture) + "px",
				GetHexRgbValue( BorderColor )
				);
		}
		#endregion
		#region RenderMove
		public override void RenderMove( DiagramRenderingContext ctx ) {
			switch( ctx.Type ) {
				case DiagramRenderType.Graphics:
					this.RenderMove( (Graphics)ctx.Context );
					break;
			}
		}

		private void Render( Graphics gfx ) {
			Render( gfx, this.Rectangle );
		}
		private void RenderMove( Graphics gfx ) {
			Render( gfx, this.MovedRectangle );
		}
		/// <summary>
		/// A negative BorderWidth hides the line, zero uses a one-pixel pen, and a positive value
		/// uses the world-space width.
		/// </summary>
		private void Render( Graphics gfx, RectangleF rect ) {
			Pen pen;
			DualPoint top, bottom;

			top = new DualPoint( rect.X + rect.Width/2, rect.Top );
			bottom = new DualPoint( rect.X + rect.Width/2, rect.Bottom );

			if( BorderWidth < 0 ) {
				return;
			}
			if( BorderWidth > 0 ) {
				DualSize borderSize = GetWorldBorderSize( gfx );
				pen = new Pen( this.BorderColor, borderSize.Width );
			} else {
				pen = new Pen( this.BorderColor, 0 );
			}
			gfx.DrawLine( pen, top, bottom );
			pen.Dispose();
		}
		#endregion


		/// <summary>
		/// Only border colour and width are editable for this object.
		/// </summary>
		public override TextEditCapabilities TextEditCapabilities {
			get { return TextEditCapabilities.BorderColor | TextEditCapabilities.BorderWidth; }
		}
	}
}
