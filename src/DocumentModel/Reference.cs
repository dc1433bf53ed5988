/*
 * Defines a page fragment of the reference kind, whose identifier can be reloaded from a stored
 * "reference-identifier" entry. AddReferenceToDocument brings this reference into another design
 * document. If that document has no reference with the same identifier, it copies this one into a
 * new library element and gives it a name not yet used in the reference library. Otherwise it
 * returns the existing reference as it is or, when overwrite is set, copies this one's content
 * over it while keeping the existing name.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.Libraries;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class Reference : PageFragment
	{
		public Reference( PersistableDocument doc, Guid id )
			: base( doc, id )
		{}

		public Reference( PersistableDocument doc )
			: base( false, doc )
		{ }

		protected override PageFragmentType FragmentType
		{
			get{  return PageFragmentType.Reference; }
		}

		public override string TypeName
		{
			get{ return "Quaratia:Master"; }
		}

		public Guid ReferenceIdentifier
		{
			get{ return this.PageFragmentIdentifier; }
		}

		public override PageFragment Copy(PersistableDocument doc)
		{
			Reference newRef = (Reference)base.Copy(doc);

			return newRef;
		}

		public override void CommitObjectData()
		{
			base.CommitObjectData ();
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();

			// The stored identifier is a string parsed as a Guid; without the entry, the
			// identifier set by the base load stands.
			if( this.AssociatedContext.GetEntry( "reference-identifier" ) != null )
				this.SetPageFragmentIdentifier(
					new Guid(
					(string)((Scalar)this.AssociatedContext.GetEntry( "reference-identifier" ) ).Value ) );
		}

		public Reference AddReferenceToDocument( DesignDocument newDesignDoc, bool overwrite )
		{
			Reference existingReference = newDesignDoc.GetReference( this.ReferenceIdentifier );

			if( existingReference == null ) //Add Reference complete
			{
				ReferenceLibraryElement libElement = new ReferenceLibraryElement( newDesignDoc );
				libElement.ContainedReference = (Reference)this.Copy( newDesignDoc );

				// On a clash, the copy's name with " {0}" appended is passed to
				// GetUniqueUnusedName, and the library element takes the resulting name.
				if( newDesignDoc.ReferenceLibrary.HasLibraryElement( libElement.ContainedReference.Name ) )
					libElement.ContainedReference.Name = newDesignDoc.ReferenceLibrary.GetUniqueUnusedName(
					libElement.ContainedReference.Name + " {0}" );

				libElement.Name = libElement.ContainedReference.Name;

				newDesignDoc.ReferenceLibrary.AddElement( libElement );

				return libElement.ContainedReference;
			}

			if( overwrite )
			{
				string oldName = existingReference.Name;
				existingReference.CopyFrom( this );
				// The name read before CopyFrom is put back, so the target document keeps its own
				// name for the reference.
				existingReference.Name = oldName;
				ReferenceDiagramObject.UpdateSizes( existingReference );
				return existingReference;
			}
			return existingReference;
		}
	}
}
