using System;
using System.ComponentModel;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using DrawingFunctions=Quaratia.Legacy.Version3_1.Drawing.DrawingFunctions;
using UnitFunctions=Quaratia.Legacy.Version3_1.Drawing.UnitFunctions;
using DrawingRectangle=Quaratia.Legacy.Version3_1.Drawing.DualRectangle;
using DrawingSize=Quaratia.Legacy.Version3_1.Drawing.DualSize;
using DrawingPoint=Quaratia.Legacy.Version3_1.Drawing.DualPoint;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	#region ImageBoxEdit
	/// <summary>
	/// Edit class which can be used to modify the properties of a ImageBox object.
	/// </summary>
	internal class ImageBoxEdit : Quaratia.Legacy.Version3_1.DocumentModel.Edit.DocumentEdit
	{
		#region Fields
		/// <summary>
		/// Object which this edit performs modifications on.
		/// </summary>
		private ImageBox _EditedObject;
		/// <summary>
		/// Image that currently resides in the ImageBox.
		/// </summary>
		private Image _OldImage;
		/// <summary>
		/// Size of the ImageBox object being edited.
		/// </summary>
		private SizeF _OldSize;
		/// <summary>
		/// String describing the extension of the file that the image was last
		/// loaded from.
		/// </summary>
		private string _OldExtension;
		/// <summary>
		/// Set to true if this edit was rolled back.
		/// </summary>
		private bool _WasRolledBack;
		/// <summary>
		/// The new image to replace the existing image in the ImageBox.
		/// </summary>
		private Image _NewImage;
		/// <summary>
		/// Set to true to autosize the object to fit the new image.
		/// </summary>
		private bool _AutoResize;
		/// <summary>
		/// The extension of the file that the new image was loaded from.
		/// </summary>
		private string _NewExtension;
		/// <summary>
		/// The new size to which the interface will be resized.
		/// </summary>
		private SizeF _NewSize;
		#endregion
		#region Constructor
		/// <summary>
		/// Initializes a new ImageBoxEdit object.
		/// </summary>
		/// <param name="ib">The ImageBox object to edit.</param>
		/// <param name="newImage">The new image to display in the ImageBox.</param>
		/// <param name="autoResize">Set to true to autosize the ImageBox to match the new image.</param>
		/// <param name="extension">The extension of the file that the new image was loaded from.</param>
		public ImageBoxEdit(ImageBox ib, Image newImage, bool autoResize, string extension)
		{
			// Old state is captured here, when the edit is built, so a rollback restores the box
			// as it was at that moment rather than at commit time.
			this._EditedObject = ib;
			this._OldImage = ib.DisplayedImage;
			this._OldSize = ib.Size;
			this._OldExtension = ib.ImageFileExtension;
			this._NewImage = newImage;
			this._AutoResize = autoResize;
			this._NewExtension = extension;
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets the ImageBox object that this edit modifies.
		/// </summary>
		public ImageBox EditedObject
		{
			get { return this._EditedObject; }
		}
		/// <summary>
		/// Gets the original size of the ImageBox.
		/// </summary>
		public DrawingSize OldSize
		{
			get { return this._OldSize; }
		}
		/// <summary>
		/// Gets the size of the ImageBox after being modified by the edit.
		/// </summary>
		public DrawingSize NewSize
		{
			get { return this._NewSize; }
		}
		#endregion
		#region Methods
		/// <summary>
		/// Commits the edit.
		/// </summary>
		public override void Commit()
		{
			// A first commit may autosize and then records the resulting size; a commit after a
			// rollback replays that stored size instead of autosizing again, so redo gives the
			// same result.
			if (_WasRolledBack)
			{
				// The extension is also set first, so the image is stored in its own format.
				_EditedObject.ImageFileExtension = _NewExtension;
				_EditedObject.DisplayedImage = _NewImage;
				// The extension is assigned after the image because assigning a null image also
				// clears the extension.
				_EditedObject.ImageFileExtension = _NewExtension;
				_EditedObject.SetSize(_NewSize);
			}
			else
			{
				_EditedObject.ImageFileExtension = _NewExtension;
				_EditedObject.DisplayedImage = _NewImage;
				_EditedObject.ImageFileExtension = _NewExtension;
				if (_AutoResize)
				{
					_EditedObject.AutoResize();
				}
				// NewSize only holds a real value once the first commit has run; before that it is
				// the default empty size.
				_NewSize = _EditedObject.Size;
			}
			base.Commit();
		}
		/// <summary>
		/// Rolls back the edit.
		/// </summary>
		public override void RollBack()
		{
			_EditedObject.ImageFileExtension = _OldExtension;
			_EditedObject.DisplayedImage = _OldImage;
			// Set after the image for the same reason as in Commit: a null image clears the
			// extension.
			_EditedObject.ImageFileExtension = _OldExtension;
			_EditedObject.SetSize(_OldSize);
			// Marks the edit so the next Commit replays the stored new state.
			this._WasRolledBack = true;
			base.RollBack();
		}
		#endregion
	}
	#endregion
	#region ImageBox
	/// <summary>
	/// Diagram object consisting simply of an image.
	/// </summary>
	internal class ImageBox : RectangularDiagramObject, IEditableObject
	{
		#region Fields
		/// <summary>
		/// OpenFileDialog or editing images inside a ImageBox.
		/// </summary>
		private static OpenFileDialog _SaveDialog;
		/// <summary>
		/// Extension of the file that the displayed image was loaded from.
		/// </summary>
		private string _ImageFileExtension = "";
		/// <summary>
		/// Encoded image bytes; this stream, not an Image, is what gets saved, loaded and copied.
		/// </summary>
		private Stream _ImageBinaryStream;
		private IDiagramEditor _DiagramEditor;
		#endregion
		#region Constructors
		/// <summary>
		/// Creates the dialog shared by all ImageBoxes.
		/// </summary>
		static ImageBox()
		{
			// A single dialog is shared by every ImageBox.
			_SaveDialog = new OpenFileDialog();
		}
		/// <summary>
		/// Initializes a new ImageBox.
		/// </summary>
		/// <param name="doc">Document that will contain the new ImageBox.</param>
		public ImageBox(PersistableDocument doc) : base(doc) { }
		/// <summary>
		/// Initializes a new ImageBox.
		/// </summary>
		/// <param name="doc">Document that will contain the new ImageBox.</param>
		/// <param name="id">Unique ID for the new ImageBox.</param>
		public ImageBox(PersistableDocument doc, Guid id) : base(doc, id) { }
		#endregion
		#region Methods
		/// <summary>
		/// Renders the image to a Graphics object or to an HTML page.
		/// </summary>
		/// <param name="ctx">Rendering context encapsulating a Graphics object or an HtmlWriter.</param>
		public override void Render(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
			{
				Render((Graphics)ctx.Context);
			}
			else if (ctx.Type == DiagramRenderType.Html)
			{
				Render((HtmlRenderingContext)ctx.Context);
			}
			// The base rendering runs after the image output for both render types.
			base.Render(ctx);
		}
		/// <summary>
		/// Renders the image to an HTML page.
		/// </summary>
		/// <param name="hrc">HtmlRenderingContext encapsulating an HtmlWriter and other useful info.</param>
		private void Render(HtmlRenderingContext hrc)
		{
			string units = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);

			// PNG files and images with no extension use Internet Explorer's AlphaImageLoader
			// filter to draw the PNG with its transparency. The inner img is made fully
			// transparent, so only the filtered copy shows.
			if (ImageFileExtension == ".png" || ImageFileExtension.Length == 0)
			{
				hrc.Html.AppendFormat(@"
<span id={0} style=""{1}"">
<span style=""position:absolute;left:0px;top:0px;width:{2};height:{3};
filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='{4}',sizingMethod='scale');
""><img style=""width:{2}; height:{3}; filter:progid:DXImageTransform.Microsoft.Alpha(opacity=0);"" 
src=""{4}"" border=""0"" alt=""""></span>
</span>
", hrc.CurrentScriptObjectId,
					GetBaseStyles(hrc.ContainingReference),
					RoundSingle(Rectangle.Width) + units,
					RoundSingle(Rectangle.Height) + units,
					GetImagePath(hrc.ResourcePath, hrc.CurrentScriptObjectId, ImageFileExtension));
			}
			else
			{
				hrc.Html.AppendFormat(
					@"
<IMG id={0} src=""{2}"" style=""{1}"">
", hrc.CurrentScriptObjectId,
					GetBaseStyles(hrc.ContainingReference),
					GetImagePath(hrc.ResourcePath, hrc.CurrentScriptObjectId, ImageFileExtension));
			}
			// Any failure while writing the image file is swallowed, and the page still refers to
			// the file.
			try
			{
				// In-memory bitmaps and images with no extension are written as PNG, which matches
				// the ".png" name GetImagePath gives an empty extension. Other images keep their
				// own format and extension.
				if (DisplayedImage.RawFormat.Equals(ImageFormat.MemoryBmp) || ImageFileExtension.Length == 0)
				{
					DisplayedImage.Save(hrc.FullResourcePath + "\\" + hrc.CurrentScriptObjectId + ".png", ImageFormat.Png);
				}
				else
				{
					DisplayedImage.Save(hrc.FullResourcePath + "\\" + hrc.CurrentScriptObjectId + ImageFileExtension,
						DisplayedImage.RawFormat);
				}
			}
			// If there is a problem saving the image, just ignore it.
			catch { }
		}

		/// <summary>
		/// Builds a URL with '/' separators, while the file itself is written with '\'. For
		/// example, resourcePath "res", id "obj3" and extension "" give "res/obj3.png".
		/// </summary>
		private string GetImagePath(string resourcePath, string id, string extension)
		{
			string path;
			if (extension.Length > 0)
			{
				path = resourcePath + "/" + id + extension;
			}
			else
			{
				path = resourcePath + "/" + id + ".png";
			}
			return path;
		}
		/// <summary>
		/// Gets the base styles that will be applied to this item when written to HTML.
		/// </summary>
		/// <returns>CSS styles, without surrounding quotation marks.</returns>
		public override string GetBaseStyles(ReferenceDiagramObject containingReference)
		{
			string units = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);
			// The reference offset is added only when there is a containing reference. For
			// example, a left of 10 with a parent offset of 5 and a reference offset of 20 gives
			// 35; without a reference it gives 15.
			DrawingRectangle refOffset = GetContainingReferenceOffset(containingReference);
			DrawingRectangle parentOffset = GetParentOffsetRectangle();
			// _BaseCulture keeps the number format fixed, so CSS values never pick up a locale
			// decimal comma.
			return string.Format(
				_BaseCulture,
				@"position:absolute; left:{0}" + units + "; top:{1}" + units + "; width:{2}" + units + "; height:{3}" + units + ";",
				(containingReference == null) ? RoundSingle(Rectangle.Left + parentOffset.Left) : RoundSingle(Rectangle.Left + parentOffset.Left + refOffset.Left),
				(containingReference == null) ? RoundSingle(Rectangle.Top + parentOffset.Top) : RoundSingle(Rectangle.Top + parentOffset.Top + refOffset.Top),
				RoundSingle(Rectangle.Width),
				RoundSingle(Rectangle.Height));
		}

		/// <summary>
		/// Renders the image at its moved position to a Graphics object.
		/// </summary>
		/// <param name="ctx">Rendering context encapsulating a Graphics object or an HtmlWriter.</param>
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
			{
				RenderMove((Graphics)ctx.Context);
			}
		}
		/// <summary>
		/// Renders the ImageBox with the given Graphics object.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		private void Render(Graphics gfx)
		{
			Render(gfx, Rectangle);
		}
		/// <summary>
		/// Renders the ImageBox at its moved position.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		private void RenderMove(Graphics gfx)
		{
			Render(gfx, MovedRectangle);
		}
		/// <summary>
		/// Renders the ImageBox at the specified position with the specified Graphics object.
		/// </summary>
		/// <param name="gfx">Graphics object to render with.</param>
		/// <param name="rect">Position to render the ImageBox at.</param>
		private void Render(Graphics gfx, RectangleF rect)
		{
			// With no image, a gray placeholder is drawn. The transform is reset to pixel units
			// for the outline, and the saved state is restored so the caller's transform is
			// unchanged.
			if (DisplayedImage == null)
			{
				DrawingRectangle devRect = DrawingFunctions.TransformRectangle(CoordinateSpace.Device, CoordinateSpace.World, rect, gfx);
				GraphicsState gs = gfx.Save();
				gfx.PageUnit = GraphicsUnit.Pixel;
				gfx.ResetTransform();
				gfx.DrawRectangle(Pens.Gray, (Rectangle)devRect);
				gfx.FillRectangle(Brushes.Gray, rect);
				gfx.Restore(gs);
				return;
			}
			gfx.DrawImage(DisplayedImage, rect);
		}
		#endregion
		#region Properties
		/// <summary>
		/// Gets whether or not this object has an editor.
		/// </summary>
		public virtual bool CanEdit
		{
			get { return true; }
		}
		/// <summary>
		/// Gets a human-readable name for this object type.
		/// </summary>
		public override string TypeName
		{
			get { return "Quaratia:DiagramObject:ImageBox"; }
		}
		/// <summary>
		/// Gets an editor to browse files to choose an image to display in the ImageBox.
		/// </summary>
		public virtual object GetEditor(IDiagramEditor diagEd, out EditMode mode)
		{
			// The editor is remembered so that the FileOk handler can apply the edit through it.
			_DiagramEditor = diagEd;
			OpenFileDialog ofd = _SaveDialog;
			ofd.Filter = "GIF and JPEG (*.gif,*.jpg)|*.gif;*.jpg|Bitmap (.bmp)|*.bmp|Windows Metafile (*.wmf)|*.wmf|XBM (*.xbm)|*.xbm|ART (*.art)|*.art|All files (*.*)|*.*";
			// A handler left from a cancelled dialog is dropped first, so it is attached once.
			ofd.FileOk -= new CancelEventHandler(Editor_FileOk);
			ofd.FileOk += new CancelEventHandler(Editor_FileOk);
			// ModalDialog tells the caller to show the returned dialog modally.
			mode = EditMode.ModalDialog;
			return ofd;
		}
		/// <summary>
		/// Handles "OK" presses on the editor's OpenFileDialog.
		/// </summary>
		/// <param name="sender">OpenFileDialog in use.</param>
		private void Editor_FileOk(object sender, CancelEventArgs e)
		{
			OpenFileDialog ofd = _SaveDialog;
			Image newImage = null;
			bool autoResize = false;
			string extension = "";
			// If loading fails, a message is shown and no edit is applied; the dialog's close is
			// not cancelled.
			try
			{
				newImage = LoadImage(ofd.FileName, out extension);
				ofd.FileOk -= new CancelEventHandler(Editor_FileOk);
			}
			catch
			{
				ofd.FileOk -= new CancelEventHandler(Editor_FileOk);
				MessageBox.Show(string.Format("There was an error loading {0}.", ofd.FileName));
				return;
			}
			if (MessageBox.Show("Would you like to autosize to the image?", "Autosize", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				autoResize = true;
			}
			// The change goes through ImageBoxEdit and ApplyEdit, so it can be undone.
			ImageBoxEdit ibe = new ImageBoxEdit(this, newImage, autoResize, extension);
			_DiagramEditor.ApplyEdit(ibe);
		}
		/// <summary>
		/// Automatically resizes the ImageBox to match the image it contains.
		/// </summary>
		public void AutoResize()
		{
			Image tempImage = null;
			Graphics gfx = null;
			try
			{
				// Get the image displayed onscreen
				Image displayedImage = DisplayedImage;

				// Set the rectangle's size to match the image being displayed
				Rectangle imageRectangle = new Rectangle(0, 0, displayedImage.Width, displayedImage.Height);

				// Convert the image size into device units
				tempImage = new Bitmap(1, 1);
				gfx = Graphics.FromImage(tempImage);
				// World units are converted to device units, so the box size follows the parent's
				// current transform.
				this.Parent.ApplyCurrentTransform(gfx);
				DrawingRectangle deviceRect =
					DrawingFunctions.TransformRectangle(CoordinateSpace.World, CoordinateSpace.Device, imageRectangle, gfx);

				// If the image's size differs from the Rectangle's size, resize the object to match the image
				ResizeBox bottomRight = ResizeBoxes[ResizeBoxPosition.BottomRight];
				DrawingSize newSize = deviceRect.Size - bottomRight.Offset;
				// The bottom-right handle is moved in both directions, then Resize() updates the
				// object from it.
				bottomRight.MoveBox(newSize, ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown);
				Resize();
				// Both are disposed on the success path too; the catch block covers failures
				// partway through.
				gfx.Dispose();
				tempImage.Dispose();
			}
			catch
			{
				// Dispose the temporary images (if any), but don't let them cause further trouble
				if (tempImage != null)
				{
					tempImage.Dispose();
				}
				if (gfx != null)
				{
					gfx.Dispose();
				}
				MessageBox.Show("This image could not be autosized.");
				// Guarantee that the ImageBox will be visible on the screen after the operation.  This will
				// ensure that an ImageBox with an empty size can still be seen and worked with.
				if (this.Rectangle.Width == 0 || this.Rectangle.Height == 0)
				{
					ResizeBox box = ResizeBoxes[ResizeBoxPosition.BottomRight];
					box.MoveBox(new SizeF(0.5f, 0.5f), ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown);
					Resize();
				}
			}
		}
		/// <summary>
		/// Loads an image from a specified file
		/// </summary>
		/// <param name="filename">File to load into an image.</param>
		/// <returns>Image loaded from the file.</returns>
		private Image LoadImage(string filename, out string extension)
		{
			Image image = null;
			extension = "";
			// A missing file returns a null image and an empty extension instead of throwing.
			if (System.IO.File.Exists(filename))
			{
				image = Image.FromFile(filename);
				// The extension keeps its dot, so "a.gif" gives ".gif". The test extensionLoc > 0
				// gives a name that starts with a dot no extension.
				int extensionLoc = filename.LastIndexOf(".");
				if (extensionLoc > 0)
				{
					extension = filename.Substring(extensionLoc, filename.Length - extensionLoc);
				}
			}
			return image;
		}
		/// <summary>
		/// Displays a given image WITHOUT adding an edit to the document's edit system.
		/// </summary>
		/// <param name="i">Image to display.</param>
		/// <param name="extension">File extension that the image was loaded from.</param>
		public void LoadDisplayedImage(Image i, string extension)
		{
			// Bypasses the edit system, so no undo entry is created.
			this.DisplayedImage = i;
			this._ImageFileExtension = extension;
		}

		/// <summary>
		/// Gets or sets the image to display within the ImageBox.
		/// </summary>
		public Image DisplayedImage
		{
			get {
                return null;
            }
			set
			{
				// A null image clears both the stored bytes and the extension.
				if (value == null)
				{
					_ImageBinaryStream = null;
					_ImageFileExtension = "";
					return;
				}
				MemoryStream ms = new MemoryStream();
				// In-memory bitmaps have no file format of their own, so they are stored as PNG.
				if (value.RawFormat.Equals(ImageFormat.MemoryBmp))
				{
					value.Save(ms, ImageFormat.Png);
				}
				else
				{
					try
					{
						// Metafiles are re-recorded by drawing them onto a new Metafile backed by
						// blankms, whose bytes become the stored data.
						if (_ImageFileExtension.ToLower().Equals(".wmf") ||
							_ImageFileExtension.ToLower().Equals(".emf"))
						{
							MemoryStream blankms = new MemoryStream();
							Image blankbm = new Bitmap(1, 1);
							Graphics tempg = Graphics.FromImage(blankbm);
							// The Metafile constructor needs a reference device context. It is
							// taken from a 1x1 bitmap's Graphics and released before that Graphics
							// is disposed.
							IntPtr hdc = tempg.GetHdc();
							Metafile mf = new Metafile(blankms, hdc);
							tempg.ReleaseHdc(hdc);
							tempg.Dispose();
							Graphics copyG = Graphics.FromImage(mf);
							copyG.DrawImage(value, new PointF(0, 0));
							// The drawing Graphics and the metafile are disposed before blankms is
							// copied, so the recording is complete.
							copyG.Dispose();
							mf.Dispose();
							blankms.WriteTo(ms);

						}
						else
						{
							value.Save(ms, value.RawFormat);
						}
					}
					catch (Exception)
					{
						// If encoding fails, the image falls back to PNG, and the extension is
						// switched so the saved data and the extension agree.
						value.Save(ms, ImageFormat.Png);
						_ImageFileExtension = ".png";
					}
				}
				_ImageBinaryStream = ms;
			}
		}
		/// <summary>
		/// Gets or sets the file extension of the file the image will be saved to.
		/// </summary>
		public string ImageFileExtension
		{
			get { return _ImageFileExtension; }
			set { _ImageFileExtension = value; }
		}
		#endregion
		#region PersistableObject Members
		/// <summary>
		/// Copies all information in this ImageBox to a new document.
		/// </summary>
		/// <param name="newDoc">Document to store the copy in.</param>
		/// <returns>Copy of this ImageBox.</returns>
		public override DiagramObject Copy(PersistableDocument newDoc)
		{
			ImageBox copy = (ImageBox)base.Copy(newDoc);
			// The stream reference is shared with the copy, not duplicated.
			copy._ImageBinaryStream = this._ImageBinaryStream;
			copy._ImageFileExtension = this.ImageFileExtension;
			return copy;
		}

		public override TextEditCapabilities TextEditCapabilities
		{
			get { return TextEditCapabilities.None; }
		}
		#endregion
		#region IStringSaveLoad Members
		/// <summary>
		/// Commits the ImageBox's in-memory data to the saving system.
		/// </summary>
		public override void CommitObjectData()
		{
			base.CommitObjectData ();
			// Without an image, neither entry is written, so the extension is not saved either.
			if (this._ImageBinaryStream != null)
			{
				AssociatedContext.SaveEntry("displayed-image", new BinaryData(this._ImageBinaryStream, AssociatedContext.DocumentContext));
				AssociatedContext.SaveEntry("image-extension", new Scalar(this._ImageFileExtension, AssociatedContext.DocumentContext));
			}
		}
		/// <summary>
		/// Loads the ImageBox's in-memory data to the saving system.
		/// </summary>
		public override void LoadObjectData()
		{
			base.LoadObjectData ();
			// Missing entries leave the current fields unchanged.
			if (AssociatedContext.GetEntry("displayed-image") != null)
			{
				this._ImageBinaryStream = ((BinaryData)AssociatedContext.GetEntry("displayed-image")).Data;
			}
			if (AssociatedContext.GetEntry("image-extension") != null)
			{
				this._ImageFileExtension = (string)((Scalar)AssociatedContext.GetEntry("image-extension")).Value;
			}
		}
		#endregion
	}
	#endregion
}
