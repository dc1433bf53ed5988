/*
 * Abstract base for library items. It holds a name, an icon and the owning library, raises Renamed
 * and LibraryIconChanged when those change, and saves and loads them through the document's saving
 * context. Subclasses supply DropData, and the diagram-based subclasses call these base
 * persistence methods before writing or reading their own entries.
 */
#region Using directives

using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;

using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

#endregion

namespace Quaratia.Legacy.Version3_1.Libraries
{
	internal abstract class LibraryElement : PersistableObject, ILibraryElement
	{
		public abstract IDataObject DropData { get; }

		public event EventHandler Renamed;

		public event EventHandler LibraryIconChanged;

		protected void OnRenamed( EventArgs e )
		{
			if ( Renamed != null )
			{
				Renamed( this, e );
			}
		}

		protected void OnLibraryIconChanged( EventArgs e )
		{
			if ( LibraryIconChanged != null )
			{
				LibraryIconChanged( this, e );
			}
		}

		public LibraryElement( PersistableDocument doc, string name, Image libraryIcon, Library parentLibrary ) :
			base( doc )
		{
			_Name = name;
			_LibraryIcon = libraryIcon;
			_ParentLibrary = parentLibrary;
		}

		protected LibraryElement( PersistableDocument doc ) :
			base( doc )
		{
		}

		protected LibraryElement( PersistableDocument doc, System.Guid id ) :
			base( doc, id )
		{
		}

		public virtual Library ParentLibrary
		{
			get
			{
				return _ParentLibrary;
			}
			set
			{
				_ParentLibrary = value;
			}
		}

		/// <summary>
		/// Setting the icon always raises LibraryIconChanged, even when the same image is assigned
		/// again.
		/// </summary>
		public virtual Image LibraryIcon
		{
			get
			{
				return _LibraryIcon;
			}
			set
			{
				_LibraryIcon = value;
				OnLibraryIconChanged( EventArgs.Empty );
			}
		}
		
		public virtual string Name
		{
			get
			{
				return _Name;
			}
			// Renamed is raised only when the new value differs from the current name, as compared
			// with Equals.
			set
			{
				if ( ! _Name.Equals( value ) )
				{
					_Name = value;
					OnRenamed( EventArgs.Empty );
				}
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:LibraryElement";
			}
		}
		
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry( "name", new Scalar( _Name, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "parent-library", new ObjectReference( _ParentLibrary, AssociatedContext.DocumentContext ) );

			// The icon is optional. It is saved as PNG bytes only when it is set, and
			// LoadObjectData checks for the entry before decoding it.
			if ( _LibraryIcon != null )
			{
				MemoryStream imageBuffer = new MemoryStream();
				_LibraryIcon.Save( imageBuffer, System.Drawing.Imaging.ImageFormat.Png );
				AssociatedContext.SaveEntry( "icon", new BinaryData( imageBuffer, AssociatedContext.DocumentContext ) );
			}
		}

		public override void LoadObjectData()
		{
			_Name = (string)( (Scalar)AssociatedContext.GetEntry( "name" ) ).Value;
			_ParentLibrary = (Library)( ( (ObjectReference)AssociatedContext.GetEntry( "parent-library" ) ).ReferredObject );
			if ( AssociatedContext.GetEntry( "icon" ) != null )
			{
				_LibraryIcon = Image.FromStream( ((BinaryData)AssociatedContext.GetEntry( "icon" )).Data );
			}
		}

		private Image _LibraryIcon;
		private Library _ParentLibrary;
		private string _Name = "";
	}
}
