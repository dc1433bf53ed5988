using System;
using System.Drawing;
using System.Windows.Forms;


using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
	/// <summary>
	/// Subclassable abstract class used as a base for all objects that have rectangular
	/// extent and a text area within them.  Subclasses will provide a proper GetEditor implementation
	/// to provide an appropriate editor for their inherited type.
	/// </summary>
	internal abstract class TextObject : RectangularDiagramObject, IEditableObject {
		#region Constructor
		/// <summary>
		/// Auto-sized text takes its height from its content, so the top and bottom handles are
		/// locked and only Left and Right can be dragged.
		/// </summary>
		public TextObject( PersistableDocument doc )
			: base( doc ) {
			if( this.AutoSize ) {
				ResizeBoxes[ResizeBoxPosition.TopLeft].AllowUserMove = false;
				ResizeBoxes[ResizeBoxPosition.TopRight].AllowUserMove = false;
				ResizeBoxes[ResizeBoxPosition.Top].AllowUserMove = false;

				ResizeBoxes[ResizeBoxPosition.BottomLeft].AllowUserMove = false;
				ResizeBoxes[ResizeBoxPosition.BottomRight].AllowUserMove = false;
				ResizeBoxes[ResizeBoxPosition.Bottom].AllowUserMove = false;
			}
		}
		#endregion
		#region public TextObject( PersistableDocument doc, Guid id )
		public TextObject( PersistableDocument doc, Guid id ) : base( doc, id ) {
		}
		#endregion

		#region GetEditor
		public abstract object GetEditor( IDiagramEditor diagEd, out EditMode mode );
		#endregion

		#region event TextRectangleChanged
		public event EventHandler TextRectangleChanged;
		#region protected virtual void OnTextRectangleChanged( EventArgs e )
		protected virtual void OnTextRectangleChanged( EventArgs e ) {
			if( this.TextRectangleChanged != null ) {
				this.TextRectangleChanged( this, e );
			}
		}
		#endregion
		#endregion

		#region properties
		#region CanEdit

		public virtual bool CanEdit {
			get {
				return true;
			}
		}
		#endregion
		#region AutoSize
		public virtual bool AutoSize {
			get { return false; }
		}
		#endregion
		#endregion

		#region methods
		#region Floats
		#region OnStylePropertyChanged( EventArgs e )
		/// <summary>
		/// Style changes such as font can change text size, so auto-sized objects resize first.
		/// This is skipped while loading and before any handles exist.
		/// </summary>
		protected override void OnStylePropertyChanged( EventArgs e ) {
			if( AutoSize && ResizeBoxes.Count > 0 && !ContainingDocument.Loading ) {
				this.ResetSize();
			}
			base.OnStylePropertyChanged( e );
		}
		#endregion
		#region OnParentChanged( EventArgs e )
		/// <summary>
		/// The size is reset only once a parent is present.
		/// </summary>
		protected override void OnParentChanged( EventArgs e ) {
			if( AutoSize && ResizeBoxes.Count > 0 && !ContainingDocument.Loading && Parent != null ) {
				this.ResetSize();
			}
			base.OnParentChanged( e );
		}
		#endregion
		#region ResetSize

		/// <summary>
		/// Subclasses returning true from AutoSize must override this and GetAutoSize; otherwise
		/// the first style or parent change throws.
		/// </summary>
		public virtual void ResetSize() {
			throw new InvalidOperationException( "If you override AutoSize, you must implement this method" );
		}
		#endregion
		#region GetAutoSize( float width )
		protected virtual DualSize GetAutoSize( float width ) {
			throw new InvalidOperationException( "If you override AutoSize, you must implement this method" );
		}
		#endregion
		#endregion

		#region Text Rectangle

		#region GetTextEditorRectangle( Graphics gfx )

		public virtual DualRectangle GetTextEditorRectangle( System.Drawing.Graphics gfx ) {
			return Rectangle;
		}

		#endregion

		#region GetTextRectangle( Graphics gfx )
		/// <summary>
		/// If Overriden in a subclass, method should return the rectangle into
		/// which the text of the object is rendered - that is not necessarily equal
		/// to the diagram object rectangle, but instead is aline with the normal
		/// text rendering.
		/// </summary>
		/// <param name="gfx"></param>
		/// <returns>By default, returns the diagram object rectangle</returns>
		public virtual DualRectangle GetTextRectangle( Graphics gfx ) {
			return Rectangle;
		}
		#endregion

		#region DualPoint GetAlignedLocation( DualRectangle targetRect, DualSize size )
		/// <summary>
		/// Uses the value of VerticalAlignment to adjust the location
		/// of a target rectangle for the required vertical alignment
		/// </summary>
		/// <param name="targetRect">The rectangle required to contain the text</param>
		/// <param name="size">The size required for the text</param>
		/// <returns></returns>
		protected DualPoint GetAlignedLocation( DualRectangle targetRect, DualSize size ) {
			switch( VerticalAlignment ) {
				case StringAlignment.Near: return targetRect.Location;
				case StringAlignment.Center: return new DualPoint( targetRect.X, targetRect.Y + ( targetRect.Height/2 - size.Height/2 ) );
				case StringAlignment.Far: return new DualPoint( targetRect.X, targetRect.Y + ( targetRect.Height - size.Height ) );
				// VerticalAlignment has only these three values, so this line is never reached for
				// a valid value.
				default: throw new InvalidOperationException( "This is to make the compiler happy." );
			}
		}
		#endregion
		#endregion

		#region Copy
		public override DiagramObject Copy( PersistableDocument newDoc ) {
			TextObject retVal;
			retVal = (TextObject)base.Copy( newDoc );
			// The vertical alignment is copied explicitly here in addition to the base copy.
			retVal.VerticalAlignment = VerticalAlignment;
			return retVal;
		}
		#endregion

		#region serialization
		#region CommitObjectData
		public override void CommitObjectData() {
			base.CommitObjectData();
		}
		#endregion
		#region LoadObjectData
		public override void LoadObjectData() {
			base.LoadObjectData();
		}
		#endregion
		#endregion

		#region ProcessResizeBoxMove( ResizeBox box )
		/// <summary>
		/// With AutoSize, a width drag sets the height from GetAutoSize for the new width. The
		/// dragged handle keeps its horizontal movement and is moved vertically to the new
		/// mid-height. Other handles are re-placed around it.
		/// </summary>
		protected override void ProcessResizeBoxMove( ResizeBox box ) {
			DualRectangle virtualRectangle;

			if( !AutoSize ) {
				base.ProcessResizeBoxMove( box );
				return;
			}

			virtualRectangle = new DualRectangle( new PointF( 0, 0 ), Size );

			switch( box.Position ) {
				case ResizeBoxPosition.Left:
					virtualRectangle.X += box.MovementOffset.Width;
					virtualRectangle.Width -= box.MovementOffset.Width;
					break;
				case ResizeBoxPosition.Right:
					virtualRectangle.Width += box.MovementOffset.Width;
					break;
				case ResizeBoxPosition.BottomRight:
					virtualRectangle.Size += box.MovementOffset;
					break;
			}
			if( box.Position == ResizeBoxPosition.Left || box.Position == ResizeBoxPosition.Right ) {
				DualSize autoSize;
				autoSize = GetAutoSize( virtualRectangle.Width );
				virtualRectangle.Height = autoSize.Height;
				box.MovementOffset = new DualSize( box.MovementOffset.Width, autoSize.Height/2 - box.Offset.Height );
			}

			foreach( ResizeBox rb in ResizeBoxes ) {
				// The dragged handle is skipped because its offset was already set above;
				// SetMovementOffset would overwrite the height adjustment.
				if( rb != box ) {
					SetMovementOffset( rb, virtualRectangle );
				}
			}
		}
		#endregion
		#endregion
	}
}
