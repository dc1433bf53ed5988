/*
 * Holds a diagram's tree of objects and draws it. It also tracks which objects carry annotations
 * or links so they get numbered footnotes, keeps group membership in two hashtables that mirror
 * each other, and saves and loads all of this through the persistence context. Construction and
 * loading attach handlers to every nested object collection and to the document's annotation
 * events. Inserts, annotation events and first-target changes call UpdateAnnLinkList, whose order
 * fixes the footnote numbers, and removals call it or remove the object's annotation. Bitmap,
 * metafile and thumbnail output all reach RenderImage, which draws the active template, then the
 * objects, then the footnotes. Loading fills fields directly and defers the list rebuild and the
 * background template object until the document raises FinishedLoading.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Forms;

	using Quaratia.Legacy.Version3_1.Collections;
	using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.Drawing;

	using DateTime = System.DateTime;
	using File = System.IO.File;
	using Path = System.IO.Path;

	/// <summary>
	/// The diagram is itself an IDiagramObjectContainer, so the recursive helpers that walk
	/// container children can start with the diagram as the root container.
	/// </summary>
	internal class Diagram : PersistableObject, IDiagramObjectContainer
	{
		/// <summary>
		/// Raised at the end of UpdateAnnLinkList and RenumberAnnotation, so listeners can re-read
		/// footnote numbers after any rebuild or reorder.
		/// </summary>
		public event EventHandler AnnLinkListUpdated;
		/// <summary>
		/// Raised by the ActiveTemplate setter every time it is assigned, even when the new value
		/// equals the old one.
		/// </summary>
		public event EventHandler ActiveTemplateChanged;

		protected void OnAnnLinkListUpdated(EventArgs e)
		{
			if (AnnLinkListUpdated != null)
			{
				AnnLinkListUpdated(this, e);
			}
		}

		protected void OnActiveTemplateChanged(EventArgs e)
		{
			if (ActiveTemplateChanged != null)
			{
				ActiveTemplateChanged(this, e);
			}
		}


		/// <summary>
		/// Delegates to the main constructor with a fresh, empty object collection.
		/// </summary>
		public Diagram(bool allowTemplates, PersistableDocument doc) : this(allowTemplates, doc, new DiagramObjectCollection())
		{
		}

		/// <summary>
		/// Side of the square footnote box in inches; GetFootnoteRectangle and RenderBitmap convert
		/// it to the document's measurement unit before use.
		/// </summary>
		private const float FOOTNOTE_WIDTH = 0.14f;
		private const float FOOTNOTE_HEIGHT = 0.14f;

		private bool _AllowTemplates;

		private Template _ActiveTemplate;

		/// <summary>
		/// Top-level objects only; objects inside containers live in those containers' own
		/// DiagramObjects collections.
		/// </summary>
		private DiagramObjectCollection _DiagramObjects;
		// this is a list of objects that have annotations or are links
		private DiagramObjectCollection _AnnLinkList;

		private System.Collections.ArrayList _TempDefaultStyles;
		private System.Collections.ArrayList _TempCustomStyles;
		
		/// <summary>
		/// Maps a group Guid to the collection of its members; Group, UnGroup and ClearGrouping
		/// update it together with _ObjectsToGroupId.
		/// </summary>
		private System.Collections.Hashtable _GroupIdToObjects = new System.Collections.Hashtable();
		/// <summary>
		/// Maps each grouped object to an ArrayList of the group Guids it belongs to, in the order
		/// the groups were made; UnGroup treats the last entry as the newest group.
		/// </summary>
		private System.Collections.Hashtable _ObjectsToGroupId = new System.Collections.Hashtable();

		/// <summary>
		/// Applied as Graphics.PageScale in ApplyCurrentTransform, so 1.0 draws at actual size and
		/// 2.0 doubles every coordinate.
		/// </summary>
		private float _Magnification = 1.0f;

		/// <summary>
		/// When false, DrawObjects skips the footnote boxes; RenderTemplate switches this off on
		/// the template's diagram for the length of one render.
		/// </summary>
		private bool _ShowFootnotes = true;

		/// <summary>
		/// Works on the collection returned by c.ShallowCopy() rather than on c itself, and hooks
		/// every object in that tree before subscribing to the document's annotation events.
		/// </summary>
		public Diagram(bool allowTemplates, PersistableDocument doc, DiagramObjectCollection c) : base(doc)
		{
			_AllowTemplates = true;
			_DiagramObjects = (DiagramObjectCollection)c.ShallowCopy();
			_AnnLinkList = new DiagramObjectCollection();
			AttachDiagramObjectEvents();
			AttachDocumentEvents();
		}

		/// <summary>
		/// Used when the diagram is rebuilt under a known id; document events are not attached
		/// here, because LoadObjectData attaches them after reading the saved state.
		/// </summary>
		public Diagram(PersistableDocument doc, Guid id) : base(doc, id)
		{
			_DiagramObjects = new DiagramObjectCollection();
			_AnnLinkList = new DiagramObjectCollection();

			AttachDiagramObjectEvents();
		}

		/// <summary>
		/// Subscribes to inserts, removals and reorders on col, and recurses into every nested
		/// container's collection. It also hooks each object's FirstTargetChanged, so a change
		/// anywhere in the tree reaches this diagram.
		/// </summary>
		private void AttachDiagramObjectEvents(DiagramObjectCollection col)
		{
			col.Inserted += new CollectionChangedEventHandler(DiagramObjects_Inserted);
			col.Removed += new CollectionChangedEventHandler(DiagramObjects_Removed);
			col.OrderChanged += new OrderChangedEventHandler(DiagramObjects_OrderChanged);

			foreach (DiagramObject obj in col)
			{
				IDiagramObjectContainer cont = obj as IDiagramObjectContainer;
				if (cont != null)
				{
					AttachDiagramObjectEvents(cont);
				}
				obj.FirstTargetChanged += new EventHandler(DiagramObject_FirstTargetChanged);
			}
		}

		private void AttachDiagramObjectEvents(IDiagramObjectContainer c)
		{
			AttachDiagramObjectEvents(c.DiagramObjects);
		}


		/// <summary>
		/// Walks the same tree as the attach method. Removing a freshly built delegate works
		/// because C# delegate removal matches on target and method, not on the instance.
		/// </summary>
		private void DetachDiagramObjectEvents(DiagramObjectCollection col)
		{
			col.Inserted -= new CollectionChangedEventHandler(DiagramObjects_Inserted);
			col.Removed -= new CollectionChangedEventHandler(DiagramObjects_Removed);
			col.OrderChanged -= new OrderChangedEventHandler(DiagramObjects_OrderChanged);

			foreach (DiagramObject obj in col)
			{
				IDiagramObjectContainer cont = obj as IDiagramObjectContainer;
				if (cont != null)
				{
					DetachDiagramObjectEvents(cont);
				}
				obj.FirstTargetChanged -= new EventHandler(DiagramObject_FirstTargetChanged);
			}
		}

		private void DetachDiagramObjectEvents(IDiagramObjectContainer c)
		{
			DetachDiagramObjectEvents(c.DiagramObjects);
		}


		#region event stuff

		/// <summary>
		/// Passing this makes the walk start from the DiagramObjects property, the current
		/// top-level collection.
		/// </summary>
		private void AttachDiagramObjectEvents()
		{
			AttachDiagramObjectEvents(this);
		}

		private void DetachDiagramObjectEvents()
		{
			DetachDiagramObjectEvents(this);
		}

		/// <summary>
		/// Only annotation add and remove are handled here; the FinishedLoading subscription is
		/// made in LoadObjectData.
		/// </summary>
		private void AttachDocumentEvents()
		{
			ContainingDocument.AnnotationAdded += new AnnotationEventHandler(ContainingDocument_AnnotationAdded);
			ContainingDocument.AnnotationRemoved += new AnnotationEventHandler(ContainingDocument_AnnotationRemoved);
		}

		#endregion

		#region properties

		/// <summary>
		/// The diagram always reports false for the container's delay-render flag.
		/// </summary>
		public bool DelayRender
		{
			get { return false; }
		}

		public bool ShowFootnotes
		{
			get { return _ShowFootnotes; }
			set { _ShowFootnotes = value; }
		}

		/// <summary>
		/// Covers top-level objects only; the active template's extent is not included, so the
		/// render methods widen the rectangle themselves.
		/// </summary>
		public DualRectangle Bounds
		{
			get
			{
				return (DualRectangle)_DiagramObjects.BoundingRectangle;
			}
		}

		public float Magnification
		{
			get { return _Magnification; }
			set { _Magnification = value; }
		}

		/// <summary>
		/// Setting a new collection attaches this diagram's handlers to it and to every object
		/// nested inside it.
		/// </summary>
		public DiagramObjectCollection DiagramObjects
		{
			get { return _DiagramObjects; }
			set 
			{ 
				_DiagramObjects = value;
				AttachDiagramObjectEvents();
			}
		}

		/// <summary>
		/// Callers get the result of ShallowCopy(), not the field; RenumberAnnotation is the member
		/// that reorders the list itself.
		/// </summary>
		public DiagramObjectCollection AnnLinkList
		{
			get { return (DiagramObjectCollection)_AnnLinkList.ShallowCopy(); }
		}

		/// <summary>
		/// Keeps the list's order, so element i carries footnote number i + 1.
		/// </summary>
		public DiagramObject[] AnnLinkListArray
		{
			get
			{
				ArrayList results = new ArrayList();
				foreach (DiagramObject obj in _AnnLinkList)
				{
					results.Add(obj);
				}
				return (DiagramObject[])results.ToArray(typeof(DiagramObject));
			}
		}

		/// <summary>
		/// Pre-order, depth-first walk: a container is added before its own children, and children
		/// follow in collection order, which is the order new entries get appended to the footnote
		/// list.
		/// </summary>
		private void GetAnnotatedOrLinked(IDiagramObjectContainer c, ArrayList currentList)
		{
			foreach (DiagramObject obj in c.DiagramObjects)
			{
				if (obj.Annotation != null || obj.HasLinks(true))
				{
					currentList.Add(obj);
				}
				IDiagramObjectContainer cChild = obj as IDiagramObjectContainer;
				if (cChild != null)
				{
					GetAnnotatedOrLinked(cChild, currentList);
				}
			}
		}

		/// <summary>
		/// Builds a new list on each read by walking the whole tree.
		/// </summary>
		public ArrayList AnnotatedOrLinked
		{
			get
			{
				ArrayList list = new ArrayList();
				GetAnnotatedOrLinked(this, list);
				return list;
			}
		}

		/// <summary>
		/// Looks only at top-level objects and asks the document for each annotation, so
		/// annotations on objects inside containers are not returned.
		/// </summary>
		public Annotation[] Annotations
		{
			get
			{
				ArrayList results = new ArrayList();
				foreach (DiagramObject obj in DiagramObjects)
				{
					Annotation ann = ContainingDocument.GetAnnotation(obj);
					if (ann != null)
					{
						results.Add(ann);
					}
				}
				return (Annotation[])results.ToArray(typeof(Annotation));
			}
		}

		public bool AllowTemplates
		{
			get { return _AllowTemplates; }
		}

		public Template ActiveTemplate
		{
			get { return _ActiveTemplate; }
			// Throws when templates are not allowed, before the field changes or the event fires.
			set
			{
				if (!AllowTemplates)
				{
					throw new InvalidOperationException("You cannot set a template on this diagram.");
				}
				_ActiveTemplate = value;
				OnActiveTemplateChanged(EventArgs.Empty);
			}
		}

		#endregion

		#region public methods

		public void Clear()
		{
			_DiagramObjects.Clear();
		}

		public IDataObject GetDataObject()
		{
			return GetDataObject(true);
		}

		/// <summary>
		/// Puts the live diagram, keyed by the Diagram type, and a rendered bitmap into one data
		/// object. A paste inside the program can take the object, while other programs can take
		/// the image.
		/// </summary>
		public IDataObject GetDataObject(bool offsetZero)
		{
			DataObject data = new DataObject();
			data.SetData(typeof(Diagram), this);
			Bitmap img = RenderBitmap(offsetZero, false);
			data.SetData(DataFormats.Bitmap, true, img);
			return data;
		}

		public void ApplyCurrentTransform(Graphics gfx)
		{
			// HERE is where we need to apply the magnification and measurement unit transforms
			// which will become part of the print page transform because we do all our printing
			// from this Graphics object.

			gfx.PageScale = Magnification;
			// The page unit follows the document's measurement unit, so world coordinates drawn
			// through this Graphics are in document units times Magnification.
			UnitFunctions.SetMeasurementPageUnits(gfx, ContainingDocument.MeasurementUnits);
		}
		
		/// <summary>
		/// Works out the area to draw in document units, maps it to pixels through a throwaway 1x1
		/// Graphics that carries the same transform RenderImage will use, and renders into a
		/// transparent 32-bit ARGB bitmap.
		/// </summary>
		public Bitmap RenderBitmap(bool offsetZero, bool forReport)
		{
			// An empty diagram gets a 1x1 unit rectangle, so the bitmap never has a zero size.
			DualRectangle renderRect = _DiagramObjects.Count == 0 ? new DualRectangle(0, 0, 1, 1) : (DualRectangle)_DiagramObjects.BoundingRectangle;

			// For reports the rectangle is stretched back to the origin, keeping the space above
			// and left of the objects: X = 2 and Width = 3 become X = 0 and Width = 5.
			if (forReport)
			{
				renderRect.Width += renderRect.X;
				renderRect.Height += renderRect.Y;
				renderRect.Location = new DualPoint(0, 0);
			}

			// Width and Height are set to the larger of the two Right and Bottom edges. With the
			// report origin at 0, a template whose right edge is 8 widens a rectangle of width 5
			// to 8.
			if (_ActiveTemplate != null)
			{
				DualRectangle templateBounds = _ActiveTemplate.Diagram.Bounds;
				renderRect.Width = Math.Max(templateBounds.Right, renderRect.Right);
				renderRect.Height = Math.Max(templateBounds.Bottom, renderRect.Bottom);
			}

			// Adds half a footnote width because an OnCorner footnote reaches half its width past
			// the object's right edge (see GetFootnoteRectangle).
			if (forReport)
			{
				// add footnote size
				DualSize fnShift = UnitFunctions.Convert(ContainingDocument.MeasurementUnits, DiagramUnits.Inches, new DualSize(FOOTNOTE_WIDTH, FOOTNOTE_HEIGHT));
				renderRect.Width += fnShift.Width / 2f;
			}

			Bitmap tempBitmap = new Bitmap(1, 1);
			Graphics tempGfx = Graphics.FromImage(tempBitmap);

			ApplyCurrentTransform(tempGfx);

			// renderRect is mapped between world and device space through tempGfx, which holds the
			// same PageScale and PageUnit that RenderImage applies.
			DualRectangle drawingRect = DrawingFunctions.TransformRectangle(CoordinateSpace.Device, CoordinateSpace.World, renderRect, tempGfx);

			Rectangle drawingRectAsInt = (Rectangle)drawingRect;
			// One extra pixel each way keeps lines drawn on the far edge from being cut off when
			// the rectangle is made integral.
			drawingRectAsInt.Width += 1;
			drawingRectAsInt.Height += 1;

			// With offsetZero, RenderImage moves the corner to the origin, so only Width and
			// Height are needed. Otherwise the bitmap must reach Right and Bottom, because the
			// objects stay at their own positions.
			Bitmap outputBitmap = (offsetZero) ? new Bitmap(drawingRectAsInt.Width, drawingRectAsInt.Height, PixelFormat.Format32bppArgb) : new Bitmap(drawingRectAsInt.Right, drawingRectAsInt.Bottom, PixelFormat.Format32bppArgb);

			// renderRect.Location is the corner that RenderImage moves to the origin when
			// offsetZero is true.
			RenderImage(outputBitmap, offsetZero, (PointF)renderRect.Location, new SizeF(outputBitmap.Width, outputBitmap.Height), Color.Transparent);

			tempGfx.Dispose();
			tempBitmap.Dispose();

			return outputBitmap;
		}

		public Bitmap RenderThumbnail(bool offsetZero, Size thumbNailSize)
		{
			float ratio;

			DualRectangle bounds = Bounds;
			// Bounds is converted between the document unit and pixels, and all four values are
			// then scaled by the screen's horizontal DPI over 100, using the X factor for Y and
			// Height as well.
			bounds = UnitFunctions.Convert(DiagramUnits.Pixels, ContainingDocument.MeasurementUnits, bounds);
            float xScale = DrawingFunctions.ScreenDpiX / 100f;
            bounds.X *= xScale;
            bounds.Y *= xScale;
            bounds.Width *= xScale;
            bounds.Height *= xScale;

			// The same offsetZero rule as RenderBitmap: the size alone, or the far edges measured
			// from the origin.
			float width	= (offsetZero) ? bounds.Width : bounds.Right;
			float height = (offsetZero) ? bounds.Height : bounds.Bottom;

			Metafile tempMetafile = RenderMetafile(offsetZero);

			DualSize sizeDualSize = (DualSize)thumbNailSize;
			// The longer side fills its thumbnail dimension and the other side is scaled. For
			// example, with width 400, height 100 and a 100x100 thumbnail, ratio = 0.25 and the
			// drawn height is 25.
			if (width > height)
			{
				ratio = thumbNailSize.Width / width;
				sizeDualSize.Height = height * ratio;
				// A 2-pixel minimum keeps a very flat or thin diagram visible.
				if (sizeDualSize.Height < 2)
				{
					sizeDualSize.Height = 2;
				}
			}
			else
			{
				ratio = thumbNailSize.Height / height;
				sizeDualSize.Width = width * ratio;
				if (sizeDualSize.Width < 2)
				{
					sizeDualSize.Width = 2;
				}
			}

			// The bitmap always has the requested size; the picture sits in its top-left part and
			// the rest stays white from the fill below.
			Bitmap thumbNail = new Bitmap(thumbNailSize.Width, thumbNailSize.Height);

			Graphics g = Graphics.FromImage(thumbNail);
			g.FillRectangle(Brushes.White, 0, 0, thumbNailSize.Width + 1, thumbNailSize.Height + 1);
			// (int)(1/ratio) is truncated before the multiply, so ratio 0.25 gives 4 * 4 = 16
			// extra source units on width and height. Any ratio above 1 gives 0.
			int shiftRight = (int)(1/ratio) * 4;
			DualRectangle drawingRect = new DualRectangle(0, 0, width + shiftRight, height +  shiftRight);
			Rectangle thumbRect = (Rectangle)new DualRectangle(0, 0, sizeDualSize.Width, sizeDualSize.Height);
			try
			{
				// Scales the source rectangle of the metafile down into thumbRect.
				g.DrawImage(tempMetafile, thumbRect, (Rectangle)drawingRect, GraphicsUnit.Pixel);
			}
			catch (NotImplementedException)
			{
				// libgdiplus (Mono) cannot play an EMF metafile back, so the page's own bitmap is
				// drawn into the same rectangle instead.
				Bitmap pageBitmap = RenderBitmap(offsetZero, false);
				g.DrawImage(pageBitmap, thumbRect);
				pageBitmap.Dispose();
			}
			g.Dispose();

			tempMetafile.Dispose();

			return thumbNail;
		}

		public Metafile RenderMetafile(bool offsetZero)
		{
			return RenderMetafile(offsetZero, 1);
		}

		/// <summary>
		/// Records the drawing into a metafile held in a memory stream, using the device context of
		/// a 1x1 bitmap whose Graphics carries the diagram's transform as the reference.
		/// </summary>
		public Metafile RenderMetafile(bool offsetZero, float scale)
		{
			Bitmap bm = new Bitmap(1, 1);
			Graphics gfx = Graphics.FromImage(bm);

			ApplyCurrentTransform(gfx);

			// The metafile constructor needs an HDC as its reference; it is held until drawing
			// finishes and released before the Graphics is disposed.
			IntPtr handle = gfx.GetHdc();

			DualRectangle renderRect = (DualRectangle)_DiagramObjects.BoundingRectangle;
			// The template widens this rectangle by comparing Width and Height, where RenderBitmap
			// compares the Right and Bottom edges.
			if (_ActiveTemplate != null)
			{
				DualRectangle templateBounds = _ActiveTemplate.Diagram.Bounds;
				if (templateBounds.Width > renderRect.Width)
				{
					renderRect.Width = templateBounds.Width;
				}
				if (templateBounds.Height > renderRect.Height)
				{
					renderRect.Height = templateBounds.Height;
				}
			}
			MemoryStream s = new MemoryStream();
			Metafile mf = new Metafile(s, handle);

			// As in RenderBitmap: offsetZero uses only the width and height, and the other case
			// keeps the Right and Bottom extent.
			SizeF size = (offsetZero) ? new SizeF(renderRect.Width, renderRect.Height) : new SizeF(renderRect.Right, renderRect.Bottom);

			// Metafiles get a white background, where RenderBitmap uses a transparent one.
			RenderImage(mf, offsetZero, (PointF)renderRect.Location, size, Color.White);

			gfx.ReleaseHdc(handle);
			handle = IntPtr.Zero;
			gfx.Dispose();

			return mf;
		}

		// ******** PRINTING ********
		private void RenderImage(Image i, bool offsetZero, PointF corner, SizeF size, Color bgColor)
		{
			// Shared drawing routine for bitmaps and metafiles: background, then template, then
			// objects with their footnotes, all through one Graphics that has the diagram's
			// transform.
			Graphics gfx = Graphics.FromImage(i);

			ApplyCurrentTransform(gfx);

			Brush bgBrush = new SolidBrush(bgColor);
			// The fill is made before the offset translation, so it covers size starting at the
			// image origin in the transformed units.
			gfx.FillRectangle(bgBrush, 0, 0, size.Width, size.Height);
			bgBrush.Dispose();
			if (offsetZero)
			{
				// Moves the content so that corner lands on the image origin; for example, objects
				// starting at (2, 3) are drawn from (0, 0).
				gfx.TranslateTransform(-corner.X, -corner.Y);
			}

			// The template is drawn first so that the diagram's objects paint over it.
			if (this.ActiveTemplate != null)
			{
				DiagramRenderingContext ctxTemplate = new DiagramRenderingContext(gfx, DiagramRenderType.Graphics, false, false, false);
				RenderTemplate(ctxTemplate);
			}

			DiagramRenderingContext ctx = new DiagramRenderingContext(gfx, DiagramRenderType.Graphics, false, false, false);
			// Draws every top-level object with no clip selection and no resize preview, unlike
			// RenderObjects.
			DrawObjects(_DiagramObjects, ctx, null);

			gfx.Dispose();
		}

		// ********* DRAWING ********
		public void RenderObjects(DiagramRenderingContext ctx, DiagramObjectCollection resizedObjects)
		{
			// The context must hold a Graphics, or this cast throws.
			Graphics gfx = (Graphics)ctx.Context;
			// Only objects within the current clip bounds are drawn, and only they get footnotes.
			DiagramObjectCollection containedObjects = _DiagramObjects.SelectContainedObjects(gfx.ClipBounds);
			DrawObjects(containedObjects, ctx, resizedObjects);
		}

		public void RenderObjects(DiagramRenderingContext ctx)
		{
			RenderObjects(ctx, null);
		}

		/// <summary>
		/// Draws the template's own diagram with a copy of the context in TemplateMode, with the
		/// fourth flag forced to false. The template's footnotes are hidden for the call and their
		/// earlier setting is restored afterwards.
		/// </summary>
		public void RenderTemplate(DiagramRenderingContext ctx)
		{
			if (this.ActiveTemplate != null)
			{
				DiagramRenderingContext ctxTemplate = new DiagramRenderingContext(ctx.Context, ctx.Type, ctx.MaskFixedObjects, false, ctx.MaskReferenceObjects);
				ctxTemplate.TemplateMode = true;
				bool cachedFoot = ActiveTemplate.Diagram.ShowFootnotes;
				ActiveTemplate.Diagram.ShowFootnotes = false;
				// Render on the template's diagram also draws that diagram's own template, if it
				// has one.
				ActiveTemplate.Diagram.Render(ctxTemplate);
				ActiveTemplate.Diagram.ShowFootnotes = cachedFoot;
				ctxTemplate.TemplateMode = false;
			}
		}

		public void Render(DiagramRenderingContext ctx)
		{
			RenderTemplate(ctx);
			RenderObjects(ctx, null);
		}


		/// <summary>
		/// A container whose DelayRender is true is drawn after its children, so it paints over
		/// them; any other object is drawn before its children.
		/// </summary>
		private void DrawObject(DiagramObject obj, DiagramRenderingContext ctx)
		{
			IDiagramObjectContainer c = obj as IDiagramObjectContainer;
			bool delay = c != null && c.DelayRender;
			if (!delay)
			{
				obj.Render(ctx);
			}
			if (c != null)
			{
				Graphics gfx = (Graphics)ctx.Context;
				GraphicsState save = gfx.Save();
				DualPoint l = obj.Location;
				// Children are drawn with the origin moved to the container's location, so their
				// coordinates are relative to it; Restore undoes the move for the next sibling.
				gfx.TranslateTransform(l.X, l.Y);
				foreach (DiagramObject child in c.DiagramObjects)
				{
					DrawObject(child, ctx);
				}
				gfx.Restore(save);
			}
			if (delay)
			{
				obj.Render(ctx);
			}
		}

		private void DrawObjects(DiagramObjectCollection objects, DiagramRenderingContext ctx, DiagramObjectCollection resizeObjects)
		{
			//for preview view
			if (resizeObjects != null && resizeObjects.Count > 0)
			{
				// Objects in the preview set are drawn with RenderMove instead of a full render;
				// all others draw normally.
				foreach (DiagramObject obj in objects)
				{
					if (resizeObjects.Contains(obj))
					{
						obj.RenderMove(ctx);
					}
					else
					{
						DrawObject(obj, ctx);
					}
				}
			}
			else
			{
				foreach (DiagramObject obj in objects)
				{
					DrawObject(obj, ctx);
				}
			}
			// Footnotes are drawn after every object, so they sit on top.
			if (_ShowFootnotes)
			{
				DrawFootnotes(objects, ctx.Context as Graphics, resizeObjects);
			}
		}

		private void DrawFootnote(DiagramObject obj, Graphics gfx)
		{
			// Only objects in the annotation/link list get a box: yellow fill, a pen of width 0
			// (one device pixel whatever the transform), and the number centred in 6-point Arial.
			if (_AnnLinkList.Contains(obj))
			{
				string footText = this.GetFootnoteNumber(obj);
				DualRectangle footRect = this.GetFootnoteRectangle(obj);
				gfx.FillRectangle(Brushes.Yellow, (RectangleF)footRect);
				Pen p = new Pen(Brushes.Black, 0f);
				gfx.DrawRectangle(p, footRect.X, footRect.Y, footRect.Width, footRect.Height);
				Font f = new Font("Arial", 6f);
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				gfx.DrawString(footText, f, SystemBrushes.ControlText, (RectangleF)footRect, sf);
			}
			IDiagramObjectContainer c = obj as IDiagramObjectContainer;
			if (c != null)
			{
				GraphicsState save = gfx.Save();
				DualPoint l = obj.Location;
				// Uses the same move by the container's location as DrawObject, so a nested
				// object's footnote lines up with where that object was drawn.
				gfx.TranslateTransform(l.X, l.Y);
				foreach (DiagramObject child in c.DiagramObjects)
				{
					DrawFootnote(child, gfx);
				}
				gfx.Restore(save);
			}
		}

		private void DrawFootnotes(DiagramObjectCollection objects, Graphics gfx, DiagramObjectCollection resizeObjects)
		{
			foreach (DiagramObject obj in objects)
			{
				DrawFootnote(obj, gfx);
			}
		}

		public DualRectangle GetFootnoteRectangle(DiagramObject obj)
		{
			return GetFootnoteRectangle(obj.Rectangle, obj.FootnoteLocation);
		}

		public DualRectangle GetFootnoteRectangle(DualRectangle objectRectangle, FootnoteLocation loc)
		{
			// Returns a square of FOOTNOTE_WIDTH inches converted to document units, placed at the
			// object's top-right corner.
			DualSize footSize = UnitFunctions.Convert(ContainingDocument.MeasurementUnits, DiagramUnits.Inches, new DualSize(FOOTNOTE_WIDTH, FOOTNOTE_HEIGHT));

			switch (loc)
			{
				// Centred on the corner: for a right edge of 5, a top of 1 and a size of 0.14 in
				// inches, the box is (4.93, 0.93, 0.14, 0.14).
				case FootnoteLocation.OnCorner:
					return new DualRectangle(objectRectangle.Right - footSize.Width / 2, objectRectangle.Top - footSize.Height / 2, footSize.Width, footSize.Height);
				// Sits fully inside the object, flush with its right and top edges.
				case FootnoteLocation.InsideCorner:
					return new DualRectangle(objectRectangle.Right - footSize.Width, objectRectangle.Top, footSize.Width, footSize.Height);
				default:
					// Any other FootnoteLocation value throws.
					throw new Exception("Unrecognized footnote location.");
			}
		}

		// This is 1-based.
		public string GetFootnoteNumber(DiagramObject obj)
		{
			// Objects not in the annotation/link list get "#".
			string retVal = "#";

			if (_AnnLinkList.Contains(obj))
			{
				//compute the number
				DiagramObjectCollection col = new DiagramObjectCollection(obj);
				// The object's position in the list plus one: the third entry shows "3".
				int[] indexList = _AnnLinkList.GetIndiciesOfObjects(col);
				retVal = (indexList[0] + 1).ToString();
			}

			return retVal;
		}

		#endregion

		#region Events

		private void DiagramObjects_Inserted(object sender, CollectionChangedEventArgs e)
		{
			DiagramObject obj = (DiagramObject)e.Value;
			// An object that already has a parent, such as one added inside a container, keeps
			// that parent.
			if (obj.Parent == null)
			{
				obj.Parent = this;
			}
			obj.FirstTargetChanged += new EventHandler(DiagramObject_FirstTargetChanged);

			if (obj is IDiagramObjectContainer)
			{
				// Hooks the new container's whole subtree, so objects added inside it later are
				// tracked as well.
				AttachDiagramObjectEvents((IDiagramObjectContainer)obj);
			}
			UpdateAnnLinkList();
		}

		private void ClearGrouping(DiagramObject obj)
		{
			// Collects every member of every group that obj belongs to, removes those groups, and
			// then removes the whole group-id list of each collected member.
			if (_ObjectsToGroupId[obj] != null)
			{
				DiagramObjectCollection removedObjects = new DiagramObjectCollection();
				System.Collections.ArrayList removedObjectsGroups = (System.Collections.ArrayList)_ObjectsToGroupId[obj];
				foreach (Guid g in removedObjectsGroups)
				{
					DiagramObjectCollection col = (DiagramObjectCollection)_GroupIdToObjects[g];
					if (col != null)
					{
						foreach (DiagramObject dObj in col)
						{
							if (!removedObjects.Contains(dObj))
							{
								removedObjects.Add(dObj);
							}
						}
					}
					_GroupIdToObjects.Remove(g);
				}
				foreach (DiagramObject dObj in removedObjects)
				{
					_ObjectsToGroupId.Remove(dObj);
				}
			}
		}

		/// <summary>
		/// An annotated object has its annotation removed, and the annotation-removed handler then
		/// refreshes the list. An object with only links, or a container whose children may be
		/// annotated, refreshes the list directly.
		/// </summary>
		private void DiagramObjects_Removed(object sender, CollectionChangedEventArgs e)
		{
			DiagramObject obj = (DiagramObject)e.Value;
			// The parent link is cleared first; the grouping is then cleared before the annotation
			// is removed or the list rebuilt.
			obj.Parent = null;

			// if this obj has a group, clear all grouping for all members
			ClearGrouping(obj);

			if (ContainingDocument.IsAnnotated(obj))
			{
				ContainingDocument.RemoveAnnotation(obj);
			}
			else if (obj.HasLinks(false) || obj is IDiagramObjectContainer)
			{
				UpdateAnnLinkList();
			}
		}

		private void DiagramObjects_OrderChanged(object sender, OrderChangedEventArgs e)
		{

		}

		#endregion

		#region persistence

		/// <summary>
		/// Writes the size and margin entries as zero, then the top-level objects in order, the
		/// groups and each object's group ids restricted to objects still at top level, and the
		/// annotation/link list in its current order so footnote numbers survive a reload.
		/// </summary>
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("size-width", new Scalar(0f, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("size-height", new Scalar(0f, AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("margins-top", new Scalar(0f, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("margins-bottom", new Scalar(0f, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("margins-left", new Scalar(0f, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("margins-right", new Scalar(0f, AssociatedContext.DocumentContext));

			OrderedList diagramObjectList = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("diagram-objects", diagramObjectList);
			foreach (DiagramObject dObj in _DiagramObjects)
			{
				diagramObjectList.SaveEntry(new ObjectReference(dObj, AssociatedContext.DocumentContext));
			}

			KeyedDictionary groupToCol = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("group-id-to-objects", groupToCol);
			foreach (Guid UID in _GroupIdToObjects.Keys)
			{
				DiagramObjectCollection col = _GroupIdToObjects[UID] as DiagramObjectCollection;

				OrderedList objs = new OrderedList(AssociatedContext.DocumentContext);

				// only save if one object in the group remains
				int found = 0;
				foreach (DiagramObject o in col)
				{
					if (_DiagramObjects.Contains(o))
					{
						objs.SaveEntry(new ObjectReference(o, AssociatedContext.DocumentContext));
						found++;
					}
				}
				if (found > 0)
				{
					groupToCol.SaveEntry(UID.ToString(), objs);
				}
			}

			KeyedDictionary objToGroup = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("object-to-group-ids", objToGroup);
			// Objects no longer at top level are left out; for each kept object its group ids are
			// stored as Guid strings in list order.
			foreach (DiagramObject obj in _ObjectsToGroupId.Keys)
			{
				if (_DiagramObjects.Contains(obj))
				{
					System.Collections.ArrayList groupIds = _ObjectsToGroupId[obj] as System.Collections.ArrayList;

					OrderedList guids = new OrderedList(AssociatedContext.DocumentContext);

					objToGroup.SaveEntry(new ObjectReference(obj, AssociatedContext.DocumentContext), guids);
					foreach (Guid gid in groupIds)
					{
						guids.SaveEntry(new Scalar(gid.ToString(), AssociatedContext.DocumentContext));
					}
				}
			}

			OrderedList annList = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("ann-link-list", annList);
			foreach (DiagramObject obj in _AnnLinkList)
			{
				annList.SaveEntry(new ObjectReference(obj, AssociatedContext.DocumentContext));
			}
		}

		public override void LoadObjectData()
		{
				// Any value other than the exact string "False" turns templates on.
				_AllowTemplates = (((Scalar)AssociatedContext.GetEntry("allow-templates")).Value.Equals("False")) ? false : true;
				if (AssociatedContext.GetEntry("active-template") != null)
				{
					_ActiveTemplate = (Template)((ObjectReference)AssociatedContext.GetEntry("active-template")).ReferredObject;
				}
			OrderedList diagramList = (OrderedList)AssociatedContext.GetEntry("diagram-objects");
			foreach (Saveable entry in diagramList.Entries)
			{
				ObjectReference objectRef = (ObjectReference)entry;
				_DiagramObjects.Add((DiagramObject)objectRef.ReferredObject);
			}

			KeyedDictionary g2 = (KeyedDictionary)AssociatedContext.GetEntry("group-id-to-objects");
			foreach (Keyable k in g2.Keys)
			{
				Scalar theGroupId = (Scalar)k;
				// Group keys are stored as Guid strings and parsed back here.
				Guid uid = new Guid(theGroupId.Value.ToString());

				OrderedList col = (OrderedList)g2.GetEntry(theGroupId);
				DiagramObjectCollection objs = new DiagramObjectCollection();
				foreach (Saveable entry in col.Entries)
				{
					ObjectReference objectRef = (ObjectReference)entry;
					// A referred object that is not a DiagramObject is added as null.
					objs.Add(objectRef.ReferredObject as DiagramObject);
				}
				_GroupIdToObjects[uid] = objs;
			}

			KeyedDictionary o2g2 = (KeyedDictionary)AssociatedContext.GetEntry("object-to-group-ids");
			foreach (Keyable k in o2g2.Keys)
			{
				ObjectReference o2 = (ObjectReference)k;
				OrderedList groups = (OrderedList)o2g2.GetEntry(o2);
				System.Collections.ArrayList g = new System.Collections.ArrayList();
				foreach (Saveable entry in groups.Entries)
				{
					Scalar theGroupId = (Scalar)entry;
					g.Add(new Guid(theGroupId.Value.ToString()));
				}
				_ObjectsToGroupId[o2.ReferredObject] = g;
			}

			OrderedList annlinklist = (OrderedList)AssociatedContext.GetEntry("ann-link-list");
			// The saved order is restored exactly, so renumbered footnotes keep their numbers.
			_AnnLinkList.Clear();
			foreach (Saveable entry in annlinklist.Entries)
			{
				ObjectReference objectRef = (ObjectReference)entry;
				_AnnLinkList.Add((DiagramObject)objectRef.ReferredObject);
			}
			// Done here because the id constructor used for loading does not attach document
			// events.
			AttachDocumentEvents();

			// documents from older versions need their annotation/link list rebuilt once loading has finished
			if (AssociatedContext.DocumentContext.DocumentVersion < new Version(3, 2, 2))
			{
				_FixAnnLinkList = true;
			}
			// The rest of the setup waits for the whole document to finish loading, when
			// referenced objects and the template are available.
			ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
		}

		private bool _FixAnnLinkList = false;

		private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
		{
			// Set for older documents, so their annotation/link list is rebuilt from the loaded
			// tree.
			if (_FixAnnLinkList)
			{
				this.UpdateAnnLinkList();
			}

			// create the background diagramobject frag
			if (ActiveTemplate != null && ActiveTemplate.Name.Length > 0)
			{
				ReferenceDiagramObject obj = new ReferenceDiagramObject(ActiveTemplate, ContainingDocument);
				obj.InteractionMap = new InteractionTreeMap(this.ContainingDocument);
				obj.IsBackground = true;
				obj.IsLocked = true;
				this.DiagramObjects.Insert(0, obj);
			}
		}

		/// <summary>
		/// The setters replace the maps outright; whoever sets them must keep both maps consistent
		/// with each other.
		/// </summary>
		public Hashtable GroupIdToObjects
		{
			get { return _GroupIdToObjects; }
			set { _GroupIdToObjects = value; }
		}
		public Hashtable ObjectsToGroupId
		{
			get { return _ObjectsToGroupId; }
			set { _ObjectsToGroupId = value; }
		}

		public void Group(DiagramObjectCollection c)
		{
			// A group needs at least two objects. A new Guid is appended to each member's list, so
			// an object can belong to several nested groups, with the newest last.
			if (c.Count > 1)
			{
				System.Collections.ArrayList theGroupIds;
				Guid UID = System.Guid.NewGuid();
				DiagramObjectCollection theCol = c.ShallowCopy() as DiagramObjectCollection;
				_GroupIdToObjects[UID] = theCol;
				foreach (DiagramObject o in theCol)
				{
					theGroupIds = _ObjectsToGroupId[o] as System.Collections.ArrayList;

					if (theGroupIds == null)
					{
						theGroupIds = new System.Collections.ArrayList();
						_ObjectsToGroupId[o] = theGroupIds;
					}

					theGroupIds.Add(UID);
				}
			}
		}

		public void UnGroup(DiagramObjectCollection c)
		{
			// Dissolves the newest group of the first object passed in: that group's Guid is
			// removed from the map, and each of its members drops its last group id, or loses its
			// entry when only one id remains.
			if (c.Count > 0 && _ObjectsToGroupId[c[0]] != null)
			{
				// remove the most recently added UID from all items
				System.Collections.ArrayList theGroupIds = _ObjectsToGroupId[c[0]] as System.Collections.ArrayList;
				Guid UID = (Guid)theGroupIds[theGroupIds.Count - 1];

				DiagramObjectCollection theCol = _GroupIdToObjects[UID] as DiagramObjectCollection;
				// remove the UID and object passed in
				foreach (DiagramObject o in theCol)
				{
					theGroupIds = _ObjectsToGroupId[o] as System.Collections.ArrayList;
					if (theGroupIds.Count == 1)
					{
						_ObjectsToGroupId.Remove(o);
					}
					else
					{
						theGroupIds.RemoveAt(theGroupIds.Count - 1);
					}
				}
				_GroupIdToObjects.Remove(UID);
			}
		}


		public override string TypeName
		{
			get { return "Quaratia:Diagram"; }
		}

		/// <summary>
		/// Builds a copy for another document with its own object tree, groups and template.
		/// </summary>
		public virtual Diagram Copy(PersistableDocument doc)
		{
			Diagram d = (Diagram)CopyToDocument(doc);

			// The copy starts with an empty list and no event subscribers, so it does not notify
			// listeners of the original.
			d._AnnLinkList = new DiagramObjectCollection();

			// get rid of events
			d.AnnLinkListUpdated = null;
			d.ActiveTemplateChanged = null;

			d._DiagramObjects = new DiagramObjectCollection();

			d.AttachDiagramObjectEvents();

			Hashtable hashTable = new Hashtable();
			// hashTable is filled with original-to-copy object pairs by DeepCopy and is used below
			// to remap groups.
			DiagramObjectCollection dOC = DiagramObjects.DeepCopy(doc, hashTable);

			d.DetachDiagramObjectEvents(dOC);
			d.DiagramObjects.AddRange(dOC);

			d._GroupIdToObjects = new Hashtable();
			d._ObjectsToGroupId = new Hashtable();
			// Groups are rebuilt from the copied objects through Group, so they get new Guids; a
			// group with fewer than two copied members is dropped.
			foreach (Guid UID in _GroupIdToObjects.Keys)
			{
				DiagramObjectCollection col = _GroupIdToObjects[UID] as DiagramObjectCollection;
				DiagramObjectCollection newCol = new DiagramObjectCollection();

				foreach (DiagramObject obj in col)
				{
					if (hashTable.ContainsKey(obj))
					{
						newCol.Add((DiagramObject)hashTable[obj]);
					}
				}

				if (newCol.Count > 1)
				{
					d.Group(newCol);
				}
			}

			// make sure template is transfered
			if (_ActiveTemplate != null)
			{
				// A diagram with a template can only be copied into a DesignDocument; any other
				// document type makes this cast throw.
				DesignDocument theDesDoc = (DesignDocument)doc;

				// AddTemplateToDocument maps the IQs and all obj's to the new doc
				d._ActiveTemplate = _ActiveTemplate.AddTemplateToDocument(theDesDoc, false);
			}
			d._AllowTemplates = this._AllowTemplates;

			// The copy's footnote order comes from walking the copied tree, not from the
			// original's renumbered order.
			d.UpdateAnnLinkList();

			return d;
		}

		public bool IsAnnotatedOrLinked(DiagramObject obj)
		{
			return _AnnLinkList.Contains(obj);
		}

		/// <summary>
		/// Entries that still qualify keep their current order, entries that no longer qualify are
		/// removed, and new ones are appended in walk order. For example, [A, B, C] with B losing
		/// its annotation and D gaining one becomes [A, C, D], so C's number goes from 3 to 2.
		/// </summary>
		public void UpdateAnnLinkList()
		{
			ArrayList newList = AnnotatedOrLinked;

			ArrayList removeList = new ArrayList();
			
			foreach (DiagramObject obj in _AnnLinkList)
			{
				if (!newList.Contains(obj))
				{
					removeList.Add(obj);
				}
			}

			foreach (DiagramObject obj in removeList)
			{
				_AnnLinkList.Remove(obj);
			}

			foreach (DiagramObject obj in newList)
			{
				if (!_AnnLinkList.Contains(obj))
				{
					_AnnLinkList.Add(obj);
				}
			}

			OnAnnLinkListUpdated(EventArgs.Empty);
		}

		private void ContainingDocument_AnnotationAdded(object sender, AnnotationEventArgs e)
		{
			// Annotations on anything other than a diagram object are ignored; all others trigger
			// a full rebuild.
			if (!(e.Object is DiagramObject))
			{
				return;
			}
			UpdateAnnLinkList();
		}

		private void ContainingDocument_AnnotationRemoved(object sender, AnnotationEventArgs e)
		{
			if (!(e.Object is DiagramObject))
			{
				return;
			}
			UpdateAnnLinkList();
		}

		private void DiagramObject_FirstTargetChanged(object sender, EventArgs e)
		{
			UpdateAnnLinkList();
		}

		public int GetAnnotationIndex(DiagramObject obj)
		{
			// Zero-based, so it is one less than the number GetFootnoteNumber shows.
			return _AnnLinkList.IndexOf(obj);
		}

		/// <summary>
		/// Moves one entry. Moving index 3 to 0 makes footnote 4 become 1, and the former 1 to 3
		/// become 2 to 4. The event then lets the footnotes be redrawn.
		/// </summary>
		public void RenumberAnnotation(int index, int newIndex)
		{
			DiagramObject theObj = _AnnLinkList[index];
			_AnnLinkList.RemoveAt(index);
			_AnnLinkList.Insert(newIndex, theObj);
			OnAnnLinkListUpdated(EventArgs.Empty);
		}

		#endregion
	}
}
