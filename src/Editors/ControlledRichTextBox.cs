/*
 * A rich text box that follows a TextEditController. Assigning Controller unsubscribes the
 * previous controller's eleven change events and subscribes the same handlers on the new one. Only
 * the bulleted-list, horizontal-alignment and font-color handlers change the selection; the other
 * handlers are empty. Capabilities reports a fixed set of formatting features. Focus-loss and
 * selection-change overrides are empty, so those base behaviours don't run through them.
 */
namespace Quaratia.Legacy.Version3_1.Editors
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using Quaratia.Legacy.Version3_1;
	using Quaratia.Legacy.Version3_1.DocumentModel;
	using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
	using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

	internal class ControlledRichTextBox : EnhancedRichTextBox, IControlledEditor
	{
		/// <summary>
		/// Null until assigned; while null, no controller events are handled.
		/// </summary>
		private TextEditController _Controller;

		public ControlledRichTextBox()
		{
		}
		public event EventHandler CapabilitiesChanged;
		/// <summary>
		/// Raises CapabilitiesChanged with this box as sender, whatever sender is passed in. The
		/// null check covers the case of no subscribers.
		/// </summary>
		public void OnCapabilitiesChanged(object sender, EventArgs e)
		{
			if(CapabilitiesChanged != null)
				CapabilitiesChanged(this, e);
		}
		public TextEditController Controller
		{
			get
			{
				return _Controller;
			}
			set
			{
				// Detaching first means assigning the same controller again leaves exactly one
				// subscription, not two.
				if(_Controller != null)
					DetachEvents(_Controller);
				_Controller = value;
				if(value != null)
					AttachEvents(_Controller);
			}
		}
		
		public TextEditCapabilities Capabilities
		{
			get
			{
				return TextEditCapabilities.FontFamily | TextEditCapabilities.FontSize |
					TextEditCapabilities.Bold | TextEditCapabilities.Italic | TextEditCapabilities.Underline |
					TextEditCapabilities.BulletedList | TextEditCapabilities.NumberedList |
					TextEditCapabilities.FontColor |
					TextEditCapabilities.HorizontalAlignLeft | TextEditCapabilities.HorizontalAlignCenter | TextEditCapabilities.HorizontalAlignRight;
			}
		}
		/// <summary>
		/// No base call, so the LostFocus event is not raised from this override.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
		}
		protected override void OnGotFocus(EventArgs e)
		{
			// This calls the empty OnSelectionChanged override below, so only the base focus
			// handling has an effect.
			OnSelectionChanged(e);
			base.OnGotFocus(e);
		}

		protected override void OnSelectionChanged(EventArgs e)
		{
		}


		private void AttachEvents(TextEditController c)
		{
			if(c != null)
			{
				c.BulletedListChanged += new EventHandler(Controller_BulletedListChanged);
				c.FontFamilyNameChanged += new EventHandler(Controller_FontFamilyNameChanged);
				c.FontSizeChanged += new EventHandler(Controller_FontSizeChanged);
				c.BoldChanged += new EventHandler(Controller_BoldChanged);
				c.ItalicChanged += new EventHandler(Controller_ItalicChanged);
				c.UnderlineChanged += new EventHandler(Controller_UnderlineChanged);
				c.FillColorChanged += new EventHandler(Controller_FillColorChanged);
				c.HorizontalAlignmentChanged += new EventHandler(Controller_HorizontalAlignmentChanged);
				c.NumberedListChanged += new EventHandler(Controller_NumberedListChanged);
				c.FontColorChanged += new EventHandler(Controller_FontColorChanged);
				c.VerticalAlignmentChanged += new EventHandler(Controller_VerticalAlignmentChanged);
			}
		}
		/// <summary>
		/// Removal works with new delegates because .NET delegates compare equal when their target
		/// and method match.
		/// </summary>
		private void DetachEvents(TextEditController c)
		{
			if(c != null)
			{
				c.BulletedListChanged -= new EventHandler(Controller_BulletedListChanged);
				c.FontFamilyNameChanged -= new EventHandler(Controller_FontFamilyNameChanged);
				c.FontSizeChanged -= new EventHandler(Controller_FontSizeChanged);
				c.BoldChanged -= new EventHandler(Controller_BoldChanged);
				c.ItalicChanged -= new EventHandler(Controller_ItalicChanged);
				c.UnderlineChanged -= new EventHandler(Controller_UnderlineChanged);
				c.FillColorChanged -= new EventHandler(Controller_FillColorChanged);
				c.HorizontalAlignmentChanged -= new EventHandler(Controller_HorizontalAlignmentChanged);
				c.NumberedListChanged -= new EventHandler(Controller_NumberedListChanged);
				c.FontColorChanged -= new EventHandler(Controller_FontColorChanged);
				c.VerticalAlignmentChanged -= new EventHandler(Controller_VerticalAlignmentChanged);
			}
		}
		/// <summary>
		/// Converts to StringAlignment: Left becomes Near, Center stays Center, Right becomes Far.
		/// Any other value throws InvalidOperationException.
		/// </summary>
		private StringAlignment GetAlignment(HorizontalAlignment h) 
		{
			switch(h)
			{
				case HorizontalAlignment.Center:
					return StringAlignment.Center;
				case HorizontalAlignment.Left:
					return StringAlignment.Near;
				case HorizontalAlignment.Right:
					return StringAlignment.Far;
				default:
					throw new InvalidOperationException("We will never get here");
			}
		}
		/// <summary>
		/// The reverse mapping, Near to Left and Far to Right, so converting both ways returns the
		/// starting value.
		/// </summary>
		private HorizontalAlignment GetAlignment(StringAlignment a)
		{
			switch(a)
			{
				case StringAlignment.Center:
					return HorizontalAlignment.Center;
				case StringAlignment.Near:
					return HorizontalAlignment.Left;
				case StringAlignment.Far:
					return HorizontalAlignment.Right;
				default:
					throw new InvalidOperationException("We will never get here");
			}
		}

		private void Controller_BulletedListChanged(object sender, EventArgs e)
		{
			// Assigns only when the value differs, so a matching selection is left untouched.
			if(SelectionBullet != Controller.BulletedList)
				SelectionBullet = Controller.BulletedList;
		}
		private void Controller_FontFamilyNameChanged(object sender, EventArgs e)
		{
		}
		private void Controller_FontSizeChanged(object sender, EventArgs e)
		{
		}
		private void Controller_BoldChanged(object sender, EventArgs e)
		{
		}
		private void Controller_ItalicChanged(object sender, EventArgs e)
		{
		}
		private void Controller_UnderlineChanged(object sender, EventArgs e)
		{
		}
		private void Controller_FillColorChanged(object sender, EventArgs e)
		{
		}
		private void Controller_HorizontalAlignmentChanged(object sender, EventArgs e)
		{
			// Converts the box's StringAlignment to HorizontalAlignment for the comparison, then
			// converts the controller's value back to StringAlignment to assign it.
			if(GetAlignment(SelectionAlignment) != Controller.HorizontalAlignment)
				SelectionAlignment = GetAlignment(Controller.HorizontalAlignment);
		}
		private void Controller_NumberedListChanged(object sender, EventArgs e)
		{
		}
		private void Controller_FontColorChanged(object sender, EventArgs e)
		{
			// Copies the controller's font colour to the selection only when they differ.
			if(SelectionColor != Controller.FontColor)
				SelectionColor = Controller.FontColor;
		}
		private void Controller_VerticalAlignmentChanged(object sender, EventArgs e)
		{
		}
	}
}
