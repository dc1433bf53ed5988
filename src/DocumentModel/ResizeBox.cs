/*
 * Models one resize handle of a diagram object: a position around the shape or a named Free
 * handle, a committed offset, and a pending movement offset, both in the document's measurement
 * units. MoveBox first stops a drag from crossing the opposite handle in the shared
 * ResizeBoxCollection. It then keeps only the components its movement freedom allows, projecting
 * onto the diagonal between two corner handles where needed, stores the result as the pending
 * movement and raises Move. CommitMovement adds the pending movement to the offset. Both offsets
 * are converted whenever the document's units change, and copies are converted into the target
 * document's units.
 */
#region Using directives

using System;
using System.Drawing;

using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class ResizeBox : PersistableObject
	{

		public ResizeBox( PersistableDocument doc, ResizeBoxPosition pos, ResizeBoxMovementFreedom allowed ) :
			base( doc )
		{
			_Position = pos;
			CheckMovementFreedom( allowed );
			_AllowedMovementFreedom = allowed;
			doc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler( ContainingDocument_MeasurementUnitsChanged );
		}

		/// <summary>
		/// This constructor always creates a Free handle, and a null or empty name throws.
		/// </summary>
		public ResizeBox( PersistableDocument doc, ResizeBoxMovementFreedom allowed, string name ) :
			this( doc,  ResizeBoxPosition.Free, allowed )
		{
			if ( name == null || name.Length == 0 )
			{
				throw new InvalidOperationException( "Only Free positions can have a name, and it must not be an empty string" );
			}
			_Name = name;
		}

		/// <summary>
		/// Used when loading: the position, freedom, name and offset are read later by
		/// LoadObjectData.
		/// </summary>
		public ResizeBox( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
			doc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler( ContainingDocument_MeasurementUnitsChanged );
		}

		/// <summary>
		/// The copy subscribes to the new document's unit changes, converts from this document's
		/// units into the new document's units, and has its Move handlers cleared so the source's
		/// listeners are not notified by the copy.
		/// </summary>
		public virtual ResizeBox Copy( PersistableDocument newDoc )
		{
			ResizeBox returnVal = (ResizeBox)CopyToDocument( newDoc );
			newDoc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler( returnVal.ContainingDocument_MeasurementUnitsChanged );
			returnVal.ConvertUnits( newDoc.MeasurementUnits, ContainingDocument.MeasurementUnits );
			returnVal.Move = null;
			return returnVal;
		}

		/// <summary>
		/// Converts the pending offset as well as the committed one, so a drag in progress keeps
		/// its meaning across a unit change.
		/// </summary>
		private void ConvertUnits( DiagramUnits newUnits, DiagramUnits oldUnits )
		{
			_Offset = UnitFunctions.Convert( newUnits, oldUnits, _Offset );
			_MovementOffset = UnitFunctions.Convert( newUnits, oldUnits, _MovementOffset );
		}

		/// <summary>
		/// The collection must be set before MoveBox is called on a non-Free handle, because
		/// ConstrainMotion and the diagonal cases look up other handles in it.
		/// </summary>
		public void SetCollection( ResizeBoxCollection c )
		{
			_Collection = c;
		}

		/// <summary>
		/// Gives the freedom that MoveBox uses when none is passed: edge handles move along one
		/// axis, corner handles along a diagonal, and Free handles along both axes.
		/// </summary>
		private ResizeBoxMovementFreedom DefaultMovementFreedom
		{
			get
			{
				switch ( _Position )
				{
					case ResizeBoxPosition.Bottom:
						return ResizeBoxMovementFreedom.UpDown;
					case ResizeBoxPosition.BottomLeft:
						return ResizeBoxMovementFreedom.DownLeft;
					case ResizeBoxPosition.BottomRight:
						return ResizeBoxMovementFreedom.DownRight;
					case ResizeBoxPosition.Left:
						return ResizeBoxMovementFreedom.LeftRight;
					case ResizeBoxPosition.Right:
						return ResizeBoxMovementFreedom.LeftRight;
					case ResizeBoxPosition.Top:
						return ResizeBoxMovementFreedom.UpDown;
					case ResizeBoxPosition.TopLeft:
						return ResizeBoxMovementFreedom.UpLeft;
					case ResizeBoxPosition.TopRight:
						return ResizeBoxMovementFreedom.UpRight;
					case ResizeBoxPosition.Free:
						return ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown;
				}
				throw new InvalidOperationException( "Unrecognized position" );
			}
		}

		private void CheckMovementFreedom( ResizeBoxMovementFreedom mov )
		{
		}

		public string Name
		{
			get
			{
				// Only Free handles carry a name, so reading it on any other position throws.
				if ( _Position != ResizeBoxPosition.Free )
				{
					throw new InvalidOperationException( "Only get the name of Free boxes" );
				}
				return _Name;
			}
		}

		public DualSize Offset
		{
			get
			{
				return _Offset;
			}
			set
			{
				_Offset = value;
			}
		}

		public DualSize MovementOffset
		{
			get
			{
				return _MovementOffset;
			}
			set
			{
				_MovementOffset = value;
			}
		}

		public ResizeBoxPosition Position
		{
			get
			{
				return _Position;
			}
		}

		public bool AllowUserMove
		{
			get
			{
				return _AllowUserMove;
			}
			set
			{
				_AllowUserMove = value;
			}
		}

		public ResizeBoxMovementFreedom AllowedMovementFreedom
		{
			get
			{
				return _AllowedMovementFreedom;
			}
			set
			{
				_AllowedMovementFreedom = value;
			}
		}

		/// <summary>
		/// Adds the pending movement to the offset and clears it. For example, offset (2,1) with
		/// movement (0.5,-0.25) becomes offset (2.5,0.75) with movement (0,0).
		/// </summary>
		public void CommitMovement()
		{
			_Offset += _MovementOffset;
			_MovementOffset = (DualSize)SizeF.Empty;
		}

		/// <summary>
		/// Projects a drag onto the line through the offsets of box1 and box2, and returns zero
		/// when the boxes share a width or a height, which also prevents a division by zero. With
		/// flip false the result takes the larger of the drag's height and the height the slope
		/// gives for its width; with flip true it takes the smaller. Example: boxes at (0,0) and
		/// (2,1) give slope 0.5, and a drag of (2,3) with flip false gives calcOffset 1, which is
		/// below 3, so the result is (6,3).
		/// </summary>
		private DualSize GetDiagonalOffset( DualSize offset, ResizeBox box1, ResizeBox box2, bool flip )
		{
			SizeF box1Size = (SizeF)box1.Offset;
			SizeF box2Size = (SizeF)box2.Offset;

			if ( box2Size.Width == box1Size.Width || box2Size.Height == box1Size.Height )
			{
				return (DualSize)new SizeF( 0, 0 );
			}

			// Calculate the slope;
			float slope = ( box2Size.Height - box1Size.Height ) / ( box2Size.Width - box1Size.Width );
			float calcOffset = slope * offset.Width;

			if ( ! flip && calcOffset < offset.Height || flip && calcOffset > offset.Height )
			{
				float newWidth = offset.Height / slope;
				return (DualSize)new SizeF( newWidth, offset.Height );
			}
			else
			{
				return (DualSize)new SizeF( offset.Width, calcOffset );
			}
		}

		/// <summary>
		/// Stops a handle from crossing the handle opposite it. The sign of each component of the
		/// vector from the opposite handle is compared before and after the move, and a component
		/// that would flip is clamped so the handle stops 1/24 unit short on its original side.
		/// Example: a vector width of 2 and a drag width of -3 give a new width of -1, so the drag
		/// width becomes -2 + 1/24. A zero component is never clamped, and Free handles pass
		/// through unchanged.
		/// </summary>
		private DualSize ConstrainMotion( DualSize offset )
		{
			ResizeBox oppBox = null;
			switch ( this.Position )
			{
				case ResizeBoxPosition.Bottom:
					oppBox = _Collection[ ResizeBoxPosition.Top ];
					break;
				case ResizeBoxPosition.BottomLeft:
					oppBox = _Collection[ ResizeBoxPosition.TopRight ];
					break;
				case ResizeBoxPosition.BottomRight:
					oppBox = _Collection[ ResizeBoxPosition.TopLeft ];
					break;
				case ResizeBoxPosition.Left:
					oppBox = _Collection[ ResizeBoxPosition.Right ];
					break;
				case ResizeBoxPosition.Right:
					oppBox = _Collection[ ResizeBoxPosition.Left ];
					break;
				case ResizeBoxPosition.Top:
					oppBox = _Collection[ ResizeBoxPosition.Bottom ];
					break;
				case ResizeBoxPosition.TopLeft:
					oppBox = _Collection[ ResizeBoxPosition.BottomRight ];
					break;
				case ResizeBoxPosition.TopRight:
					oppBox = _Collection[ ResizeBoxPosition.BottomLeft ];
					break;
				case ResizeBoxPosition.Free:
					return offset;
			}

			DualSize newOffset = Offset + offset;
			DualSize newVec = newOffset - oppBox.Offset;

			DualSize vec = Offset - oppBox.Offset;

			if ( newVec.Width * vec.Width < 0 )
			{
				float s = Math.Sign( vec.Width );
				offset.Width = -vec.Width + s * ( 1f / 24 );
			}

			if ( newVec.Height * vec.Height < 0 )
			{
				float s = Math.Sign( vec.Height );
				offset.Height = -vec.Height + s * ( 1f / 24 );
			}

			return offset;
		}

		/// <summary>
		/// Each freedom flag that is set overwrites the earlier result, so with several diagonal
		/// flags only the last one checked takes effect, while LeftRight and UpDown together keep
		/// both components. The result replaces the pending movement instead of adding to it, so
		/// each call gives the total movement since the last CommitMovement.
		/// </summary>
		public void MoveBox( SizeF offset, ResizeBoxMovementFreedom freedom )
		{
			offset = (SizeF)ConstrainMotion( (DualSize)offset );

			SizeF movementOffset = SizeF.Empty;

			if ( ( freedom & ResizeBoxMovementFreedom.LeftRight ) > 0 )
			{
				movementOffset.Width = offset.Width;
			}
			if ( ( freedom & ResizeBoxMovementFreedom.UpDown ) > 0 )
			{
				movementOffset.Height = offset.Height;
			}
			if ( ( freedom & ResizeBoxMovementFreedom.DownLeft ) > 0 )
			{
				movementOffset = (SizeF)GetDiagonalOffset( (DualSize)offset, _Collection[ ResizeBoxPosition.TopLeft ], _Collection[ ResizeBoxPosition.BottomRight ], true );
			}
			if ( ( freedom & ResizeBoxMovementFreedom.DownRight ) > 0 )
			{
				movementOffset = (SizeF)GetDiagonalOffset( (DualSize)offset, _Collection[ ResizeBoxPosition.TopRight ], _Collection[ ResizeBoxPosition.BottomLeft ], true );
			}
			if ( ( freedom & ResizeBoxMovementFreedom.UpLeft ) > 0 )
			{
				movementOffset = (SizeF)GetDiagonalOffset( (DualSize)offset, _Collection[ ResizeBoxPosition.TopLeft ], _Collection[ ResizeBoxPosition.BottomRight ], false );
			}
			if ( ( freedom & ResizeBoxMovementFreedom.UpRight ) > 0 )
			{
				movementOffset = (SizeF)GetDiagonalOffset( (DualSize)offset, _Collection[ ResizeBoxPosition.TopRight ], _Collection[ ResizeBoxPosition.BottomLeft ], false );
			}
			_MovementOffset = (DualSize)movementOffset;
			OnMove( EventArgs.Empty );
		}

		public void MoveBox( SizeF offset )
		{
			MoveBox( offset, DefaultMovementFreedom );
		}

		public void OnMove( EventArgs e )
		{
			if ( Move != null )
			{
				Move( this, e );
			}
		}

		/// <summary>
		/// The pending movement offset is not written, so only movement already committed with
		/// CommitMovement survives a save.
		/// </summary>
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry( "offset-width",
				new Scalar( _Offset.Width, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "offset-height",
				new Scalar( _Offset.Height, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "name", _Name );
			AssociatedContext.SaveEntry( "position", ResizeBoxPositionFunctions.GetString( _Position ) );
			AssociatedContext.SaveEntry( "allowed-movement-freedom", ResizeBoxMovementFreedomFunctions.GetString( _AllowedMovementFreedom ) );
			AssociatedContext.SaveEntry( "allow-user-move", _AllowUserMove.ToString() );
		}

		public override void LoadObjectData()
		{
			_Offset.Width = (float)( ( Scalar )AssociatedContext.GetEntry( "offset-width" ) ).Value;
			_Offset.Height = (float)( ( Scalar )AssociatedContext.GetEntry( "offset-height" ) ).Value;
			// Each string is parsed back with the same helper functions that produced it on save.
			_Name = ( ( Scalar )AssociatedContext.GetEntry( "name" ) ).Value.ToString();
			_Position = ResizeBoxPositionFunctions.GetResizeBoxPosition( ( ( Scalar )AssociatedContext.GetEntry( "position" ) ).Value.ToString() );
			_AllowedMovementFreedom = ResizeBoxMovementFreedomFunctions.GetResizeBoxMovementFreedom( ( ( Scalar )AssociatedContext.GetEntry( "allowed-movement-freedom" ) ).Value.ToString() );

			_AllowUserMove = Boolean.Parse( ( ( Scalar )AssociatedContext.GetEntry( "allow-user-move" ) ).Value.ToString() ) ;
		}

		public override String TypeName
		{
			get
			{
				return "Quaratia:ResizeBox";
			}
		}

		/// <summary>
		/// Converts from the reported old units to the document's current units.
		/// </summary>
		private void ContainingDocument_MeasurementUnitsChanged( object sender, MeasurementUnitsChangedEventArgs e )
		{
			ConvertUnits( ContainingDocument.MeasurementUnits, e.OldUnits );
		}
		public event EventHandler Move;

		Quaratia.Legacy.Version3_1.Drawing.DualSize _Offset = (Quaratia.Legacy.Version3_1.Drawing.DualSize)System.Drawing.SizeF.Empty;

		private Quaratia.Legacy.Version3_1.Drawing.DualSize _MovementOffset;
		private Quaratia.Legacy.Version3_1.Collections.ResizeBoxCollection _Collection;
		private string _Name;
		private ResizeBoxPosition _Position;
		private ResizeBoxMovementFreedom _AllowedMovementFreedom;
		/// <summary>
		/// Handles start out movable by the user, and LoadObjectData overwrites this with the saved
		/// value.
		/// </summary>
		private bool _AllowUserMove = true;
	}
}
