/*
 * Keeps a diagram object's formatted text as an RTF string and makes every formatting change the
 * same way: it loads that string into one shared static rich text box, applies the change to the
 * whole selection, and reads the RTF back. The Rtf setter is the hub. The formatting setters, the
 * Text setter, and the nested edit's Commit and RollBack all pass through it, and it refreshes the
 * cached character count and, when AutoSize is on, the size. The nested edit snapshots old and new
 * RTF and lengths so a change can be applied or undone. Hyperlink objects tied to the text are
 * copied, saved, loaded and moved along with whichever container holds the object.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.Editors;
using Color = System.Drawing.Color;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Subclasses can narrow the text area; here the text rectangle is the whole moved rectangle.
	/// </summary>
	internal abstract class RichTextObject : TextObject
	{
		private static Hashtable _RtfGfxToRichTextBox 
			= new Hashtable();
		/// <summary>
		/// Scratch box shared by every instance. Each use loads the caller's own Rtf first and
		/// clears the box afterwards, so no object's text is meant to survive between calls.
		/// </summary>
		private static ControlledRichTextBox _RTF_EDITOR 
			= new ControlledRichTextBox();

		private const string _RTF_TEXT_DATA_KEY = "rtf-text";

		private const string _RTF_SINGLE_CHAR = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}
{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\f0\fs20 j\par
}";

		/// <summary>
		/// Starting document for the Text setter, which appends plain text into it so the text
		/// takes this font setup.
		/// </summary>
		private const string _RTF_BLANK = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}
{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\f0\fs20 \par
}";

		/// <summary>
		/// Placeholder content assigned by the constructor for newly created objects.
		/// </summary>
		private const string _RTF_ENTER_TEXT = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fswiss\fcharset0 Arial;}}
{\*\generator Msftedit 5.41.15.1503;}\viewkind4\uc1\pard\f0\fs20 enter text...\par
}";

		private IDiagramEditor _DiagramEditor;
		private string _Rtf;
		/// <summary>
		/// Character count of the text in _Rtf as measured by the scratch box. Render skips text
		/// work when it is zero, and it is saved and loaded alongside the RTF.
		/// </summary>
		private int _TextLength;
        /// <summary>
        /// Hyperlink objects belonging to this text; OnParentChanged adds them to and removes them
        /// from the parent container together with this object.
        /// </summary>
        private ArrayList _AssociatedHyperlinks = new ArrayList();
		/// <summary>
		/// Links made by LinkSelection during an edit, kept apart from _AssociatedHyperlinks and
		/// created on first use.
		/// </summary>
		private ArrayList _EditAssociatedHyperlinks;
		/// <summary>
		/// Decides whether LinkSelection is allowed and whether the Text setter leaves its result
		/// in the scratch box or stores it into Rtf.
		/// </summary>
		private bool _IsBeingEdited;

		/// <summary>
		/// Container the object most recently left, kept so DiagramObjects_Removed can still reach
		/// it after _OldParent has moved on.
		/// </summary>
		private IDiagramObjectContainer _PreviousParent;
		/// <summary>
		/// Container currently holding this object, whose Removed event this object listens to.
		/// </summary>
		private IDiagramObjectContainer _OldParent;

		/// <summary>
		/// Undoable text change: it captures the object's current RTF and length and the editing
		/// box's RTF and length at construction, so Commit applies the new pair and RollBack
		/// restores the old one.
		/// </summary>
		internal class RichTextObjectEdit : DiagramObjectStyleEdit
		{
			private RichTextObject _EditedObject;

			private string _OldRtf;
			private string _NewRtf;
			private int _OldTextLength;
			private int _NewTextLength;

			private ArrayList _OldHyperlinks = new ArrayList();
			private ArrayList _NewHyperlinks = new ArrayList();

			private Hashtable _OldIndiciesToHyperlinks = new Hashtable();
			private Hashtable _OldHyperlinkStarts = new Hashtable();
			private Hashtable _OldHyperlinkLengths = new Hashtable();
			private Hashtable _OldHyperlinkLineRectangles = new Hashtable();
			private Hashtable _OldHyperlinkLinks = new Hashtable();
			private Hashtable _OldHyperlinkAnnotations = new Hashtable();

			private Hashtable _NewIndiciesToHyperlinks = new Hashtable();
			private Hashtable _NewHyperlinkStarts = new Hashtable();
			private Hashtable _NewHyperlinkLengths = new Hashtable();
			private Hashtable _NewHyperlinkLineRectangles = new Hashtable();
			private Hashtable _NewHyperlinkLinks = new Hashtable();
			private Hashtable _NewHyperlinkAnnotations = new Hashtable();

			public RichTextObjectEdit(RichTextObject rto, RichTextBox b, Hashtable newValues)
				: base(rto, newValues)
			{
				_EditedObject = rto;

				// Both snapshots are taken before anything changes, so RollBack returns exactly to
				// this state.
				_OldRtf = rto.Rtf;
				_NewRtf = b.Rtf;

				PopulateHyperlinkData();

				// The cached field is read directly rather than recounted, so the restored length
				// equals what the object held.
				_OldTextLength = rto._TextLength;
				_NewTextLength = b.TextLength;
			}

			private void PopulateHyperlinkData()
			{
			}

			// return an int array of the keys in increasing order
			private int[] GetSortedIntKeys(Hashtable t)
			{
				int[] intKeys = new int[t.Count];
				int i = 0;
				// Every key must be a boxed int, or the foreach cast throws. Example: keys {7, 2,
				// 5} give [2, 5, 7].
				foreach (int key in t.Keys)
					intKeys[i++] = key;
				Array.Sort(intKeys);
				return intKeys;
			}

			private void CommitHyperlinks()
			{
			}

			private void RollBackHyperlinks()
			{
			}

			public override void Commit()
			{
				// The Rtf setter recounts the length itself; the next line then sets the captured
				// count explicitly.
				_EditedObject.Rtf = _NewRtf;
				_EditedObject._TextLength = _NewTextLength;

				CommitHyperlinks();

				// Resizing happens after both text and length are final, so the new size reflects
				// the committed text.
				if (_EditedObject.AutoSize)
					_EditedObject.ResetSize();

				base.Commit();
			}

			public override void RollBack()
			{
				// Mirrors Commit with the old values so undo and redo go through the same setter
				// path.
				_EditedObject.Rtf = _OldRtf;
				_EditedObject._TextLength = _OldTextLength;

				RollBackHyperlinks();

				if (_EditedObject.AutoSize)
					_EditedObject.ResetSize();

				base.RollBack();
			}
		}

		public RichTextObject(PersistableDocument doc)
			: base(doc)
		{
			// New objects start with the placeholder text.
			Rtf = _RTF_ENTER_TEXT;

			// Assigning each property its current value runs the overriding setters, which write
			// the style's font name, size and bold, italic and underline flags into the
			// placeholder RTF.
			FontName = FontName;
			FontSize = FontSize;
            Bold = Bold;
            Italic = Italic;
            Underline = Underline;
            // The loading constructor skips this subscription; LoadObjectData arranges it for
            // after the document finishes loading.
            AppliedStyle.PropertyChanged += Style_PropertyChanged;
		}

		/// <summary>
		/// All state, including _Rtf and _TextLength, is filled in later by LoadObjectData.
		/// </summary>
		public RichTextObject(PersistableDocument doc, Guid id)
			: base(doc, id)
		{
			//current data loaded by the Loadable init function
		}

		public override DiagramObject Copy(PersistableDocument newDoc)
		{
			// The base copy must be a RichTextObject; otherwise the as-cast yields null and the
			// next lines throw.
			RichTextObject rtcopy = base.Copy(newDoc) as RichTextObject;

			// A fresh list keeps the copy's links apart from the source's. Each link is copied
			// into the new document and pointed at the copy.
			rtcopy._AssociatedHyperlinks = new ArrayList();
			foreach(RichTextHyperlink link in _AssociatedHyperlinks)
			{
				RichTextHyperlink linkCopy = link.Copy(newDoc) as RichTextHyperlink;
				linkCopy.SetParentRichTextObject(rtcopy);

				rtcopy._AssociatedHyperlinks.Add(linkCopy);
			}

            // The copy needs its own subscription to its own applied style.
            rtcopy.AppliedStyle.PropertyChanged += rtcopy.Style_PropertyChanged;

			return rtcopy;
		}

        public override Style CustomStyle
        {
            get { return base.CustomStyle; }
            set
            {
                // Unsubscribe from the outgoing style first so its later changes no longer reach
                // this object.
                AppliedStyle.PropertyChanged -= Style_PropertyChanged;

                base.CustomStyle = value;

                Style c = AppliedStyle;

                // Each of these setters rewrites the RTF through the scratch box, so the new style
                // lands both in the stored properties and in the text formatting.
                Bold = c.Bold;
                BorderColor = c.BorderColor;
                BorderWidth = c.BorderWidth;
                FillColor = c.FillColor;
                FontName = c.FontName;
                FontSize = c.FontSize;
                ForeColor = c.ForeColor;
                HorizontalAlignment = c.HorizontalAlignment;
                Italic = c.Italic;
                Underline = c.Underline;
                VerticalAlignment = c.VerticalAlignment;

                // Re-subscribe, this time to the style now applied.
                c.PropertyChanged += Style_PropertyChanged;
            }
        }

		public override string FontName
		{
		  get { return base.FontName; }
		  set
		  {
		    // Sets the new family on all text, keeping the current size and Font.Style, then
		    // stores the value in the base.
		    ControlledRichTextBox editor = _RTF_EDITOR;
			  editor.Rtf = Rtf;
			  editor.SelectAll();
			  editor.SelectionFont = new Font(value, FontSize, Font.Style);

			  Rtf = editor.Rtf;
			  // Emptying the shared box leaves it ready for the next caller.
			  editor.Clear();

				base.FontName = value;
			}
		}

		public override float FontSize
		{
			get { return base.FontSize; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();
				// Uses the new size with the current family and style for the whole text.
				editor.SelectionFont = new Font(FontName, value, Font.Style);

			  Rtf = editor.Rtf;
			  editor.Clear();

				base.FontSize = value;
			}
		}

		public override Color ForeColor
		{
			get { return base.ForeColor; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();

				// Recolours every character, including runs that had other colours, such as blue
				// link text.
				editor.SelectionColor = value;

				Rtf = editor.Rtf;
				editor.Clear();

				base.ForeColor = value;
			}
		}

		public override StringAlignment HorizontalAlignment
		{
			get { return base.HorizontalAlignment; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();

				// AlignmentFunctions converts the StringAlignment into the box's paragraph
				// alignment, which is applied to all paragraphs.
				editor.SelectionAlignment 
					= AlignmentFunctions.GetHorizontalAlignment(value);

				Rtf = editor.Rtf;
				editor.Clear();

				base.HorizontalAlignment = value;
			}
		}

		public override bool Bold
		{
			get { return base.Bold; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();
				// Only the Bold bit of Font.Style is set or cleared. Example: Bold|Italic with
				// value false gives Italic.
				editor.SelectionFont = new Font(FontName, FontSize, value ? Font.Style | FontStyle.Bold : Font.Style & ~FontStyle.Bold);

				Rtf = editor.Rtf;
				editor.Clear();

				base.Bold = value;
			}
		}

		public override bool Italic
		{
			get { return base.Italic; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();
				// Same bit handling as Bold, for the Italic flag.
				editor.SelectionFont = new Font(FontName, FontSize, value ? Font.Style | FontStyle.Italic : Font.Style & ~FontStyle.Italic);

				Rtf = editor.Rtf;
				editor.Clear();

                base.Italic = value;
			}
		}

		public override bool Underline
		{
			get { return base.Underline; }
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				editor.Rtf = Rtf;
				editor.SelectAll();
				// Same bit handling as Bold, for the Underline flag.
				editor.SelectionFont = new Font(FontName, FontSize, value ? Font.Style | FontStyle.Underline : Font.Style & ~FontStyle.Underline);

				Rtf = editor.Rtf;
				editor.Clear();

				base.Underline = value;
			}
		}


		public override DualRectangle GetTextRectangle(Graphics gfx)
		{
			return MovedRectangle;
		}

		public override DualRectangle GetTextEditorRectangle(Graphics gfx)
		{
			return GetTextRectangle(gfx);
		}

		public override RectangleF GetInvalidRectangle(Graphics gfx, bool selected)
		{
			// Extends the base invalid area vertically to cover the aligned rich text rectangle,
			// leaving the horizontal extent unchanged. Example: base Y 10, height 20 and text Y 5,
			// bottom 40 give Y 5, height 35.
			DualRectangle baseInval = (DualRectangle) base.GetInvalidRectangle(gfx, selected);
			DualRectangle rtf = GetRichTextRectangle(gfx);

			float bottom = Math.Max(rtf.Bottom, baseInval.Bottom);
			baseInval.Y = Math.Min(rtf.Y, baseInval.Y);
			baseInval.Height = bottom - baseInval.Y;
      
			return (RectangleF) baseInval;
		}

		public override RectangleF GetInvalidMovedRectangle(Graphics gfx, bool selected)
		{
			// Same vertical union as GetInvalidRectangle, but over the area in its moved position.
			DualRectangle baseInval = (DualRectangle) base.GetInvalidMovedRectangle(gfx, selected);
			DualRectangle rtf = GetRichTextRectangle(gfx);

			float bottom = Math.Max(rtf.Bottom, baseInval.Bottom);
			baseInval.Y = Math.Min(rtf.Y, baseInval.Y);
			baseInval.Height = bottom - baseInval.Y;

			return (RectangleF) baseInval;
		}

		protected DualRectangle GetRichTextRectangle(Graphics gfx)
		{
			// Positions the text size inside the text rectangle according to the object's
			// alignment.
			DualSize rt = GetRichTextSize(gfx);
			DualPoint pt = GetAlignedLocation(GetTextRectangle(gfx), rt);

			return new DualRectangle((PointF) pt, (SizeF) rt);
		}

		protected DualSize GetRichTextSize(Graphics gfx)
		{
			return DualSize.Empty;
		}

		private void UpdateEditorLocAndSize()
		{
			ControlledRichTextBox editor = _RTF_EDITOR;
			// The parent's transform is applied to a graphics object from the box so the
			// world-space text bounds can be converted to device pixels for placing the control.
			Graphics gfx = editor.CreateGraphics();
			Parent.ApplyCurrentTransform(gfx);
			DualRectangle textRct = GetTextEditorRectangle(gfx);
			DualSize textSize = GetRichTextSize(gfx);
			DualPoint textPt = GetAlignedLocation(textRct, textSize);
			RectangleF textBounds = new RectangleF((PointF) textPt,
															(SizeF) textSize);

			Rectangle editBounds = (Rectangle) DrawingFunctions.TransformRectangle(
																	CoordinateSpace.Device,
																	CoordinateSpace.World,
																	textBounds,
																	gfx);

			// The box is placed at the converted bounds, with small fixed padding added to the
			// left edge, width and height.
			editor.Left   = editBounds.X - 1;
			editor.Top    = editBounds.Y;
			editor.Width  = editBounds.Width + 3;
			editor.Height = editBounds.Height + 1;

			gfx.Dispose();
		}

		public override object GetEditor(IDiagramEditor diagEd, out EditMode mode)
		{
			// Returns no separate editor object and reports that editing is handled by the diagram
			// editor.
			mode = EditMode.DiagramEditor;
			return null;
		}

		protected override void OnParentChanged(EventArgs e)
		{
			// Records the container being left before _OldParent is cleared; the Removed handler
			// needs it.
			_PreviousParent = _OldParent;

			if(_OldParent != null)
			{
				// Stops listening to the old container and takes this object's links out of it.
				_OldParent.DiagramObjects.Removed -= DiagramObjects_Removed;

				foreach(RichTextHyperlink link in _AssociatedHyperlinks)
					if(_OldParent.DiagramObjects.Contains(link))
						_OldParent.DiagramObjects.Remove(link);

				_OldParent = null;
			}

			if(Parent != null)
			{
				_OldParent = Parent;
				_OldParent.DiagramObjects.Removed += DiagramObjects_Removed;

				// The Contains check keeps a link from being added twice to the new container.
				foreach(RichTextHyperlink link in _AssociatedHyperlinks)
					if(!_OldParent.DiagramObjects.Contains(link))
						_OldParent.DiagramObjects.Add(link);				
			}

			base.OnParentChanged(e);
		}

		public virtual RichTextHyperlink LinkSelection()
		{
			ControlledRichTextBox editor = _RTF_EDITOR;

			// Linking works only on a selection in the shared box during an edit, so it is refused
			// otherwise.
			if(!_IsBeingEdited)
				throw new InvalidOperationException("You can only link a selection" +
					" when the component is being edited.");

			RichTextHyperlink link = new RichTextHyperlink(ContainingDocument, this);

			// Start and length come straight from the box selection. Example: selecting characters
			// 4 to 9 gives start 4, length 6.
			link.StartCharacterIndex = editor.SelectionStart;
			link.CharacterLength = editor.SelectionLength;

			// Colours the selected text blue in the box so the linked range is visible.
			editor.SelectionColor = Color.Blue;

			if(_EditAssociatedHyperlinks == null)
				_EditAssociatedHyperlinks = new ArrayList();

			_EditAssociatedHyperlinks.Add(link);

			// _DiagramEditor must be set. The link is registered as an object and as a link before
			// Associate ties it to the box and the editor.
			_DiagramEditor.AddObject(link);
			_DiagramEditor.AddLink(link);

			link.Associate(editor, _DiagramEditor);

			return link;
		}

		public virtual void RemoveLinkOnSelection()
		{
		}

		public virtual bool CanLinkSelection
		{
			get { return false; }
		}

		public void SaveEditorValues()
		{
		}

		public virtual void SaveAndCloseEditor()
		{
		}


		private void Editor_VisibleChanged(object sender, EventArgs e)
		{
			// Hiding the box ends the edit through SaveAndCloseEditor.
			ControlledRichTextBox b = (ControlledRichTextBox) sender;

			if(!b.Visible)
				SaveAndCloseEditor();
		}

		private void Editor_TextChanged(object sender, EventArgs e)
		{
			// Each text change re-fits the box to the text.
			UpdateEditorLocAndSize();
		}

		private void Editor_SelectionChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Stores the RTF, loads it into the scratch box only to read the character count, clears
		/// the box, then resizes if AutoSize is on. Every formatting setter ends here, so each
		/// change also recounts and may resize.
		/// </summary>
		public string Rtf
		{
			set 
			{
				_Rtf = value;
			  
				ControlledRichTextBox editor = _RTF_EDITOR;
			  // Reads back through the getter, which returns the value stored just above.
			  editor.Rtf = Rtf;
			  _TextLength = editor.TextLength;
			  editor.Clear();

			  UpdateCache();

				if(AutoSize)
					ResetSize();
			}
			get { return _Rtf; }
		}

		public RichTextHyperlink[] AssociatedHyperlinks
		{
		  get 
		  { 
				// Builds a new array on each call, so changing the array does not change the
				// object's list.
				return (RichTextHyperlink[]) 
					_AssociatedHyperlinks.ToArray(typeof(RichTextHyperlink));
		  }
		}

		public string Text
		{
			set
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
                // Replaces all text with the plain text, formatted as the blank document plus the
                // object's current horizontal alignment.
                editor.Rtf = _RTF_BLANK;
				editor.SelectionAlignment
					= AlignmentFunctions.GetHorizontalAlignment(HorizontalAlignment);
				editor.AppendText(value);

				// During an edit the text stays in the shared box with the caret at its end.
				// Otherwise the box's RTF becomes the object's Rtf and the box is emptied.
				if(_IsBeingEdited)
					editor.SelectionStart = editor.TextLength;
				else
				{
					_TextLength = editor.TextLength;
					Rtf = editor.Rtf;
					editor.Text = "";

					if(AutoSize)
						ResetSize();
				}
			}
		}

		public override void Render(DiagramRenderingContext ctx)
		{
            // Graphics contexts draw the text area and HTML contexts write markup. Every type then
            // reaches the base render.
            if (ctx.Type == DiagramRenderType.Graphics)
                Render((Graphics)ctx.Context, ctx.MaskHyperlinks);
            else if (ctx.Type == DiagramRenderType.Html)
                Render((HtmlRenderingContext)ctx.Context);

			base.Render(ctx);
		}


		private void Render(HtmlRenderingContext hrc)
		{

		}

		public override void RenderMove(DiagramRenderingContext ctx)
		{
            if (ctx.Type == DiagramRenderType.Graphics)
                RenderMove((Graphics)ctx.Context, ctx.MaskHyperlinks);
		}

		private void Render(Graphics gfx, bool maskLinks)
		{
			// Rectangle is the resting position; RenderMove uses MovedRectangle for the same
			// drawing during a move.
			Render(gfx, (RectangleF) Rectangle, maskLinks);
		}

		private void RenderMove(Graphics gfx, bool maskLinks)
		{
			Render(gfx, (RectangleF) MovedRectangle, maskLinks);
		}

		private void Render(Graphics gfx, RectangleF rect, bool maskLinks)
		{
			// Fills the whole area first, then does text work only when the text is non-empty.
			Brush fb = new SolidBrush(FillColor);
			gfx.FillRectangle(fb, rect);
			fb.Dispose();

			if(_TextLength > 0)
			{
				DualRectangle ctrlRct = GetRichTextRectangle(gfx);
				DrawingFunctions.TransformRectangle(CoordinateSpace.Device,
						CoordinateSpace.World,
						ctrlRct,
						gfx);
        
				// Switches to untransformed pixel units and then restores the saved state, so the
				// caller's transform and units come back unchanged.
				GraphicsState origState = gfx.Save();
				gfx.ResetTransform();
        
				gfx.PageUnit = GraphicsUnit.Pixel;
				gfx.PageScale = 1.0F;

				gfx.Restore(origState);
			}
		}

		public override void CommitObjectData()
		{
			base.CommitObjectData ();

		  // Saves under the keys that LoadObjectData reads back: length, RTF and an ordered list
		  // of link references.
		  AssociatedContext.SaveEntry("text-length", new Scalar(_TextLength, AssociatedContext.DocumentContext));
		  AssociatedContext.SaveEntry("rtf", new Scalar(Rtf, AssociatedContext.DocumentContext));

			OrderedList orderedList = new OrderedList(AssociatedContext.DocumentContext);
		  // The list is registered first and filled afterwards; links are saved as references, not
		  // copies.
		  AssociatedContext.SaveEntry("associated-hyperlinks", orderedList);

			foreach(RichTextHyperlink link in _AssociatedHyperlinks)
				orderedList.SaveEntry(new ObjectReference(link, AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData ();

			// Both entries are cast without checks, unlike the hyperlink list below, which may be
			// absent.
			_TextLength = (int) ((Scalar) AssociatedContext.GetEntry("text-length")).Value;
			// Assigned to the field, not to Rtf, so loading neither recounts the length nor
			// resizes.
			_Rtf = (string) ((Scalar) AssociatedContext.GetEntry("rtf")).Value;


			OrderedList orderedList = (OrderedList) 
				AssociatedContext.GetEntry("associated-hyperlinks");

			if(orderedList != null)
			{
				foreach(Saveable saveable in orderedList.Entries)
				{
					ObjectReference reference = (ObjectReference) saveable;
					RichTextHyperlink link = (RichTextHyperlink)
						reference.ReferredObject;

					_AssociatedHyperlinks.Add(link);
					// Each loaded link is pointed back at this object as its parent text.
					link.SetParentRichTextObject(this);
				}
			}

			// The style subscription is deferred until the whole document has loaded; the handler
			// removes itself so it runs once.
			ContainingDocument.FinishedLoading += ContainingDocument_FinishedLoading;
		}

		protected override DualSize GetAutoSize(float width)
		{
			return new DualSize(0.0F, 0.0F);
		}

		public override void ResetSize()
		{
			// Without a parent the size is left unchanged.
			if(Parent != null)
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				Graphics gfx = editor.CreateGraphics();
				// Page units follow the document's measurement units, so the text width passed to
				// GetAutoSize is in those units.
				UnitFunctions.SetMeasurementPageUnits(gfx, ContainingDocument.MeasurementUnits);

				DualRectangle rct = GetTextRectangle(gfx);
				DualSize size = GetAutoSize(rct.Width);
				SetSize(size);

				gfx.Dispose();
			}
		}

		protected override void ProcessResizeBoxMove(ResizeBox box)
		{
			// After the base handling, the shared box is sized to the moved rectangle converted to
			// device pixels, with the same padding as UpdateEditorLocAndSize.
			base.ProcessResizeBoxMove(box);

			if(Parent != null)
			{
				ControlledRichTextBox editor = _RTF_EDITOR;
				Graphics gfx = editor.CreateGraphics();
				Parent.ApplyCurrentTransform(gfx);

				editor.Rtf = Rtf;
				Size size = (Size) DrawingFunctions.TransformSize(
						CoordinateSpace.Device,
						CoordinateSpace.World,
						MovedRectangle.Size,
						gfx);
				editor.Width = size.Width + 3;
				editor.Height = size.Height + 1;

				gfx.Dispose();
			}
		}

		private void DiagramObjects_Removed(object sender, CollectionChangedEventArgs e)
		{
			// Runs for any removal from the container; only removing this object itself pulls its
			// links from the container it was in.
			RichTextObject rto = e.Value as RichTextObject;

			if(object.ReferenceEquals(rto, this))
				foreach(RichTextHyperlink link in _AssociatedHyperlinks)
					if(_PreviousParent.DiagramObjects.Contains(link))
						_PreviousParent.DiagramObjects.Remove(link);
		}

		public override TextEditCapabilities TextEditCapabilities
		{
			get 
			{
				// Text formatting features this object offers to text editing tools: font family,
				// size, bold, italic, underline, colour, left, centre and right alignment, and
				// style name.
				return TextEditCapabilities.FontFamily |
					TextEditCapabilities.FontSize |
					TextEditCapabilities.Bold |
					TextEditCapabilities.Italic | 
					TextEditCapabilities.Underline | 
					TextEditCapabilities.FontColor |
					TextEditCapabilities.HorizontalAlignLeft |
					TextEditCapabilities.HorizontalAlignCenter | 
					TextEditCapabilities.HorizontalAlignRight |
                    TextEditCapabilities.StyleName;
			}
		}

      void Style_PropertyChanged(object sender, StylePropertyChangedEventArgs e)
      { }

      private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
      {
		  // One-shot handler: it detaches first, then subscribes to the applied style's changes.
		  ContainingDocument.FinishedLoading -= ContainingDocument_FinishedLoading;

          AppliedStyle.PropertyChanged += Style_PropertyChanged;
      }

      private void UpdateCache()
      { }

    }
}
