/*
 * Library element whose content is a diagram. A new element creates an empty diagram in its
 * document, drag-and-drop data comes from that diagram, and saving adds a reference to the diagram
 * after the base element's name, parent library and icon.
 */
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.Libraries
{
	internal class DiagramLibraryElement : LibraryElement
	{
		public DiagramLibraryElement( PersistableDocument doc ) :
			base( doc )
		{
			_LibraryDiagram = new Diagram( false, doc );
		}

		/// <summary>
		/// The diagram is left unset here and is filled in by LoadObjectData.
		/// </summary>
		public DiagramLibraryElement( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
		}

		public Diagram LibraryDiagram
		{
			get
			{
				return _LibraryDiagram;
			}
		}

		public override IDataObject DropData
		{
			get
			{
				return LibraryDiagram.GetDataObject();
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramLibraryElement";
			}
		}

        public override void CommitObjectData()
		{
			base.CommitObjectData();

			AssociatedContext.SaveEntry( "library-diagram",
                new ObjectReference( _LibraryDiagram, AssociatedContext.DocumentContext ) );
		}

		public override void LoadObjectData()
		{
			// Base entries are read first, then the diagram, in the same order that
			// CommitObjectData writes them.
			base.LoadObjectData();

			_LibraryDiagram = (Diagram)( (ObjectReference)AssociatedContext.GetEntry( "library-diagram" ) ).ReferredObject;
		}

		private Diagram _LibraryDiagram;
	}
}
