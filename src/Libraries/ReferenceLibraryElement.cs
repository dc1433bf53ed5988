/*
 * Library element that wraps a document reference and shows it as a single reference diagram
 * object in the element's library diagram. Assigning ContainedReference rebuilds that diagram with
 * an object sized to the referenced diagram's bounds. Renaming the element also renames the
 * reference, and saving adds the reference after the base entries.
 */
using System.Drawing;

using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.Libraries
{
	internal class ReferenceLibraryElement : DiagramLibraryElement
	{
		public ReferenceLibraryElement( PersistableDocument doc ) :
			base( doc )
		{
		}
		
		public ReferenceLibraryElement( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
		}

		public DocumentModel.Reference ContainedReference
		{
			get
			{
				return _ContainedReference;
			}
			// Clears the library diagram, then drags the new object's bottom-right handle by the
			// referenced diagram's size, with at least 1 unit per side, and resizes the object.
			// For example, a 0.5 by 3 diagram gives a drag of 1 by 3. The value must not be null,
			// because its diagram is read.
			set
			{
				_ContainedReference = value;
				LibraryDiagram.Clear();
				// Resize the reference diagram object to match the contained reference
				ReferenceDiagramObject dobj = new ReferenceDiagramObject( value, LibraryDiagram.ContainingDocument );
				DualSize origOffset = _ContainedReference.Diagram.Bounds.Size;
				DualSize newOffset = new DualSize( System.Math.Max(1f, origOffset.Width), System.Math.Max(1f, origOffset.Height) );
				ResizeBox resizeBox = dobj.ResizeBoxes[ ResizeBoxPosition.BottomRight ];
				resizeBox.MoveBox( (SizeF)newOffset, ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown );
				dobj.Resize();
				// Add the reference diagram object to this diagram
				LibraryDiagram.DiagramObjects.Add( dobj );
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:ReferenceLibraryElement";
			}
		}

		public override string Name
		{
			get
			{
				return base.Name;
			}
			set
			{
				// The reference is renamed before the base setter raises Renamed, so handlers see
				// both names already updated. The reference is renamed only when one is set.
				if ( ! base.Name.Equals( value ) )
				{
				    if (_ContainedReference != null)
				    {
                        _ContainedReference.Name = value;
				    }
				    base.Name = value;
				}
			}
		}

		public override void CommitObjectData()
		{
			base.CommitObjectData();
			AssociatedContext.SaveEntry( "contained-reference",
				new ObjectReference( _ContainedReference, AssociatedContext.DocumentContext ) );
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();

			_ContainedReference = (DocumentModel.Reference)((ObjectReference)AssociatedContext.GetEntry( "contained-reference" )).ReferredObject;
		}

		private DocumentModel.Reference _ContainedReference;
	}
}
