/*
 * Draws clickable selection buttons, currently a checkbox, beside their text, and keeps their
 * checked state undoable and persistent. SelectionButtonEdit records the old and new Selected
 * value so the diagram editor can commit or roll back a toggle. SelectionButton places a 12 by 12
 * world-unit button, vertically centred, at the left or right edge of the object depending on
 * horizontal alignment. On load it saves the selected state and text, then waits for the
 * document's FinishedLoading event to rebuild the child text panel's formatted text. Checkbox
 * fills its rectangle and draws a system checkbox glyph at the computed spot in raw device pixels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.Editors;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Undoable change of one button's Selected value; the old value is read when the edit is
	/// built.
	/// </summary>
	internal class SelectionButtonEdit : DocumentEdit
	{
		private SelectionButton _EditedObject;
		private bool _OldSelected;
		private bool _NewSelected;

		public SelectionButtonEdit(SelectionButton sb, bool newSelected)
		{
			_EditedObject = sb;
			_OldSelected = sb.Selected;
			_NewSelected = newSelected;
		}

		public SelectionButton EditedObject
		{
			get
			{
				return _EditedObject;
			}
		}

		public override void Commit()
		{
			_EditedObject.Selected = _NewSelected;
			base.Commit ();
		}

		public override void RollBack()
		{
			_EditedObject.Selected = this._OldSelected;
			base.RollBack ();
		}
	}

	internal abstract class SelectionButton : TextRectangleBase
	{
		/// <summary>
		/// Button size in world units, turned into device units each time the layout is computed.
		/// </summary>
		protected static readonly DualSize _SELECTION_BUTTON_SIZE = new DualSize(12, 12);
		private const float _PADDING = 2;
		private string _Text = "";
		private bool _Disabled = false;
		private bool _AlightSelectionButtonRight = false;
		private bool _Selected = false;
		/// <summary>
		/// Static, so one container is shared by every selection button instance.
		/// </summary>
		private static ControlledPanel _EDITOR_CONTAINER = new ControlledPanel();
		private Control _CurrentSelectionBox;
		private IDiagramEditor _DiagramEditor;
		private bool _HasBeenVisible = false;

		public SelectionButton(PersistableDocument doc) : base(doc){}
		public SelectionButton(PersistableDocument doc, Guid id) : base(doc, id){}


		public bool Selected
		{
			get
			{
				return this._Selected;
			}
			set
			{
				_Selected = value;
			}
		}

		/// <summary>
		/// Centres the button vertically: for Y 100, Height 40 and a device button height of 12, y
		/// is 100 + 20 - 6 = 114. Near alignment puts it at the left edge; Center and Far both put
		/// it flush with the right edge. Checkbox treats the result as device coordinates and
		/// converts it back to world.
		/// </summary>
		public virtual DualRectangle GetSelectionBoxRectangle(Graphics gfx)
		{
			DualRectangle baseRect = this.Rectangle;
			DualSize worldButtonSize = _SELECTION_BUTTON_SIZE;
			DualSize deviceButtonSize = DrawingFunctions.TransformSize(System.Drawing.Drawing2D.CoordinateSpace.World, System.Drawing.Drawing2D.CoordinateSpace.Device, worldButtonSize, gfx);
			DualSize worldPadding = new DualSize(_PADDING, _PADDING);
			DualSize devicePadding = DrawingFunctions.TransformSize(System.Drawing.Drawing2D.CoordinateSpace.World, System.Drawing.Drawing2D.CoordinateSpace.Device, worldPadding, gfx);
			float y = baseRect.Y + (baseRect.Height/2) - (deviceButtonSize.Height/2);
			if(this.HorizontalAlignment == StringAlignment.Near)
			{
				return new DualRectangle(baseRect.X + 0, y, deviceButtonSize.Width, deviceButtonSize.Height);
			}
			else
			{
				return new DualRectangle(baseRect.Right - deviceButtonSize.Width, y, deviceButtonSize.Width, deviceButtonSize.Height);
			}
		}

		/// <summary>
		/// Passes focus on to the first control inside the shared container, which must therefore
		/// hold at least one control.
		/// </summary>
		private void Container_GotFocus(object sender, EventArgs e)
		{
			_EDITOR_CONTAINER.Controls[0].Focus();
		}

		protected IDiagramEditor DiagramEditor
		{
			get
			{
				return _DiagramEditor;
			}
		}

		/// <summary>
		/// Checks the shared container's visibility rather than the sender's.
		/// </summary>
		private void Editor_VisibleChanged(object sender, EventArgs e)
		{
			Panel container = _EDITOR_CONTAINER;
			if(container.Visible)
			{
				_HasBeenVisible = true;
			}
		}


		public abstract Control SelectionBoxControl
		{
			get;
		}

		public override DiagramObject Copy(PersistableDocument newDoc) 
		{
			SelectionButton newSB = (SelectionButton)base.Copy(newDoc);
			newSB.Selected = this.Selected;
			return newSB;
		}
        
        public override TextEditCapabilities TextEditCapabilities
        {
            get
            {
                return TextEditCapabilities.FontFamily | 
                       TextEditCapabilities.FontSize | 
                       TextEditCapabilities.Bold | 
                       TextEditCapabilities.Italic | 
                       TextEditCapabilities.Underline | 
                       TextEditCapabilities.FontColor | 
                       TextEditCapabilities.HorizontalAlignLeft |
                       TextEditCapabilities.HorizontalAlignRight |
                       TextEditCapabilities.StyleName;
            }
        }

		public override void CommitObjectData()
		{
			base.CommitObjectData();
			// Written as bool.ToString text; loading treats anything but "False" as true.
			AssociatedContext.SaveEntry("selected-state", new Scalar(this._Selected.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("align-selection-button-right", new Scalar(this._AlightSelectionButtonRight.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("disabled", new Scalar(this._Disabled.ToString(), AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();
			this._Selected = ((Scalar)AssociatedContext.GetEntry("selected-state")).Value.Equals("False") ? false:true;
			this._Text = (string)((Scalar)AssociatedContext.GetEntry("text-value")).Value;
			// Text panel setup waits until the whole document has loaded; the handler removes
			// itself after one run.
			ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
        }

 		void ContainingDocument_FinishedLoading(object sender, EventArgs e)
		{
			// Expects the first child object to be a RichTextPanel that receives the button's
			// text.
			RichTextPanel textpanel = DiagramObjects[0] as RichTextPanel;
			if(this.HorizontalAlignment == StringAlignment.Far)
			{
				// The right-alignment flag is derived from the current alignment here rather than
				// read from the saved entry.
				_AlightSelectionButtonRight = true;
			}

			// A temporary rich text box turns the plain saved text into RTF carrying this object's
			// alignment, colour and font, which is then copied into the panel.
			EnhancedRichTextBox rtb = new EnhancedRichTextBox();
			rtb.Text = _Text;
			rtb.SelectAll();
			rtb.SelectionAlignment = AlignmentFunctions.GetHorizontalAlignment(this.HorizontalAlignment);
			rtb.SelectionColor = this.ForeColor;
			rtb.SelectionFont = this.Font;
			textpanel.Rtf = rtb.Rtf;
            rtb.Dispose();
			// A new delegate for the same instance and method matches the one added, so the
			// subscription is removed.
			this.ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
		}
	}

	internal class Checkbox : SelectionButton
	{
		private static CheckBox _CHECKBOX;

		public Checkbox(PersistableDocument doc) : base(doc){}
		public Checkbox(PersistableDocument doc, Guid id) : base(doc, id){}

		public override void Render(DiagramRenderingContext ctx)
		{
			switch(ctx.Type)
			{
				case DiagramRenderType.Graphics:
					this.Render((Graphics)ctx.Context);
					break;
				case DiagramRenderType.Html:
					this.Render((HtmlRenderingContext)ctx.Context);
					break;
			}

			// The base render runs after the fill and glyph, for every render type.
			base.Render (ctx);
		}

		private void Render(HtmlRenderingContext hrc)
		{
			
		}

		/// <summary>
		/// Only graphics targets draw during a move, and the base class is not called here.
		/// </summary>
		public override void RenderMove(DiagramRenderingContext ctx)
		{
			switch(ctx.Type)
			{
				case DiagramRenderType.Graphics:
					this.RenderMove((Graphics)ctx.Context);
					break;
			}
		}

		private void Render(Graphics gfx)
		{
			Render(gfx, (RectangleF)this.Rectangle);
		}

		private void RenderMove(Graphics gfx)
		{
			Render(gfx, (RectangleF)this.MovedRectangle);
		}

		private void Render(Graphics gfx, RectangleF rect)
		{
					
			try
			{
				DualRectangle sbWorldRect = DrawingFunctions.TransformRectangle(System.Drawing.Drawing2D.CoordinateSpace.Device, System.Drawing.Drawing2D.CoordinateSpace.World, this.GetSelectionBoxRectangle(gfx), gfx);
				Rectangle sbDeviceRect = (Rectangle)sbWorldRect;
				// Fills the whole object rectangle first so the glyph drawn next sits on top of
				// it.
				Brush fillBrush = new SolidBrush(this.FillColor);
				gfx.FillRectangle(fillBrush, rect);
				fillBrush.Dispose();
                // Saves the state, switches to pixel units and an identity transform so the glyph
                // is drawn at raw device coordinates, then restores the state afterwards.
                GraphicsState state = gfx.Save();
                gfx.PageUnit = GraphicsUnit.Pixel;
                gfx.ResetTransform();

				ControlPaint.DrawCheckBox(gfx, sbDeviceRect, this.Selected ? ButtonState.Checked : ButtonState.Normal);
                gfx.Restore(state);
			}
			catch
			{}
		}

		public override bool AllowTransparentFillColor
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// One static CheckBox control with system styling serves as the selection box for every
		/// Checkbox object.
		/// </summary>
		static Checkbox()
		{
			_CHECKBOX = new CheckBox();
			_CHECKBOX.FlatStyle = FlatStyle.System;
		}

		public override Control SelectionBoxControl
		{
			get
			{
				return _CHECKBOX;
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:DiagramObject:Checkbox";
			}
		}

		public override void CommitObjectData()
		{
			base.CommitObjectData();
		}
		
	}

}
