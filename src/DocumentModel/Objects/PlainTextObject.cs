/*
 * Provides a text diagram object with in-place editing, drawing, HTML export and saving of its
 * text and wrap setting. One panel and one text box are shared by every instance. GetEditor fills
 * them from the object's style, sizes the panel to the aligned text area in device pixels and
 * hooks the events. Once the panel has been shown and then becomes hidden, SaveAndCloseEditor
 * wraps the text box state in a PlainTextObjectEdit and passes it to the diagram editor. That edit
 * applies the text and style on Commit, restores them on RollBack, and re-fits the size when
 * AutoSize is on.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.Editors;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal abstract class PlainTextObject : TextObject
	{
		/// <summary>
		/// Static and shared by all instances, so only one object can be edited at a time.
		/// _DiagramEditor and the event hookups belong to whichever object last called GetEditor.
		/// </summary>
		private static ControlledPanel _CONTAINING_PANEL = new ControlledPanel();
		private static ControlledTextBox _TEXT_EDITOR = new ControlledTextBox();
		private string _Text = "enter text...";
		private bool _Wordwrap = true;
		/// <summary>
		/// Set when the panel becomes visible. Only a hide that follows a show triggers the save,
		/// and the save clears it again.
		/// </summary>
		private bool _HasBeenVisible;
		private IDiagramEditor _DiagramEditor;

		// CTOR for making new elements
		public PlainTextObject(PersistableDocument doc) : base(doc)
		{
		}

		public PlainTextObject(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override DualRectangle GetTextRectangle(Graphics gfx)
		{
			return Rectangle;
		}

		public override DualRectangle GetTextEditorRectangle(Graphics gfx)
		{
			return GetTextRectangle(gfx);
		}

		/// <summary>
		/// Wrapped text is measured at the text rectangle's width, truncated to int (120.7 becomes
		/// 120). With no text, or with wrap off, it measures "a", giving the height of one line.
		/// </summary>
		protected virtual DualSize GetTextSize(Graphics gfx)
		{
			DualRectangle targetRect = GetTextRectangle(gfx);
			DualSize sz = DualSize.Empty;
			string text = Text;

			if (text.Length > 0 && Wordwrap)
			{
				sz = (DualSize)gfx.MeasureString(text, Font, (int)targetRect.Width);
			}
			else // measure 1.0 by design
			{
				sz = (DualSize)gfx.MeasureString("a", Font, (int)targetRect.Width);
			}

			return sz;
		}

		/// <summary>
		/// The height comes from measuring the text (one line when empty or unwrapped), and the
		/// width is forced to the target width. The result is placed by GetAlignedLocation and
		/// clipped to the target. For example, a 100×20 target with text measuring 45 high gives a
		/// size of 100×20.
		/// </summary>
		protected DualRectangle GetAlignedRectangle(Graphics gfx, DualRectangle targetRect, string text, Font f)
		{
			DualRectangle alignedRect = targetRect;

			DualSize sz = DualSize.Empty;

			if (text.Length > 0 && Wordwrap)
			{
				sz = (DualSize)gfx.MeasureString(text, f, (int)alignedRect.Width);
			}
			else // measure 1.0 by design
			{
				sz = (DualSize)gfx.MeasureString("a", f, (int)alignedRect.Width);
			}

			sz.Width = alignedRect.Width;

			DualPoint textLocation = GetAlignedLocation(targetRect, sz);
			DualSize textSize = new DualSize(Math.Min(sz.Width, targetRect.Width),
				Math.Min(sz.Height, targetRect.Height));

			return new DualRectangle(textLocation, textSize);
		}

		/// <summary>
		/// Places the shared panel over the aligned text area, measured with the editor's current
		/// text and font and converted from world to device pixels. It runs on open and on every
		/// text change, so the panel grows as lines wrap.
		/// </summary>
		private void UpdateEditorLocAndSize()
		{
			if (Parent != null)
			{
				ControlledTextBox editor = _TEXT_EDITOR;
				ControlledPanel editPanel = _CONTAINING_PANEL;

				Graphics graph = editPanel.CreateGraphics();
				Parent.ApplyCurrentTransform(graph);

				DualRectangle r = GetAlignedRectangle(graph, GetTextEditorRectangle(graph), editor.Text, editor.Font);

				Rectangle rInDevice = (Rectangle)DrawingFunctions.TransformRectangle(
					CoordinateSpace.Device, 
					CoordinateSpace.World, 
					r,
					graph);

				editPanel.Left = rInDevice.X;
				editPanel.Top = rInDevice.Y;
				editPanel.Width = rInDevice.Width;
				editPanel.Height = rInDevice.Height;

				graph.Dispose();
			}
		}

		/// <summary>
		/// Parent is used here without a null check, so the object must have a parent before
		/// editing. The returned panel is the shared one, with its text box docked to fill it.
		/// </summary>
		public override object GetEditor(
			IDiagramEditor diagEd,
			out EditMode mode)
		{
			ControlledTextBox editor = _TEXT_EDITOR;
			ControlledPanel editPanel = _CONTAINING_PANEL;

			_DiagramEditor = diagEd;

			Graphics gfx = editor.CreateGraphics();

			Parent.ApplyCurrentTransform(gfx);

			editor.Dock = DockStyle.Fill;
			editor.Visible = true;

			// The text box and the GotFocus forwarder are added only on the first call for the
			// shared panel. The forwarder touches only the static text box, so it serves later
			// objects too.
			if (!editPanel.Controls.Contains(editor))
			{
				editPanel.GotFocus += new EventHandler(ContainingPanel_GotFocus);
				editPanel.Controls.Add(editor);
			}

			editor.Text = Text;
			// Selecting all the text means the first keystroke replaces it.
			editor.SelectAll();
			
			editor.BorderStyle = BorderStyle.None;
			editor.ScrollBars = ScrollBars.None;
			editor.Font = Font;
			editor.ForeColor = ForeColor;
			editor.FillColor = FillColor;
			editor.HorizontalAlignment = HorizontalAlignment;
			editor.WordWrap = Wordwrap;
			// Multiline follows word wrap, so an unwrapped object is edited as a single line.
			editor.Multiline = Wordwrap;
			editor.Capabilities = TextEditCapabilities;

			// Called after the font and text are set, because the panel size is measured from
			// them.
			UpdateEditorLocAndSize();

			// Keeps the selection highlighted while focus is elsewhere, for example in a style
			// toolbar.
			editor.HideSelection = false;

			editor.HorizontalAlignmentChanged += new EventHandler(Editor_HorizontalAlignmentChanged);
			editor.TextChanged += new EventHandler(Editor_TextChanged);
			editPanel.VisibleChanged += new EventHandler(Editor_VisibleChanged);

			// Tells the caller to host the returned panel in place over the diagram.
			mode = EditMode.InPlace;
			return editPanel;
		}

		public virtual void SaveAndCloseEditor()
		{
			ControlledPanel editPanel = _CONTAINING_PANEL;
			ControlledTextBox editor = _TEXT_EDITOR;
			
			// The edit is built before anything is hidden, so it captures the typed text and the
			// text box's font and colors.
			PlainTextObjectEdit edit = new PlainTextObjectEdit(
				this,
				editor);
				
			_DiagramEditor.ApplyEdit(edit);

			// Removing with a new delegate works because delegates for the same method and target
			// compare equal.
			editPanel.VisibleChanged -= new EventHandler(Editor_VisibleChanged);
			editor.TextChanged -= new EventHandler(Editor_TextChanged);

			editor.Visible = false;
			// Cleared so that a later session saves only after its panel has been shown again.
			_HasBeenVisible = false;
		}

		private void Editor_VisibleChanged(object sender, EventArgs e)
		{
			ControlledPanel editPanel = (ControlledPanel)sender;

			if (editPanel.Visible)
				_HasBeenVisible = true;

			if (!editPanel.Visible && _HasBeenVisible)
			{
				SaveAndCloseEditor();
			}
		}

		private void Editor_TextChanged(object sender, EventArgs e)
		{
			UpdateEditorLocAndSize();
		}

		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}

		public virtual bool Wordwrap
		{
			get { return _Wordwrap; }
			set { _Wordwrap = value; }
		}

		/// <summary>
		/// Ampersands are escaped first, so the later entities are not escaped twice; "a&lt;b"
		/// becomes "a&amp;lt;b" and "{x}" becomes "{{x}}".
		/// </summary>
		public string TextAsHtml
		{
			get
			{
				// Each pair of spaces turns into "&nbsp; " so HTML keeps the runs; the replace is
				// done twice because one pass leaves an odd third space next to the result.
				return Text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("  ", "&nbsp; ").Replace("  ", "&nbsp; ")
				//now delimit the replace strings with curly brackets, so replacing {id} strings later won't mess this up
					.Replace("{", "{{").Replace("}", "}}");
			}
		}

		public string GetTextSpan()
		{
			return String.Format(
				"\r\n<SPAN style=\"{1}\">{0}</SPAN>",
				TextAsHtml,
				GetFontStyles());
		}

		/// <summary>
		/// A 12pt bold, non-italic font gives "font-size: 12pt; font-style:normal;
		/// font-weight:bold; text-decoration:none", with the family name quoted and the color from
		/// GetHexRgbValue.
		/// </summary>
		public string GetFontStyles()
		{
			bool bold = Font.Bold;
			bool italic = Font.Italic;
			bool underline = Font.Underline;

			return String.Format(
				"font-family:'{0}'; font-size: {1}pt; color:{2}; font-style:{3}; font-weight:{4}; text-decoration:{5}",
				Font.FontFamily.Name,
				Font.SizeInPoints,
				GetHexRgbValue(ForeColor),
				italic ? "italic" : "normal",
				bold ? "bold" : "normal",
				underline ? "underline" : "none"
				);
		}

		public override void Render(DiagramRenderingContext ctx)
		{
			switch (ctx.Type)
			{
				case DiagramRenderType.Graphics:
					this.Render((Graphics)ctx.Context);
					break;
				case DiagramRenderType.Html:
					this.Render((HtmlRenderingContext)ctx.Context);
					break;
			}
			base.Render(ctx);
		}

		private void Render(HtmlRenderingContext hrc)
		{
		}

		public override void RenderMove(DiagramRenderingContext ctx)
		{
			if (ctx.Type == DiagramRenderType.Graphics)
				this.RenderMove((Graphics)ctx.Context);
		}

		private void Render(Graphics gfx)
		{
			this.Render(gfx, Rectangle);
		}

		private void RenderMove(Graphics gfx)
		{
			this.Render(gfx, MovedRectangle);
		}

		private void Render(Graphics gfx, RectangleF rect)
		{
			DualRectangle textRect = GetTextRectangle(gfx);
			// The text rectangle follows rect, which is the moved rectangle during a drag.
			textRect.X += rect.X - Rectangle.X;
			textRect.Y += rect.Y - Rectangle.Y;
			// When dragging, the text rectangle shifts by the drag offset; a Rectangle at X=10
			// moved to X=35 shifts it by 25.
			DualRectangle alignedRect = GetAlignedRectangle(gfx, textRect, Text, Font);

			StringFormat sf = StringFormat.GenericTypographic;
			sf.Alignment = HorizontalAlignment;
			sf.Trimming = StringTrimming.Character;
			// With LineLimit only whole lines that fit are drawn, and character trimming cuts text
			// at a character boundary.
			sf.FormatFlags |= StringFormatFlags.LineLimit;

			using (Brush brush = new SolidBrush(ForeColor))
				gfx.DrawString(Text, Font, brush, alignedRect, sf);
		}

		public override DiagramObject Copy(PersistableDocument newDoc)
		{
			// base.Copy must return a PlainTextObject. Only the three fields this class adds are
			// copied here.
			PlainTextObject copy = (PlainTextObject)base.Copy(newDoc);

			copy.HorizontalAlignment = HorizontalAlignment;
			copy.Text = Text;
			copy.Wordwrap = Wordwrap;

			return copy;
		}

		/// <summary>
		/// Builds RTF with the object's alignment, color and font applied to all the text in a
		/// hidden rich text box. It stores that RTF and the text length as context entries.
		/// </summary>
		public void SaveRichTextData()
		{
			EnhancedRichTextBox t = new EnhancedRichTextBox();
			t.Text = this.Text;
			t.SelectAll();//must do this before changing alignment properties
			t.SelectionAlignment = AlignmentFunctions.GetHorizontalAlignment(this.HorizontalAlignment);
			t.SelectionColor = this.ForeColor;
			t.SelectionFont = this.Font;

			//put in context
			this.AssociatedContext.SaveEntry("text-length", new Scalar(t.TextLength, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("rtf", new Scalar(t.Rtf, this.AssociatedContext.DocumentContext));
			t.Dispose();
		}
		/// <summary>
		/// Stores the text, the wrap flag as bool.ToString ("True"/"False") and a fixed "disabled"
		/// of "False". LoadObjectData reads back only the text and wrap entries.
		/// </summary>
		public override void CommitObjectData()
		{
			base.CommitObjectData();

			this.SaveRichTextData();

			this.AssociatedContext.SaveEntry("text-value", new Scalar(_Text, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("wordwrap", new Scalar(_Wordwrap.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("disabled", new Scalar("False", this.AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();

			this._Text = (string)((Scalar)this.AssociatedContext.GetEntry("text-value")).Value;
			// Any stored value other than exactly "False" loads as true; "false" in lower case
			// gives true.
			this._Wordwrap = ((Scalar)this.AssociatedContext.GetEntry("wordwrap")).Value.Equals("False") ? false : true;
		}

		#region Sizing
		/// <summary>
		/// Handed to the text box in GetEditor. Vertical alignment, fill and border are not among
		/// these capabilities.
		/// </summary>
		public override TextEditCapabilities TextEditCapabilities
		{
			get 
			{ 
				return 
					TextEditCapabilities.FontFamily |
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

		/// <summary>
		/// Keeps the current width and takes the height from GetTextSize, giving 0×0 when the
		/// object has no parent.
		/// </summary>
		protected override DualSize GetAutoSize(float width)
		{
			if (Parent != null)
			{
				ControlledTextBox editor = _TEXT_EDITOR;

				Graphics gfx = editor.CreateGraphics();

				Parent.ApplyCurrentTransform(gfx);

				DualRectangle rect = Rectangle;
				DualSize textSize = GetTextSize(gfx);
				textSize.Width = rect.Width;

				gfx.Dispose();

				return textSize;
			}
			else
				return new DualSize(0, 0);
		}

		/// <summary>
		/// Re-fits only when the object has a parent and its text rectangle is not empty. It
		/// measures through the shared text box's Graphics with the parent's transform applied.
		/// </summary>
		public override void ResetSize()
		{
			if (Parent != null)
			{
				ControlledTextBox editor = _TEXT_EDITOR;

				Graphics gfx = editor.CreateGraphics();

				Parent.ApplyCurrentTransform(gfx);

				DualRectangle rect = GetTextRectangle(gfx);

				if (rect != DualRectangle.Empty)
				{
					DualSize size = GetAutoSize(rect.Width);
					SetSize(size);
				}

				gfx.Dispose();
			}
		}
		#endregion

		#region Editor Event Handlers
		private void Editor_HorizontalAlignmentChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Forwards focus from the panel to its text box, so typing goes to the editor.
		/// </summary>
		private void ContainingPanel_GotFocus(object sender, EventArgs e)
		{
			_TEXT_EDITOR.Focus();
		}
		#endregion

		/// <summary>
		/// Adds the text change to a style edit. The new-value table holds only the eight font,
		/// color and alignment keys read from the text box, so Commit leaves StyleName, vertical
		/// alignment and border untouched, while RollBack restores all twelve.
		/// </summary>
		protected class PlainTextObjectEdit : DiagramObjectStyleEdit
		{
			private PlainTextObject _EditedObject;
			private string _OldText;
			private string _NewText;

			public PlainTextObjectEdit(
				PlainTextObject pto,
				ControlledTextBox b) : base(
				pto, 
				GetTextBoxPropertiesHashtable(b))
			{
				_EditedObject = pto;
				_OldText = pto.Text;
				_NewText = b.Text;
			}

			#region Utility

			private static Hashtable GetTextBoxPropertiesHashtable(ControlledTextBox b)
			{
				Hashtable hash = new Hashtable();

				Font f = b.Font;

				hash["Bold"] = f.Bold;
				hash["Italic"] = f.Italic;
				hash["Underline"] = f.Underline;
				hash["FontName"] = f.FontFamily.Name;
				hash["FontSize"] = f.SizeInPoints;
				hash["ForeColor"] = b.ForeColor;
				hash["FillColor"] = b.FillColor;
				hash["HorizontalAlignment"] = b.HorizontalAlignment;

				return hash;
			}

			#endregion

			#region DocumentEdit Members

			public override void Commit()
			{
				// The text is set and the size re-fitted before base.Commit applies the style and
				// measures the "after" rectangle.
				_EditedObject.Text = _NewText;
											
				if (_EditedObject.AutoSize)
					_EditedObject.ResetSize();

				base.Commit ();
			}



			public override void RollBack()
			{
				// The text is restored first; base.RollBack then restores the style snapshot taken
				// when the edit was built.
				_EditedObject.Text = _OldText;

				if (_EditedObject.AutoSize)
					_EditedObject.ResetSize();
				
				base.RollBack ();
			}
			
			#endregion
		}
	}
}
