/*
 * Represents a radio button on a diagram. It keeps a group name, which is saved and loaded under
 * the "radio-group" entry. It paints itself by filling its rectangle and drawing a system radio
 * glyph, which is checked when Selected. For its selection box it hands out one Windows Forms
 * radio button that every instance shares. Each read of SelectionBoxControl updates that shared
 * control and the static flag beside it. The click handler uses that flag so a checked button can
 * be clicked off.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal class RadioButton : SelectionButton
	{
		/// <summary>
		/// Holds whether the shared control was checked when it was last handed out or clicked;
		/// RADIO_BUTTON_Click compares against it.
		/// </summary>
		static bool _RADIO_BUTTON_CHECKED;
		static System.Windows.Forms.RadioButton _RADIO_BUTTON;
		static RadioButton()
		{
			_RADIO_BUTTON = new System.Windows.Forms.RadioButton();
			_RADIO_BUTTON.Click += new EventHandler(RADIO_BUTTON_Click);
			_RADIO_BUTTON.FlatStyle = FlatStyle.System;
		}

		string _RadioGroup = "";

		public RadioButton( PersistableDocument doc )
			: base( doc )
		{}

		public RadioButton( PersistableDocument doc, Guid id )
			: base( doc, id )
		{}


		public string RadioGroup
		{
			get { return _RadioGroup; }
			set { this._RadioGroup = value; }
		}

		//Saving and Loading
		public override void CommitObjectData()
		{
			base.CommitObjectData();
			// LoadObjectData reads "radio-group" back where the file has it.
			AssociatedContext.SaveEntry( "radio-group", new Scalar( this._RadioGroup, AssociatedContext.DocumentContext ) );
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();
			Scalar radioGroup = (Scalar)AssociatedContext.GetEntry( "radio-group" );
			// A file without the entry leaves the group as it was, which is empty for a new
			// object.
			if( radioGroup != null )
				this._RadioGroup = (string)radioGroup.Value;
		}

		public override void Render( DiagramRenderingContext ctx )
		{
			if( ctx.Type == DiagramRenderType.Graphics )
				Render( (System.Drawing.Graphics)ctx.Context );
			else if( ctx.Type == DiagramRenderType.Html )
				Render( (HtmlRenderingContext)ctx.Context );

			// The base drawing runs after this object's own, so it lands on top.
			base.Render( ctx );
		}


		void Render( HtmlRenderingContext hrc )
		{}

		public override void RenderMove( DiagramRenderingContext ctx )
		{
			if( ctx.Type == DiagramRenderType.Graphics )
				RenderMove( (System.Drawing.Graphics)ctx.Context );
		}

		void Render( System.Drawing.Graphics gfx )
		{
			Render( gfx, Rectangle );
		}

		void RenderMove( System.Drawing.Graphics gfx )
		{
			Render( gfx, MovedRectangle );
		}

		void Render( System.Drawing.Graphics gfx, RectangleF rect )
		{
			DualRectangle selBoxRect = DrawingFunctions.TransformRectangle(
				CoordinateSpace.Device, CoordinateSpace.World,
				GetSelectionBoxRectangle( gfx ), gfx );
			Rectangle deviceRect = (Rectangle)selBoxRect;

			Brush b = new SolidBrush( FillColor );
			gfx.FillRectangle( b, rect );
			b.Dispose();

			// ControlPaint draws here in raw pixels with no transform; saving the state first lets
			// Restore give the caller back its page unit and transform.
			GraphicsState state = gfx.Save();
			gfx.PageUnit = GraphicsUnit.Pixel;
			gfx.ResetTransform();

			ControlPaint.DrawRadioButton( gfx, deviceRect, Selected ? ButtonState.Checked : ButtonState.Normal );

			gfx.Restore( state );
		}

		public override bool AllowTransparentFillColor
		{
			get
			{
				return true;	
			}
		}

		public override Control SelectionBoxControl
		{
			get
			{
				_RADIO_BUTTON_CHECKED = Selected;
				_RADIO_BUTTON.Checked = Selected;
				return _RADIO_BUTTON;
			}
		}

		public override string TypeName
		{
			get { return "Quaratia:DiagramObject:RadioButton"; }
		}

		public static void RADIO_BUTTON_Click( object sender, EventArgs e )
		{
			// Clicking a button that was already checked clears it, so the control toggles instead
			// of staying on; the flag then follows the new state.
			if( _RADIO_BUTTON_CHECKED)
			{
				_RADIO_BUTTON.Checked = false;
			}
			_RADIO_BUTTON_CHECKED = _RADIO_BUTTON.Checked;
		}
	}
}
