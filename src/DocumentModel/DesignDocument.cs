/*
 * Holds a design document made of a sitemap of pages plus a reference library and a template
 * library, and turns the loaded contents into the structures written back on save. Loading runs
 * LoadObjectData, which reads the sitemap, prototype, report, both libraries and the saved product
 * name from the associated context. OnFinishedLoading then builds the HTML element library, the
 * package infos, a new site tree map and a master tree map from those fields. CommitObjectData
 * writes the maps, generator configurations and package infos, so it must run after
 * OnFinishedLoading; only ConvertFor35Stage2 fills the generator configurations. A new document
 * instead gets a sitemap with one "Home" page and two empty libraries.
 */
using System;
using System.Runtime;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Xml.Serialization;
using Quaratia.Legacy.Version3_1.Libraries;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Generators;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;





namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class DesignDocument : PersistableDocument
	{
		#region Constant Declarations
		#endregion
		/// <summary>
		/// Written under "saved-product-name" on commit. It is restored on load only when that
		/// entry exists; otherwise it stays the empty string.
		/// </summary>
		private string				_SavedProductName			= "";

		#region Field Declarations
		/// <summary>
		/// Filled only by ConvertFor35Stage2, in the order prototype, Word specification, CSV
		/// report. CommitObjectData writes it in that order.
		/// </summary>
		private ArrayList			_GeneratorConfigurations	= new ArrayList();
		/// <summary>
		/// Null until OnFinishedLoading assigns the result of GetPackageInfos. ConvertFor35Stage2
		/// appends to it, so it needs that assignment to have happened first.
		/// </summary>
		private ArrayList			_PackageInfos;
		/// <summary>
		/// Rebuilt from _Sitemap in OnFinishedLoading. CommitObjectData saves it under the
		/// "sitemap" key.
		/// </summary>
		private SiteTreeMap			_SiteMapNew;					
		/// <summary>
		/// Built from the two libraries in OnFinishedLoading and saved under "mastermap".
		/// </summary>
		private MasterTreeMap		_MasterMap;							
		/// <summary>
		/// Either created by the bool constructor or read from the "sitemap" entry in
		/// LoadObjectData.
		/// </summary>
		private Sitemap				_Sitemap;
		private Library				_ReferenceLibrary;
		private Library				_TemplateLibrary;
		private Library				_HtmlLibrary;
		/// <summary>
		/// Both defaults are set only by ConvertFor35Stage2. They are saved as object references
		/// whether or not that method has run.
		/// </summary>
		private GeneratorConfiguration	_DefaultPrototypeConfiguration;
		private GeneratorConfiguration	_DefaultSpecificationConfiguration;
		/// <summary>
		/// Prototype and Report are only read in LoadObjectData. Their settings are copied into the
		/// generator configurations by ConvertFor35Stage2.
		/// </summary>
		private Prototype			_Prototype;
		private Report				_Report;
		#endregion

		#region Event Declarations
		#endregion

		#region Events
		/// <summary>
		/// Raised at the end of LoadHTMLLibrary, after _HtmlLibrary holds the newly built library.
		/// </summary>
		public event EventHandler	HtmlLibraryChanged;
		#endregion

		#region Event Raiser Declarations
		#endregion

		#region Event Raisers
		protected virtual void OnHtmlLibraryChanged( EventArgs e )
		{
			if( HtmlLibraryChanged != null )
				HtmlLibraryChanged( this, e );
		}
		#endregion

		#region Initializers
		/// <summary>
		/// Delegates with init set to true, so a new document starts with a "Home" page.
		/// </summary>
		public DesignDocument() : this( true )
		{
		}

		/// <summary>
		/// Skips the sitemap and library setup. Those fields stay null until LoadObjectData assigns
		/// them.
		/// </summary>
		public DesignDocument( Guid id ) : base( id )
		{
		}

		public DesignDocument( bool init ) : base( init )
		{
			Name		= "Untitled";

			// When init is true, one child is added under the tree's root and its page is named
			// "Home". The root carries no page, which is why DepthFirstPageList skips the first
			// node.
			Sitemap	st	= new Sitemap( this );
			if( init )
			{
				Node	n	;
				Page	p	;
				n			= st.Tree.AddChild();
				p			= st.GetPage( n );
				p.Name		= "Home";
			}
			Sitemap			= st;

			// Both libraries start empty. LoadObjectData replaces them with the loaded ones.
			_ReferenceLibrary	= new Library( this );

			_TemplateLibrary	= new Library( this );

			AttachEvents();
		}


		/// <summary>
		/// Builds a new library of HTML-style sample elements and replaces _HtmlLibrary with it.
		/// Each element follows the same steps: create the object, place it at the origin, and drag
		/// one resize box by a pixel size converted into the document's MeasurementUnits. Resize is
		/// then called, and the object is wrapped in a DiagramLibraryElement with a name and an
		/// icon from the shared icon list. The library is rebuilt from scratch on every call, so
		/// the pixel sizes are reconverted under the current units.
		/// </summary>
		private void LoadHTMLLibrary()
		{
			Library	l	;
			l	= new Library( this );

			DiagramLibraryElement	le	;
			ImageBox				ib	;
			ib			= new ImageBox( l.ContainingDocument );
			ib.Location	= new PointF( 0, 0 );

			// Moving the bottom-right box sets both dimensions; for the image this is a 50 by 50
			// pixel request.
			ResizeBox	rb	= ib.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			ib.LoadDisplayedImage( ImageListContainer.LibraryIconsImageList.Images[ 13 ], "" );

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 50, 50 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			ib.Resize();

			le						= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( ib );
			le.Name					= "Image";
			le.LibraryIcon			= ImageListContainer.LibraryIconsImageList.Images[ 12 ];

			l.AddElement( le );

			RichTextPanel			rtp;
			rtp						= new RichTextPanel( l.ContainingDocument );
			rtp.Location			= new PointF( 0, 0 );

			// The Right box is used with a zero height, so only a width of 150 pixels is requested
			// for the text panel. The hyperlink, checkbox and radio button below use the same
			// pattern.
			rb						= rtp.ResizeBoxes[ ResizeBoxPosition.Right ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 150, 0 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			rtp.Resize();

			le						= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( rtp );
			le.Name					= "Text Panel";
			le.LibraryIcon			= ImageListContainer.LibraryIconsImageList.Images[ 9 ];

			l.AddElement( le );

			Hyperlink				hl;
			// The hyperlink is put into its element before it is positioned and sized. The later
			// steps act on that same object.
			le						= new DiagramLibraryElement( l.ContainingDocument );
			hl						= new Hyperlink( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( hl );
			le.Name					= "Hyperlink";
			le.LibraryIcon			= ImageListContainer.LibraryIconsImageList.Images[ 5 ];

			hl.Location				= new PointF( 0, 0 );
			rb						= hl.ResizeBoxes[ ResizeBoxPosition.Right ];
			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 100, 0 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			hl.Resize();
			l.AddElement( le );

			RectangleObject			ro	;
			ro						= new RectangleObject( l.ContainingDocument );
			ro.Location				= new PointF( 0, 0 );
			rb						= ro.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 175, 75 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			ro.Resize();

			le						= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( ro );
			le.Name					= "Rectangle";
			le.LibraryIcon			= ImageListContainer.LibraryIconsImageList.Images[ 8 ];
			l.AddElement( le );

			Button					b;
			b						= new Button( l.ContainingDocument );
			b.Location				= new PointF( 0, 0 );
			rb						= b.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 87.5f, 25 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			b.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( b );
			le.Name							= "Button";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 2 ];

			l.AddElement( le );

			Table		t;
			t						= new Table( l.ContainingDocument );
			t.Location				= new PointF( 0, 0 );
			rb						= t.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 100, 20 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			t.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( t );
			le.Name							= "Table";

			// The table is sized to 100 by 20 pixels first and is then given 3 rows and 3 columns.
			t.Rows							= 3;
			t.Columns						= 3;

			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 14 ];

			l.AddElement( le );

			TextBox		tb;
			tb						= new TextBox( l.ContainingDocument );
			tb.Location				= new PointF( 0, 0 );
			rb						= tb.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 175, 25 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			tb.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( tb );
			le.Name							= "Text Field";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 11 ];
			l.AddElement( le );

			TextArea	ta;
			ta						= new TextArea( l.ContainingDocument );
			ta.Location				= new PointF( 0, 0 );
			rb						= ta.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 175, 75 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			ta.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( ta );
			le.Name							= "Text Area";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 10 ];
			l.AddElement( le );

			ComboBox	cb;
			cb						= new ComboBox( l.ContainingDocument );
			cb.Location				= new PointF( 0, 0 );
			rb						= cb.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 175, 22 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			// Locks the six handles on the top and bottom edges against user moves. The Left and
			// Right handles are not changed here.
			cb.ResizeBoxes[ ResizeBoxPosition.TopLeft ].AllowUserMove		= false;
			cb.ResizeBoxes[ ResizeBoxPosition.TopRight ].AllowUserMove		= false;
			cb.ResizeBoxes[ ResizeBoxPosition.Top ].AllowUserMove			= false;
			cb.ResizeBoxes[ ResizeBoxPosition.BottomLeft ].AllowUserMove	= false;
			cb.ResizeBoxes[ ResizeBoxPosition.BottomRight ].AllowUserMove	= false;
			cb.ResizeBoxes[ ResizeBoxPosition.Bottom ].AllowUserMove		= false;
			cb.Resize();
			// Clears the drop list's text, as is also done for the list box below.
			cb.Text									= "";

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( cb );
			le.Name							= "Droplist";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 4 ];
			l.AddElement( le );

			ListBox		lb;
			lb						= new ListBox( l.ContainingDocument );
			lb.Location				= new PointF( 0, 0 );
			rb						= lb.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 175, 75 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			lb.Resize();
			lb.Text									= "";

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( lb );
			le.Name							= "List Box";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 6 ];
			l.AddElement( le );

			Checkbox	cbox;
			cbox					= new Checkbox( l.ContainingDocument );
			cbox.Location			= new PointF( 0, 0 );
			rb						= cbox.ResizeBoxes[ ResizeBoxPosition.Right ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 100, 0 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			cbox.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( cbox );
			le.Name							= "Checkbox";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 3 ];
			l.AddElement( le );

			RadioButton	rbtn;
			rbtn					= new RadioButton( l.ContainingDocument );
			rbtn.Location			= new PointF( 0, 0 );
			rb						= rbtn.ResizeBoxes[ ResizeBoxPosition.Right ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 100, 0 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			rbtn.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( rbtn );
			le.Name							= "Radio Button";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 7 ];
			l.AddElement( le );

			HorizontalLine	hline;
			hline					= new HorizontalLine( l.ContainingDocument );
			hline.Location			= new PointF( 0, 0 );
			rb						= hline.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new SizeF( 200, 10 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			hline.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( hline );
			le.Name							= "Horizontal Line";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 15 ];
			l.AddElement( le );

			VerticalLine	vline;
			vline					= new VerticalLine( l.ContainingDocument );
			vline.Location			= new PointF( 0, 0 );
			rb						= vline.ResizeBoxes[ ResizeBoxPosition.BottomRight ];

			// The vertical line's size is passed as a DualSize of 10 by 200, where every other
			// element passes a SizeF.
			rb.MoveBox
				(
				UnitFunctions.Convert( MeasurementUnits, DiagramUnits.Pixels, new DualSize( 10, 200 ) ), 
				ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown 
				);
			vline.Resize();

			le								= new DiagramLibraryElement( l.ContainingDocument );
			le.LibraryDiagram.DiagramObjects.Add( vline );
			le.Name							= "Vertical Line";
			le.LibraryIcon					= ImageListContainer.LibraryIconsImageList.Images[ 16 ];
			l.AddElement( le );


			// Assigned only after every element has been added, so handlers of the event raised
			// next see the complete library.
			_HtmlLibrary	= l;

			OnHtmlLibraryChanged( EventArgs.Empty );			
		}


		#endregion
		/// <summary>
		/// The base handler runs first. The HTML library is then rebuilt, because each of its sizes
		/// was converted from pixels using MeasurementUnits.
		/// </summary>
		protected override void OnMeasurementUnitsChanged(MeasurementUnitsChangedEventArgs e)
		{
			base.OnMeasurementUnitsChanged(e);
			LoadHTMLLibrary();
		}

		#region Attach Events
		void AttachEvents()
		{
		}
		#endregion

		#region Misc Functions
		/// <summary>
		/// Tries format with 1, 2, 3 and so on, and returns the first result that is not a key in
		/// ht. Example: with format "Page {0}" and keys "Page 1" and "Page 2", the tries give "Page
		/// 1", then "Page 2", then "Page 3", which is returned. format needs a {0} placeholder for
		/// the tries to differ from each other.
		/// </summary>
		public string GetUniqueUnusedName( string format, Hashtable ht )
		{
			int		i	= 1;
			while( true )
			{
				string	newid	= string.Format( format, i++ );
				if( !IsNameCollision( newid, ht ) )
				{
					return newid;
				}
			}
		}
		#endregion

		#region PersistableDocument Members

		/// <summary>
		/// The HTML library is built first, then the package infos, the site tree map and the
		/// master map are built from the loaded sitemap and libraries. All of these must exist
		/// before CommitObjectData runs.
		/// </summary>
		protected  override void OnFinishedLoading(EventArgs e)
		{
			LoadHTMLLibrary();
			_PackageInfos			= GetPackageInfos();
			_SiteMapNew				= GetSiteTreeMap() ;
			_MasterMap				= GetMasterTreeMap() ;
			base.OnFinishedLoading (e);
		}

		#endregion

		#region Properties
		/// <summary>
		/// The getter checks whether the containing document holds an annotation for this document.
		/// If it does, base.Name is restored from that annotation's NameOld and the annotation is
		/// removed, so the restore happens once and later reads return base.Name directly. The
		/// removal happens even when GetAnnotation returns null.
		/// </summary>
		public override string Name
		{
			get
			{
				if( ContainingDocument.IsAnnotated( this ) )
				{
					Annotation	v	= ContainingDocument.GetAnnotation( this );
					if( v != null )
					{
						base.Name	= v.NameOld;
					}
					ContainingDocument.RemoveAnnotation( this );
				}
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}
		bool IsNameCollision( string newID, Hashtable ht )
		{
			return ht.ContainsKey( newID );
		}
		public string SavedProductName
		{
			get { return _SavedProductName; }
			set { _SavedProductName = value; }
		}
		public Sitemap Sitemap
		{
			get
			{
				return _Sitemap;
			}
			set
			{
				_Sitemap				= value;
			}
		}	
		/// <summary>
		/// Skips the first node of the depth-first list, which is the tree's root and has no page.
		/// Example: a root with children Home and About gives three nodes and a two-element array
		/// [Home, About].
		/// </summary>
		public Page[] DepthFirstPageList
		{
			get
			{
				Node[]	nodes			= Sitemap.Tree.DepthFirstNodeList;
				Page[]	pages			= new Page[ nodes.Length - 1 ];

				for( int i = 0; i < pages.Length; i++ )
				{
					pages[ i ]			= Sitemap.GetPage( nodes[ i + 1 ] );
				}
				return pages;
			}
		}
		public void PopulateNodeTables( Hashtable nodeTable, Hashtable nameTable, Node n )
		{
		}
		public Library ReferenceLibrary
		{
			get
			{
				return _ReferenceLibrary;
			}
		}
		public Library TemplateLibrary
		{
			get
			{
				return _TemplateLibrary;
			}
		}
		public Library HtmlLibrary
		{
			get
			{
				return _HtmlLibrary;
			}
		}
		#endregion
		#region Stuff to remove
		public Prototype Prototype
		{
			get
			{
				return _Prototype ;
			}
		}
		public Report Report
		{
			get
			{
				return _Report ;
			}
		}
		/// <summary>
		/// Walks the pages in depth-first order and returns the name of the first page whose
		/// diagram's active template equals t. Returns null when no page uses it, including pages
		/// with no active template.
		/// </summary>
		public string TemplateInUse( Template t )
		{
			Page[]		pa			= DepthFirstPageList;
			foreach( Page p in pa )
			{
				if( p.Diagram.ActiveTemplate != null && p.Diagram.ActiveTemplate.Equals( t ) )
				{
					return p.Name;
				}
			}
			return null;
		}
		/// <summary>
		/// Compares by ReferenceIdentifier, not by object identity. The cast requires every element
		/// of the reference library to be a ReferenceLibraryElement.
		/// </summary>
		public bool ContainsReference( Reference r )
		{
			foreach( ILibraryElement le in ReferenceLibrary.Elements )
			{
				ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
				if( r.ReferenceIdentifier == rle.ContainedReference.ReferenceIdentifier )
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Matches on PageFragmentIdentifier. The cast requires every element of the template
		/// library to be a TemplateLibraryElement.
		/// </summary>
		public bool ContainsTemplate( Template t )
		{
			foreach( ILibraryElement le in TemplateLibrary.Elements )
			{
				TemplateLibraryElement	tle		= (TemplateLibraryElement)le;
				if( t.PageFragmentIdentifier == tle.ContainedTemplate.PageFragmentIdentifier )
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A linear search that returns the first template element with a matching identifier, or
		/// null when there is none. The two lookups below search the reference library the same
		/// way.
		/// </summary>
		public TemplateLibraryElement GetTemplateLibraryElement( Guid pfIdentifier )
		{
			foreach( ILibraryElement le in TemplateLibrary.Elements )
			{
				TemplateLibraryElement	tle		= (TemplateLibraryElement)le;
				if( pfIdentifier == tle.ContainedTemplate.PageFragmentIdentifier )
				{
					return tle;
				}
			}
			return null;
		}
		public ReferenceLibraryElement GetReferenceLibraryElement( Guid refIdentifier )
		{
			foreach( ILibraryElement le in ReferenceLibrary.Elements )
			{
				ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
				if( refIdentifier == rle.ContainedReference.ReferenceIdentifier )
				{
					return rle;
				}
			}
			return null;
		}
		public Reference GetReference( Guid refIdentifier )
		{
			foreach( ILibraryElement le in ReferenceLibrary.Elements )
			{
				ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
				if( refIdentifier == rle.ContainedReference.ReferenceIdentifier )
				{
					return rle.ContainedReference;
				}
			}
			return null;
		}
		/// <summary>
		/// Template diagrams are searched before pages, so when both use r, the template's name is
		/// returned. Matching here uses Equals on the contained reference rather than comparing
		/// identifiers.
		/// </summary>
		public string ReferenceInUse( Reference r )
		{
			foreach( ILibraryElement le in TemplateLibrary.Elements )
            {
                TemplateLibraryElement  tle     = (TemplateLibraryElement)le;
                foreach( DiagramObject o in tle.ContainedTemplate.Diagram.DiagramObjects )
                {
                    if( typeof( ReferenceDiagramObject ).IsInstanceOfType( o ) )
                    {
                        ReferenceDiagramObject  rdo     = (ReferenceDiagramObject)o;
                        if( rdo.ContainedReference.Equals( r ) )
                        {
                            return tle.Name;
                        }
                    }
                }
            }
			Page[]	pages	= DepthFirstPageList;
			foreach( Page p in pages )
			{
                foreach( DiagramObject o in p.Diagram.DiagramObjects )
                {
                    if( typeof( ReferenceDiagramObject ).IsInstanceOfType( o ) )
                    {
                        ReferenceDiagramObject  rdo     = (ReferenceDiagramObject)o;
                        if( rdo.ContainedReference.Equals( r ) )
                        {
                            return p.Name;
                        }
                    }
                }
			}
			return null;
		}
		/// <summary>
		/// Gives every page, reference and template a new annotation of field-set type
		/// "PageFragment" that stores its Notes under "Default"; any existing annotation is
		/// replaced. It then creates the three generator configurations and fills them from
		/// Prototype and Report. Finally it appends three package infos, so it needs LoadObjectData
		/// and OnFinishedLoading to have run first.
		/// </summary>
		public void ConvertFor35Stage2()
		{
			//Create annotation on every page fragment
			foreach( PageFragment cv in DepthFirstPageList )
			{
				cv.Annotation	= new Annotation( cv.ContainingDocument, cv );
				cv.Annotation.AnnotationFieldSetType						= "PageFragment";
				cv.Annotation.SetPropertyValue( 
					"Default", 
					cv.Notes, 
					PageFragmentAnnotationFieldSet.PropertyKey );
			}

			foreach( ILibraryElement le in ReferenceLibrary.Elements )
			{
				ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
				Reference	r	= rle.ContainedReference;
				r.Annotation	= new Annotation( r.ContainingDocument, r );
				r.Annotation.AnnotationFieldSetType						= "PageFragment";
				r.Annotation.SetPropertyValue( 
					"Default", 
					r.Notes, 
					PageFragmentAnnotationFieldSet.PropertyKey );
			}
			foreach( ILibraryElement le in TemplateLibrary.Elements )
			{
				TemplateLibraryElement	tle		= (TemplateLibraryElement)le;
				Template	t	= tle.ContainedTemplate;
				t.Annotation	= new Annotation( t.ContainingDocument, t );
				t.Annotation.AnnotationFieldSetType						= "PageFragment";
				t.Annotation.SetPropertyValue( 
					"Default", 
					t.Notes, 
					PageFragmentAnnotationFieldSet.PropertyKey );
			}

			//Generate default generators from old data
			HtmlPrototypeGeneratorConfiguration	protoGen	= new HtmlPrototypeGeneratorConfiguration( this );
			Word2000SpecificationGeneratorConfiguration	wordSpecGen	= new Word2000SpecificationGeneratorConfiguration( this );
			CsvAnnotationReportGeneratorConfiguration	csvReportGen	= new CsvAnnotationReportGeneratorConfiguration( this );
	
			// The CSV report configuration is registered in the list but is not made a default.
			_DefaultPrototypeConfiguration		= protoGen;
			_DefaultSpecificationConfiguration	= wordSpecGen;

			_GeneratorConfigurations.Add( protoGen );
			_GeneratorConfigurations.Add( wordSpecGen );
			_GeneratorConfigurations.Add( csvReportGen );

			// LinkStyle is converted between two enum types by its numeric value.
			protoGen.DestinationFolder	= Prototype.DestinationFolder;
			protoGen.ShowAnnotations	= Prototype.ShowAnnotations;
			protoGen.RichTextAsImage	= Prototype.RichTextAsImage;
			protoGen.LinkStyle			= (Generators.PrototypeLinkStyle)Prototype.LinkStyle;
			protoGen.UseLabels			= Prototype.UseLabels;
			protoGen.ElementFields		= Prototype.ElementFields;

			wordSpecGen.ReportPath		= Report.ReportPath;
			wordSpecGen.NumberDocs		= Report.NumberDocs;
			SelectObject				linkSelect			= null;
			SelectObject				interactionsSelect	= null;
			// Finds the field select objects whose text is "Link" or "Interactions". If several
			// match the same text, the last one found is kept.
			foreach( SelectObject so in Report.ElementTableFieldsNoInitialize )
			{
				if( so.TextValue == "Link" )
				{
					linkSelect							= so;
				}
				else if( so.TextValue == "Interactions" )
				{
					interactionsSelect					= so;
				}
			}
			// With only "Link" present, it is simply renamed to "Interactions". When both are
			// present, the existing "Interactions" property key and its select object become
			// "Interactions1" first, and "Link" then takes "Interactions". Example: fields [Link,
			// Interactions] become [Interactions, Interactions1].
			if( linkSelect != null )
			{
				if( interactionsSelect == null )
				{
					linkSelect.TextValue			= "Interactions";
				}
				else
				{
					DiagramObjectAnnotationFieldSet.PropertyKey.RenameProperty( "Interactions", "Interactions1" );
					linkSelect.TextValue			= "Interactions";
					interactionsSelect.TextValue	= "Interactions1";
				}
			}
			// The Word configuration receives the same list the loop just edited, including any
			// renamed entries.
			wordSpecGen.AnnotationPropertyNameSelectObjects	= Report.ElementTableFieldsNoInitialize;

			// These three package infos get empty preview streams, unlike the thumbnail previews
			// made by GetPackageInfos.
			PackageInfo		wordSpecPackageInfo	= new PackageInfo( this );
			wordSpecPackageInfo.Package			= _DefaultSpecificationConfiguration;
			wordSpecPackageInfo.PackageName		= "Word Spec 1";
			wordSpecPackageInfo.Preview			= new MemoryStream();

			PackageInfo		protoPackageInfo	= new PackageInfo( this );
			protoPackageInfo.Package			= _DefaultPrototypeConfiguration;
			protoPackageInfo.PackageName		= "Html Prototype 1";
			protoPackageInfo.Preview			= new MemoryStream();

			PackageInfo		csvReportPackageInfo	= new PackageInfo( this );
			csvReportPackageInfo.Package			= csvReportGen;
			csvReportPackageInfo.PackageName		= "Csv Report 1";
			csvReportPackageInfo.Preview			= new MemoryStream();

			// Appended after the page, reference and template package infos, in the order Word,
			// prototype, CSV.
			_PackageInfos.Add( wordSpecPackageInfo );
			_PackageInfos.Add( protoPackageInfo );
			_PackageInfos.Add( csvReportPackageInfo );
		}

		/// <summary>
		/// Copies the old tree's structure into the new map. Each child of oldNode gets a new child
		/// of newNode, and that new child is assigned the old node's page. The method recurses only
		/// into nodes that have children, so the recursion depth equals the tree's depth.
		/// </summary>
		private void GetSiteTreeMapHelper( SiteTreeMap newStm, Sitemap oldSm, Node newNode, Node oldNode )
		{
			foreach( Node n in oldNode.Children )
			{
				Node	childNewNode	= newNode.AddChild();
				Page	page			= oldSm.GetPage( n );
				newStm.AssignObjectToNode( childNewNode, page );
				if( !n.IsLeafNode )
				{
					GetSiteTreeMapHelper( newStm, oldSm, childNewNode, n );

				}
			}
		}
		/// <summary>
		/// Both walks start at the roots. The new root, like the old one, is not assigned a page.
		/// </summary>
		private SiteTreeMap GetSiteTreeMap()
		{
			SiteTreeMap	newStm		= new SiteTreeMap( this );
			GetSiteTreeMapHelper( newStm, Sitemap, newStm.Tree, Sitemap.Tree );
			return newStm;
		}
		/// <summary>
		/// Adds a "References" group node when the reference library is not empty, holding one
		/// child per reference. A "Templates" group is skipped when the library's only element is a
		/// blank template, and blank templates are also left out inside the group. Example: [blank,
		/// T1] gives Templates with only T1; [blank] alone gives no Templates node.
		/// </summary>
		private MasterTreeMap GetMasterTreeMap()
		{
			MasterTreeMap	mtm		= new MasterTreeMap( this );
			Node			n;
			if( _ReferenceLibrary.Elements.Length > 0 )
			{
				n				= mtm.Tree.AddChild();
				mtm.AssignObjectToNode( n, "References" );
				foreach( ILibraryElement le in _ReferenceLibrary.Elements )
				{
					ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
					Node	childNode				= n.AddChild();
					mtm.AssignObjectToNode( childNode, rle.ContainedReference  );
				}
			}
			if( _TemplateLibrary.Elements.Length > 0 )
			{
				if( _TemplateLibrary.Elements.Length != 1 || !( (TemplateLibraryElement)_TemplateLibrary.Elements[ 0 ] ).IsBlank )
				{
					n				= mtm.Tree.AddChild();
					mtm.AssignObjectToNode( n, "Templates" );
					foreach( ILibraryElement le in _TemplateLibrary.Elements )
					{
						TemplateLibraryElement	tle		= (TemplateLibraryElement)le;
						if( !tle.IsBlank )
						{
							Node	childNode				= n.AddChild();
							mtm.AssignObjectToNode( childNode, tle.ContainedTemplate  );
						}
					}
				}
			}
			return mtm;
		}
		/// <summary>
		/// Collects the pages in depth-first order, skipping nodes without a page such as the root,
		/// then every reference, then every template. Each item is wrapped in a package info:
		/// references get a MasterPackageInfo with its default mode, templates get a
		/// MasterPackageInfo in Background mode, and pages get a plain PackageInfo.
		/// </summary>
		private ArrayList GetPackageInfos()
		{
			ArrayList	components		= new ArrayList();
			Node[]		nodes			= Sitemap.Tree.DepthFirstNodeList;
			foreach( Node n in nodes )
			{
				Page	p				= Sitemap.GetPage( n );
				if( p != null )
				{
					components.Add( p );
				}
			}
			foreach( ILibraryElement le in _ReferenceLibrary.Elements )
			{
				ReferenceLibraryElement	rle		= (ReferenceLibraryElement)le;
				components.Add( rle.ContainedReference );
			}
			foreach( ILibraryElement le in _TemplateLibrary.Elements )
			{
				TemplateLibraryElement	rle		= (TemplateLibraryElement)le;
				components.Add( rle.ContainedTemplate );
			}
			ArrayList	packageInfos	= new ArrayList();
			foreach( PageFragment pf in components )
			{
				PackageInfo	pi			= null;
				if( pf is Reference )
				{
					pi						= new MasterPackageInfo( this );
				}
				else if( pf is Template )
				{
					pi						= new MasterPackageInfo( this );
					( (MasterPackageInfo)pi ).Mode	= MasterMode.Background;
				}
				else
				{
					pi						= new PackageInfo( this );
				}

				pi.Package				= pf;
                pi.PackageName          = pf.Name;
				// The 128 by 128 thumbnail is saved into memory as JPEG and the bitmap is disposed
				// right away. The stream stays open as the preview, with its position left at the
				// end of the written data.
				Bitmap	b				= pf.GetThumbnail( 128, 128 );
				MemoryStream	ms		= new MemoryStream();
				b.Save
					(
					ms,
					System.Drawing.Imaging.ImageFormat.Jpeg
					);
				b.Dispose();
				pi.Preview				= ms;
				
				packageInfos.Add( pi );
			}
			return packageInfos;
		}
		/// <summary>
		/// The base data is written first, then the entries for this document. The value written
		/// under "sitemap" is the rebuilt site tree map, and "name" is written as an empty scalar
		/// rather than as the Name value.
		/// </summary>
		public override void CommitObjectData()
		{
			base.CommitObjectData();

			AssociatedContext.SaveEntry( "sitemap", new ObjectReference( _SiteMapNew, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "mastermap", new ObjectReference( _MasterMap, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "saved-product-name", _SavedProductName );
			AssociatedContext.SaveEntry( "name", new Scalar( "", AssociatedContext.DocumentContext ) );

			// Each ordered list is saved into the context before it is filled. Its entries are
			// then added through the list itself, in collection order.
			OrderedList		generatorConfigurationsList	= new OrderedList( AssociatedContext.DocumentContext );
			AssociatedContext.SaveEntry( "generator-configurations", generatorConfigurationsList );

			foreach( GeneratorConfiguration gc in _GeneratorConfigurations )
			{
				generatorConfigurationsList.SaveEntry( new ObjectReference( gc, AssociatedContext.DocumentContext ) );
			}
			AssociatedContext.SaveEntry( "default-prototype-configuration", new ObjectReference( _DefaultPrototypeConfiguration, AssociatedContext.DocumentContext ) );
			AssociatedContext.SaveEntry( "default-specification-configuration", new ObjectReference( _DefaultSpecificationConfiguration, AssociatedContext.DocumentContext ) );

			// Iterating _PackageInfos requires OnFinishedLoading to have assigned it; a null list
			// throws here.
			ArrayList		pil				= _PackageInfos;
			OrderedList		piList			= new OrderedList( AssociatedContext.DocumentContext );
			AssociatedContext.SaveEntry( "package-infos", piList );
						
			foreach( PackageInfo p in pil )
			{
				piList.SaveEntry( new ObjectReference( p, AssociatedContext.DocumentContext ) );
			}
		}

		/// <summary>
		/// The five object entries are cast and dereferenced directly, so each must be present with
		/// the expected type. Only "saved-product-name" is treated as optional.
		/// </summary>
		public override void LoadObjectData()
		{
			base.LoadObjectData();
			_Sitemap				= (Sitemap)((ObjectReference)AssociatedContext.GetEntry( "sitemap" )).ReferredObject ;
			_Prototype				= (Prototype)((ObjectReference)AssociatedContext.GetEntry( "prototype" )).ReferredObject ;
			_Report					= (Report)((ObjectReference)AssociatedContext.GetEntry( "report" )).ReferredObject ;
			_TemplateLibrary		= (Library)((ObjectReference)AssociatedContext.GetEntry( "template-library" )).ReferredObject ;
			_ReferenceLibrary		= (Library)((ObjectReference)AssociatedContext.GetEntry( "reference-library" )).ReferredObject ;

			Scalar	ssnEntry		= (Scalar)AssociatedContext.GetEntry( "saved-product-name" );
			if( ssnEntry != null )
			{
				_SavedProductName	= ssnEntry.Value.ToString();
			}

			// Called again after loading, as in the bool constructor. AttachEvents currently has
			// an empty body.
			AttachEvents();
		}
		/// <summary>
		/// A fixed type name for this document class, independent of any instance data.
		/// </summary>
		public override string TypeName
		{
			get
			{
				return "Quaratia:DesignDocument";
			}
		}
		
		#endregion
	}
}
