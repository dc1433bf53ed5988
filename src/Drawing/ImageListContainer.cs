/*
 * Holds the application's shared image lists in one instance of a control, built by the static
 * constructor and reached through static read-only properties. InitializeComponent creates each
 * ImageList inside a single component container. It loads most lists' images from this type's
 * embedded resources, keyed by the field name. Every property returns a list from that one
 * instance, so all callers share the same ImageList objects.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.Drawing
{
	internal class ImageListContainer : System.Windows.Forms.Control
	{
		/// <summary>
		/// The only instance there is: the constructor is private and only the static constructor
		/// calls it.
		/// </summary>
		private static ImageListContainer _SingeltonInstance;

		private System.Windows.Forms.ImageList _BaseMenuImageList;
		private System.Windows.Forms.ImageList _PageTreeImageList;
		private System.Windows.Forms.ImageList _TextEditImageList;
		private System.Windows.Forms.ImageList _LinkEditorToolbarImageList;
		private System.Windows.Forms.ImageList _PropertyTreeToolbarImageList;
		private System.Windows.Forms.ImageList _PageTreeMenuImageList;
		private System.Windows.Forms.ImageList _LinkEditorMenuImageList;
		private System.Windows.Forms.ImageList _ToolboxImageList;
		private System.Windows.Forms.ImageList _LibraryIconsImageList;
		
		private System.Windows.Forms.ImageList _WireframeMenuImageList;
		private System.Windows.Forms.ImageList _TextEditImageListDisabled;
		private System.Windows.Forms.ImageList _TabbedWindowButtonIcons;
		/// <summary>
		/// The only list given no image stream, so it starts with no images.
		/// </summary>
		private System.Windows.Forms.ImageList _LinkEditorIcons;
		private System.Windows.Forms.ImageList _ReferenceToolbarImageList;
		private System.Windows.Forms.ImageList _TemplateToolbarImageList;
		private System.Windows.Forms.ImageList _ClassicToolbarImageList;
		private System.Windows.Forms.ImageList _TableMenuImageList;
	
		/// <summary>
		/// Every ImageList made in InitializeComponent is added to this container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Sizes differ by list: 16 by 16 for most, 20 by 20 for the link editor and property tree
		/// toolbars, and 28 by 28 for library icons. Lists given no ColorDepth keep ImageList's
		/// default depth.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ImageListContainer));
			this._BaseMenuImageList = new System.Windows.Forms.ImageList(this.components);
			this._PageTreeImageList = new System.Windows.Forms.ImageList(this.components);
			this._TextEditImageList = new System.Windows.Forms.ImageList(this.components);
			this._LinkEditorToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this._PropertyTreeToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this._PageTreeMenuImageList = new System.Windows.Forms.ImageList(this.components);
			this._LinkEditorMenuImageList = new System.Windows.Forms.ImageList(this.components);
			this._ToolboxImageList = new System.Windows.Forms.ImageList(this.components);
			this._LibraryIconsImageList = new System.Windows.Forms.ImageList(this.components);
			this._WireframeMenuImageList = new System.Windows.Forms.ImageList(this.components);
			this._TextEditImageListDisabled = new System.Windows.Forms.ImageList(this.components);
			this._TabbedWindowButtonIcons = new System.Windows.Forms.ImageList(this.components);
			this._LinkEditorIcons = new System.Windows.Forms.ImageList(this.components);
			this._ReferenceToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this._TemplateToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this._ClassicToolbarImageList = new System.Windows.Forms.ImageList(this.components);
			this._TableMenuImageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// _BaseMenuImageList
			// 
			this._BaseMenuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._BaseMenuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._BaseMenuImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_BaseMenuImageList.ImageStream")));
			this._BaseMenuImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _PageTreeImageList
			// 
			this._PageTreeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._PageTreeImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._PageTreeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_PageTreeImageList.ImageStream")));
			this._PageTreeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _TextEditImageList
			// 
			this._TextEditImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._TextEditImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._TextEditImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TextEditImageList.ImageStream")));
			this._TextEditImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _LinkEditorToolbarImageList
			// 
			this._LinkEditorToolbarImageList.ImageSize = new System.Drawing.Size(20, 20);
			this._LinkEditorToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_LinkEditorToolbarImageList.ImageStream")));
			this._LinkEditorToolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _PropertyTreeToolbarImageList
			// 
			this._PropertyTreeToolbarImageList.ImageSize = new System.Drawing.Size(20, 20);
			this._PropertyTreeToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_PropertyTreeToolbarImageList.ImageStream")));
			this._PropertyTreeToolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _PageTreeMenuImageList
			// 
			this._PageTreeMenuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._PageTreeMenuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._PageTreeMenuImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_PageTreeMenuImageList.ImageStream")));
			this._PageTreeMenuImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _LinkEditorMenuImageList
			// 
			this._LinkEditorMenuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._LinkEditorMenuImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_LinkEditorMenuImageList.ImageStream")));
			this._LinkEditorMenuImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _ToolboxImageList
			// 
			this._ToolboxImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._ToolboxImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ToolboxImageList.ImageStream")));
			this._ToolboxImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _LibraryIconsImageList
			// 
			this._LibraryIconsImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._LibraryIconsImageList.ImageSize = new System.Drawing.Size(28, 28);
			this._LibraryIconsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_LibraryIconsImageList.ImageStream")));
			this._LibraryIconsImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _WireframeMenuImageList
			// 
			this._WireframeMenuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._WireframeMenuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._WireframeMenuImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_WireframeMenuImageList.ImageStream")));
			this._WireframeMenuImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _TextEditImageListDisabled
			// 
			this._TextEditImageListDisabled.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._TextEditImageListDisabled.ImageSize = new System.Drawing.Size(16, 16);
			this._TextEditImageListDisabled.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TextEditImageListDisabled.ImageStream")));
			this._TextEditImageListDisabled.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _TabbedWindowButtonIcons
			// 
			this._TabbedWindowButtonIcons.ImageSize = new System.Drawing.Size(16, 16);
			this._TabbedWindowButtonIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TabbedWindowButtonIcons.ImageStream")));
			this._TabbedWindowButtonIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _LinkEditorIcons
			// 
			this._LinkEditorIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._LinkEditorIcons.ImageSize = new System.Drawing.Size(16, 16);
			this._LinkEditorIcons.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _ReferenceToolbarImageList
			// 
			this._ReferenceToolbarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._ReferenceToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._ReferenceToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ReferenceToolbarImageList.ImageStream")));
			this._ReferenceToolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _TemplateToolbarImageList
			// 
			this._TemplateToolbarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._TemplateToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._TemplateToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TemplateToolbarImageList.ImageStream")));
			this._TemplateToolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _ClassicToolbarImageList
			// 
			this._ClassicToolbarImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._ClassicToolbarImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._ClassicToolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_ClassicToolbarImageList.ImageStream")));
			this._ClassicToolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _TableMenuImageList
			// 
			this._TableMenuImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._TableMenuImageList.ImageSize = new System.Drawing.Size(16, 16);
			this._TableMenuImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_TableMenuImageList.ImageStream")));
			this._TableMenuImageList.TransparentColor = System.Drawing.Color.Transparent;

		}

		private ImageListContainer()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Runs once, before any static member is first used, so every property reads a fully built
		/// instance.
		/// </summary>
		static ImageListContainer()
		{
			_SingeltonInstance = new ImageListContainer();
		}


		public static ImageList BaseMenuImageList
		{
			get {return _SingeltonInstance._BaseMenuImageList;}
		}

		public static ImageList PageTreeImageList
		{
			get {return _SingeltonInstance._PageTreeImageList;}
		}

		public static ImageList TextEditImageList
		{
			get {return _SingeltonInstance._TextEditImageList;}
		}

		public static ImageList TextEditImageListDisabled
		{
			get {return _SingeltonInstance._TextEditImageListDisabled;}
		}

		public static ImageList LinkEditorToolbarImageList
		{
			get {return _SingeltonInstance._LinkEditorToolbarImageList;}
		}

		public static ImageList PropertyTreeToolbarImageList
		{
			get {return _SingeltonInstance._PropertyTreeToolbarImageList;}
		}

		public static ImageList PageTreeMenuImageList
		{
			get {return _SingeltonInstance._PageTreeMenuImageList;}
		}

		public static ImageList LinkEditorMenuImageList
		{
			get {return _SingeltonInstance._LinkEditorMenuImageList;}
		}
		
		public static ImageList ToolboxImageList
		{
			get {return _SingeltonInstance._ToolboxImageList;}
		}
		public static ImageList LibraryIconsImageList
		{
			get {return _SingeltonInstance._LibraryIconsImageList;}
		}

		public static ImageList WireframeMenuImageList
		{
			get {return _SingeltonInstance._WireframeMenuImageList;}
		}

		public static ImageList TabbedWindowButtonIcons
		{
			get {return _SingeltonInstance._TabbedWindowButtonIcons;}
		}

		public static ImageList ReferenceToolbarImageList
		{
			get {return _SingeltonInstance._ReferenceToolbarImageList;}
		}

		public static ImageList TemplateToolbarImageList
		{
			get {return _SingeltonInstance._TemplateToolbarImageList;}
		}

		public static ImageList ClassicToolbarImageList
		{
			get {return _SingeltonInstance._ClassicToolbarImageList;}
		}

		public static ImageList TableMenuImageList
		{
			get {return _SingeltonInstance._TableMenuImageList;}
		}


	}
}
