/*
 * Models a diagram object as a rectangle anchored at Location and sized by eight resize boxes
 * placed at its corners and edge midpoints. The bottom-right box's Offset is the rectangle's size,
 * and each box's MovementOffset holds its pending drag displacement. When a box raises Move,
 * ProcessResizeBoxMove rebuilds a virtual rectangle in local coordinates, limits it to the minimum
 * size, and repositions every box through SetMovementOffset. MovedRectangle reads that drag state
 * back for move previews. Rendering draws the border and then, depending on the rendering context
 * flags, overlays hatched reference or template masks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Drawing.Drawing2D;


using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	/// <summary>
	/// RectangularDiagramObject abstracts out the more rectangular objects and provides
	/// Rendering and other such functionality.
	/// </summary>
	internal abstract class RectangularDiagramObject : DiagramObject {
		#region Constructor
		/// <summary>
		/// Corner boxes may move on both axes and along their own diagonal, while edge boxes may
		/// move only perpendicular to their edge.
		/// </summary>
		public RectangularDiagramObject(PersistableDocument doc )
			: base( doc )
		{
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.TopLeft,
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown | ResizeBoxMovementFreedom.UpLeft ) );
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.Top,
				ResizeBoxMovementFreedom.UpDown ) );
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.TopRight,
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown | ResizeBoxMovementFreedom.UpRight ) );

			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.Left,
				ResizeBoxMovementFreedom.LeftRight ) );
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.Right,
				ResizeBoxMovementFreedom.LeftRight ) );

			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.BottomLeft,
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown | ResizeBoxMovementFreedom.DownLeft ) );
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.Bottom,
				ResizeBoxMovementFreedom.UpDown ) );
			AddResizeBox( new ResizeBox( doc, ResizeBoxPosition.BottomRight,
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown | ResizeBoxMovementFreedom.DownRight ) );
			// Only this constructor and LoadObjectData hook the Move events; the id constructor
			// relies on LoadObjectData being called after loading.
			AddResizeBoxEvents();
		}
		#endregion
		#region public RectangularDiagramObject( PersistableDocument doc, Guid id )
		public RectangularDiagramObject( PersistableDocument doc, Guid id ) : base( doc, id ) {
		}
		#endregion

		#region MovedRectangle
		/// <summary>
		/// Adds each corner box's pending MovementOffset to its stored Offset. For example, TopLeft
		/// Offset (0,0) moved by (5,5) and BottomRight Offset (100,50) unmoved give a rectangle at
		/// Location+(5,5) sized 95x45.
		/// </summary>
		public override DualRectangle MovedRectangle {
			get {
				RectangleF retRect = RectangleF.Empty;
				ResizeBox topLeft = ResizeBoxes[ResizeBoxPosition.TopLeft];
				ResizeBox bottomRight = ResizeBoxes[ResizeBoxPosition.BottomRight];

				retRect.Location = DrawingFunctions.OffsetPoint( this.Location, topLeft.MovementOffset + topLeft.Offset );
				retRect.Size = bottomRight.MovementOffset + bottomRight.Offset - topLeft.MovementOffset - topLeft.Offset;

				return retRect;
			}
		}
		#endregion
		#region Copy
		/// <summary>
		/// Move handlers are attached to the copy's boxes here because the copy made by the base
		/// class has none connected to its own ResizeBox_Move.
		/// </summary>
		public override DiagramObject Copy( PersistableDocument newDoc ) {
			RectangularDiagramObject retVal;

			retVal = (RectangularDiagramObject)base.Copy( newDoc );

			foreach( ResizeBox rb in retVal.ResizeBoxes ) {
				rb.Move += new EventHandler( retVal.ResizeBox_Move );
			}

			return retVal;
		}
		#endregion
		#region Rect
		/// <summary>
		/// The bottom-right box's Offset from Location is the size; without that box the rectangle
		/// is empty.
		/// </summary>
		public override DualRectangle Rectangle {
			get {
				ResizeBox bottomRight = this.ResizeBoxes[ResizeBoxPosition.BottomRight];
				if( null != bottomRight )
					return new DualRectangle( Location, bottomRight.Offset );
				
				return DualRectangle.Empty;
			}
		}
		#endregion
		#region BoundingRect

		public override DualRectangle BoundingRectangle {
			get { return this.Rectangle; }
		}

		#endregion

		#region IsInsideRectangle
		/// <summary>
		/// Returns true whenever the two rectangles overlap, including when they only share an
		/// edge, not just when this one lies fully within rect.
		/// </summary>
		public override bool IsInsideRectangle(RectangleF rect) {
			RectangleF thisRect = this.Rectangle;
			return	!(thisRect.Right < rect.Left) &&
				!(thisRect.Left > rect.Right) &&
				!(thisRect.Bottom < rect.Top) &&
				!(thisRect.Top > rect.Bottom);

		}
		#endregion

		#region IsAtPoint
		/// <summary>
		/// Edges are inclusive, so a point on the border counts as a hit.
		/// </summary>
		public override bool IsAtPoint(PointF point) {
			RectangleF thisRect = this.Rectangle;
			return	point.X >= thisRect.Left &&
				point.X <= thisRect.Right &&
				point.Y >= thisRect.Top &&
				point.Y <= thisRect.Bottom;
		}
		#endregion
		#region protected virtual void ProcessResizeBoxMove( ResizeBox box )
		/// <summary>
		/// Works in local coordinates: the virtual rectangle starts at (0,0) with the current size,
		/// and the dragged box's offset moves the edges it controls. Left and top drags shift the
		/// origin and shrink the size by the same amount, so the opposite edge stays put.
		/// </summary>
		protected virtual void ProcessResizeBoxMove( ResizeBox box ) {
			DualRectangle vb;
			bool changedLeft, changedTop;
			float minWidth, minHeight;


			vb = new DualRectangle( new PointF( 0, 0 ), this.Size );
			changedTop = false;
			changedLeft = false;

			switch( box.Position ) {
				case ResizeBoxPosition.Bottom:
					vb.Height += box.MovementOffset.Height;
					break;
				case ResizeBoxPosition.BottomLeft:
					vb.Height += box.MovementOffset.Height;
					vb.X += box.MovementOffset.Width;
					vb.Width -= box.MovementOffset.Width;

					changedLeft = true;
					break;
				case ResizeBoxPosition.BottomRight:
					vb.Size += box.MovementOffset;
					break;
				case ResizeBoxPosition.Left:
					vb.X += box.MovementOffset.Width;
					vb.Width -= box.MovementOffset.Width;

					changedLeft = true;
					break;
				case ResizeBoxPosition.Right:
					vb.Width += box.MovementOffset.Width;

                    break;
                case ResizeBoxPosition.Top:
					vb.Y += box.MovementOffset.Height;
					vb.Height -= box.MovementOffset.Height;

					changedTop = true;
					break;
				case ResizeBoxPosition.TopLeft:
					vb.Y += box.MovementOffset.Height;
					vb.Height -= box.MovementOffset.Height;
					vb.X += box.MovementOffset.Width;
					vb.Width -= box.MovementOffset.Width;

					changedLeft = true;
					changedTop = true;
					break;
				case ResizeBoxPosition.TopRight:
					vb.Y += box.MovementOffset.Height;
					vb.Height -= box.MovementOffset.Height;
					vb.Width += box.MovementOffset.Width;

					changedTop = true;
					break;
			}
			// Minimum sizes are skipped while the document loads. When the left edge moved, X is
			// recomputed from the right edge: Size 100 wide, Left dragged +80 gives X=80,
			// Width=20; with MinWidth 30 this becomes X=70, Width=30.
			if( !this.ContainingDocument.Loading ) {
				minWidth = this.MinWidth;
				minHeight = this.MinHeight;
				if( vb.Width < minWidth ) {
					if( changedLeft ) {
						vb.X = vb.Right - minWidth;
					}
					vb.Width = minWidth;
				}
				if( vb.Height < minHeight ) {
					if( changedTop ) {
						vb.Y = vb.Bottom - minHeight;
					}
					vb.Height = minHeight;
				}
			}

			// The dragged box is included, so its own offset is corrected after clamping and all
			// eight boxes stay on one consistent rectangle.
			foreach( ResizeBox rb in this.ResizeBoxes ) {
				SetMovementOffset( rb, vb );
			}
		}
		#endregion
		#region ResizeBox_Move
		private void ResizeBox_Move( object sender, EventArgs e ) {
			this.ProcessResizeBoxMove( (ResizeBox)sender );
		}
		#endregion
		#region protected void SetMovementOffset( ResizeBox box, RectangleF rect )
		/// <summary>
		/// Finds where the box belongs on rect, a corner or an edge midpoint, and stores the
		/// difference from its Offset. For example, a Left box with Offset (0,25) on rect
		/// (70,0,30,50) targets (70,25) and gets MovementOffset (70,0).
		/// </summary>
		protected void SetMovementOffset( ResizeBox box, RectangleF rect ) {
			float middleV, middleH;
			middleV = (rect.Bottom + rect.Top)/2;
			middleH = (rect.Right + rect.Left)/2;
			switch ( box.Position ) {
                case ResizeBoxPosition.Bottom:
					box.MovementOffset = new DualSize( middleH, rect.Bottom ) - box.Offset;
					break;
				case ResizeBoxPosition.BottomLeft:
					box.MovementOffset = new DualSize( rect.Left, rect.Bottom ) - box.Offset;
					break;
				case ResizeBoxPosition.BottomRight:
					box.MovementOffset = new DualSize( rect.Right, rect.Bottom ) - box.Offset;
					break;
				case ResizeBoxPosition.Left:
					box.MovementOffset = new DualSize( rect.Left, middleV ) - box.Offset;
					break;
				case ResizeBoxPosition.Right:
					box.MovementOffset = new DualSize( rect.Right, middleV ) - box.Offset;
					break;
				case ResizeBoxPosition.Top:
					box.MovementOffset = new DualSize( middleH, rect.Top ) - box.Offset;
					break;
				case ResizeBoxPosition.TopLeft:
					box.MovementOffset = new DualSize( rect.Left, rect.Top ) - box.Offset;
					break;
				case ResizeBoxPosition.TopRight:
					box.MovementOffset = new DualSize( rect.Right, rect.Top ) - box.Offset;
					break;
			}
		}
		#endregion
		#region AddResizeBoxEvents()
		private void AddResizeBoxEvents() {
			foreach( ResizeBox rb in ResizeBoxes ) {
				rb.Move += new EventHandler( ResizeBox_Move );
			}
		}
		#endregion
		#region LoadObjectData
		/// <summary>
		/// Re-attaches the Move handlers after base loading, because boxes restored by the id
		/// constructor have none.
		/// </summary>
		public override void LoadObjectData() {
			base.LoadObjectData();
			this.AddResizeBoxEvents();
		}
		#endregion

		#region Reference Renderer
		/// <summary>
		/// Fills the rectangle with the hatched brush and outlines it with a zero-width pen, which
		/// GDI+ draws one pixel wide at any scale.
		/// </summary>
		private void ApplyReferenceMask( Graphics gfx, DualRectangle r ) {
			gfx.FillRectangle( _ReferenceMaskBrush, r );
			gfx.DrawRectangle( _ReferenceMaskPen, r.X, r.Y, r.Width, r.Height );
		}
		/// <summary>
		/// The brushes are static and shared by all instances, so nothing here disposes them.
		/// </summary>
		private static System.Drawing.Brush _TemplateMaskBrush = new System.Drawing.Drawing2D.HatchBrush( System.Drawing.Drawing2D.HatchStyle.Percent50, System.Drawing.Color.FromArgb( 175, System.Drawing.Color.LightGreen ), System.Drawing.Color.Transparent );
		private static System.Drawing.Brush _ReferenceMaskBrush = new System.Drawing.Drawing2D.HatchBrush( System.Drawing.Drawing2D.HatchStyle.Percent50, System.Drawing.Color.FromArgb( 175, System.Drawing.Color.LightPink ), System.Drawing.Color.Transparent );
		
		private void ApplyTemplateMask( Graphics gfx, DualRectangle r ) {
			gfx.FillRectangle( _TemplateMaskBrush, r );
			gfx.DrawRectangle( _TemplateMaskPen, r.X, r.Y, r.Width, r.Height );
		}

		private static System.Drawing.Pen _TemplateMaskPen = new System.Drawing.Pen( _TemplateMaskBrush, 0.0f );
		private static System.Drawing.Pen _ReferenceMaskPen = new System.Drawing.Pen( _ReferenceMaskBrush, 0.0f );
		#endregion

		/// <summary>
		/// Draws the border first so that any mask is painted over it. Masks are added only when
		/// both the mode flag and its matching mask flag are set.
		/// </summary>
		public override void Render( DiagramRenderingContext ctx ) {
			switch( ctx.Type ) {
				case DiagramRenderType.Graphics:
					Graphics gfx = (Graphics)ctx.Context;
					this.Render( gfx );
					if( ctx.ReferenceMode && ctx.MaskReferenceObjects ) {
						this.ApplyReferenceMask( gfx, this.Rectangle );
					}
					if( ctx.TemplateMode && ctx.MaskFixedObjects ) {
						this.ApplyTemplateMask( gfx, this.Rectangle );
					}
					break;
				case DiagramRenderType.Html:
					Render( (HtmlRenderingContext)ctx.Context );
					break;
			}
		}

		private void Render( HtmlRenderingContext hrc ) {}

		/// <summary>
		/// Same as Render but uses the drag preview rectangle; HTML output is not produced for
		/// moves.
		/// </summary>
		public override void RenderMove( DiagramRenderingContext ctx ) {
			switch( ctx.Type ) {
				case DiagramRenderType.Graphics:
					Graphics gfx = (Graphics)ctx.Context;
					this.RenderMove( gfx );
					if( ctx.ReferenceMode && ctx.MaskReferenceObjects ) {
						this.ApplyReferenceMask( gfx, this.MovedRectangle );
					}
					if( ctx.TemplateMode && ctx.MaskFixedObjects ) {
						this.ApplyTemplateMask( gfx, this.MovedRectangle );
					}
					break;
			}
		}
		private void Render( Graphics gfx ) {
			Render( gfx, this.Rectangle );
		}
		private void RenderMove( Graphics gfx ) {
			Render( gfx, this.MovedRectangle );
		}
		#region Render
		/// <summary>
		/// Draws only for objects whose TextEditCapabilities include BorderWidth. A negative
		/// BorderWidth draws nothing, zero uses a one-pixel pen, and a positive value uses the
		/// world-space width from GetWorldBorderSize.
		/// </summary>
		private void Render( Graphics gfx, RectangleF rect ) {
			Pen pen;
			if( ( TextEditCapabilities & TextEditCapabilities.BorderWidth ) > 0 ) {
				if( BorderWidth < 0 ) {
					return;
				}
				if( BorderWidth > 0 ) {
					DualSize borderSize = GetWorldBorderSize( gfx );
					pen = new Pen( BorderColor, borderSize.Width );
				} else {
					pen = new Pen( BorderColor, 0 );
				}
				gfx.DrawRectangle( pen, rect.X, rect.Y, rect.Width, rect.Height );
				pen.Dispose();
			}
		}
		#endregion
	}
}
