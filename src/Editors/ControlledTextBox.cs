/*
 * Makes a text box follow a TextEditController. Assigning Controller unsubscribes the handlers
 * from any previous controller and subscribes them to the new one. Each handler then copies one
 * setting from the controller onto the box, first comparing the values so that an unchanged
 * setting causes no new Font or property set. Font handlers rebuild the Font from the current
 * family, size and style with one part replaced. Capabilities advertise which formatting the box
 * supports and raise CapabilitiesChanged whenever they are set. Vertical alignment changes reach a
 * handler that does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Quaratia.Legacy.Version3_1.Editors
{
	internal class ControlledTextBox : EnhancedTextBox, IControlledEditor
	{
		private TextEditController _Controller = null;

		/// <summary>
		/// FontColor is in this initial set, but the setter always strips it.
		/// </summary>
		private TextEditCapabilities _Capabilities = TextEditCapabilities.FontFamily |
			TextEditCapabilities.FontSize |
			TextEditCapabilities.Bold |
			TextEditCapabilities.Italic |
			TextEditCapabilities.Underline |
			TextEditCapabilities.FontColor |
			TextEditCapabilities.HorizontalAlignLeft |
			TextEditCapabilities.HorizontalAlignCenter |
			TextEditCapabilities.HorizontalAlignRight;

		#region Property accessor events

		public event EventHandler CapabilitiesChanged;
		public void OnCapabilitiesChanged(EventArgs e)
		{
			if (CapabilitiesChanged != null)
				CapabilitiesChanged(this, e);
		}

		
		#endregion

		public ControlledTextBox() : base()
		{
		}

		public TextEditController Controller
		{
			get
			{
				return _Controller;
			}
			set
			{
				// Detaching first stops a replaced controller from still driving this box;
				// assigning the same controller again ends up subscribed once.
				if (_Controller != null)
					DetachEvents(_Controller);

				_Controller = value;

				if (value != null)
					AttachEvents(_Controller);
			}
		}

		public TextEditCapabilities Capabilities
		{
			get
			{
				return _Capabilities;
			}
			set
			{
				// Font color can't be set for a textbox
				_Capabilities = value & ~TextEditCapabilities.FontColor;
				// Raised on every set, even when the masked value equals the previous one.
				OnCapabilitiesChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Maps Near to Left, Center to Center and Far to Right; any other value throws
		/// InvalidOperationException.
		/// </summary>
		private static HorizontalAlignment GetStringAlignment(StringAlignment s)
		{
			switch (s)
			{
				case StringAlignment.Near:
					return System.Windows.Forms.HorizontalAlignment.Left;
				case StringAlignment.Center:
					return System.Windows.Forms.HorizontalAlignment.Center;
				case StringAlignment.Far:
					return System.Windows.Forms.HorizontalAlignment.Right;
				default:
					throw new InvalidOperationException("never will get here");
			}
		}

		#region Controller events

		private void AttachEvents(TextEditController c)
		{
			if (c != null)
			{
				c.FontFamilyNameChanged += new EventHandler(Controller_FontFamilyNameChanged);
				c.FontSizeChanged += new EventHandler(Controller_FontSizeChanged);
				c.BoldChanged += new EventHandler(Controller_BoldChanged);
				c.ItalicChanged += new EventHandler(Controller_ItalicChanged);
				c.UnderlineChanged += new EventHandler(Controller_UnderlineChanged);
				c.FontColorChanged += new EventHandler(Controller_FontColorChanged);
				c.FillColorChanged += new EventHandler(Controller_FillColorChanged);
				c.FontColorChanged += new EventHandler(Controller_FontColorChanged);
				c.VerticalAlignmentChanged += new EventHandler(Controller_VerticalAlignmentChanged);
				c.HorizontalAlignmentChanged += new EventHandler(Controller_HorizontalAlignmentChanged);
			}
		}

		private void DetachEvents(TextEditController c)
		{
			if (c != null)
			{
				c.FontFamilyNameChanged -= new EventHandler(Controller_FontFamilyNameChanged);
				c.FontSizeChanged -= new EventHandler(Controller_FontSizeChanged);
				c.BoldChanged -= new EventHandler(Controller_BoldChanged);
				c.ItalicChanged -= new EventHandler(Controller_ItalicChanged);
				c.UnderlineChanged -= new EventHandler(Controller_UnderlineChanged);
				c.FontColorChanged -= new EventHandler(Controller_FontColorChanged);
				c.FillColorChanged -= new EventHandler(Controller_FillColorChanged);
				c.FontColorChanged -= new EventHandler(Controller_FontColorChanged);
				c.VerticalAlignmentChanged -= new EventHandler(Controller_VerticalAlignmentChanged);
				c.HorizontalAlignmentChanged -= new EventHandler(Controller_HorizontalAlignmentChanged);
			}
		}

		private void Controller_FillColorChanged(object sender, EventArgs e)
		{
			if (FillColor != Controller.FillColor)
				FillColor = Controller.FillColor;
		}

		private void Controller_FontColorChanged(object sender, EventArgs e)
		{
			if (this.ForeColor != Controller.FontColor)
				this.ForeColor = Controller.FontColor;
		}

		private void Controller_VerticalAlignmentChanged(object sender, EventArgs e)
		{
		}

		private void Controller_FontFamilyNameChanged(object sender, EventArgs e)
		{
			Font f = base.Font;
			if (!Controller.FontFamilyName.Equals(f.FontFamily.Name))
			{
				// Only the family changes; the size in points and the style are kept.
				Font newFont = new Font(Controller.FontFamilyName, f.SizeInPoints, f.Style);
				base.Font = newFont;
			}
		}

		private void Controller_FontSizeChanged(object sender, EventArgs e)
		{
			Font f = base.Font;
			if (Controller.FontSize != f.SizeInPoints)
			{
				// The new Font constructor defaults to points, matching the SizeInPoints it is
				// compared with.
				Font newFont = new Font(f.FontFamily.Name, Controller.FontSize, f.Style);
				base.Font = newFont;
			}
		}

		private void Controller_BoldChanged(object sender, EventArgs e)
		{
			Font f = base.Font;
			if (Controller.Bold != f.Bold)
			{
				// Only the Bold bit is set or cleared, so italic and underline survive; the size
				// comes from Controller.FontSize rather than from the current font.
				FontStyle newFontStyle = f.Style;
				if (Controller.Bold)
					newFontStyle |= FontStyle.Bold;
				else
					newFontStyle &= ~FontStyle.Bold;

				Font newFont = new Font(f.FontFamily.Name, Controller.FontSize, newFontStyle);
				base.Font = newFont;
			}
		}

		private void Controller_ItalicChanged(object sender, EventArgs e)
		{
			Font f = base.Font;
			if (Controller.Italic != f.Italic)
			{
				// Same pattern as bold: only the Italic bit is toggled.
				FontStyle newFontStyle = f.Style;
				if (Controller.Italic)
					newFontStyle |= FontStyle.Italic;
				else
					newFontStyle &= ~FontStyle.Italic;

				Font newFont = new Font(f.FontFamily.Name, Controller.FontSize, newFontStyle);
				base.Font = newFont;
			}
		}

		private void Controller_UnderlineChanged(object sender, EventArgs e)
		{
			Font f = base.Font;
			if (Controller.Underline != f.Underline)
			{
				// Same pattern as bold: only the Underline bit is toggled.
				FontStyle newFontStyle = f.Style;
				if (Controller.Underline)
					newFontStyle |= FontStyle.Underline;
				else
					newFontStyle &= ~FontStyle.Underline;

				Font newFont = new Font(f.FontFamily.Name, Controller.FontSize, newFontStyle);
				base.Font = newFont;
			}
		}

		private void Controller_HorizontalAlignmentChanged(object sender, EventArgs e)
		{
			StringAlignment a = Controller.HorizontalAlignment;
			if (a != HorizontalAlignment)
				HorizontalAlignment = a;
		}
		#endregion
	}
}
