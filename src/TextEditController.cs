/*
 * Holds the formatting state of the text being edited, from style and font through alignment, list
 * mode, colors and border, with one change event per setting. Each setter raises its event only
 * when the new value differs from the stored one. Reset puts every setting back to a neutral value
 * and raises events for the settings that changed. GetFont turns the font settings into a Font.
 */
using System;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1
{
	internal class TextEditController
	{
		public event EventHandler SilentReset;
		public event EventHandler StyleNameChanged;
		public event EventHandler FontFamilyNameChanged;
		public event EventHandler FontSizeChanged;
		public event EventHandler BoldChanged;
		public event EventHandler ItalicChanged;
		public event EventHandler UnderlineChanged;
		public event EventHandler HorizontalAlignmentChanged;
		public event EventHandler VerticalAlignmentChanged;
		public event EventHandler BulletedListChanged;
		public event EventHandler NumberedListChanged;
		public event EventHandler FontColorChanged;
		public event EventHandler FillColorChanged;
		public event EventHandler BorderColorChanged;
		public event EventHandler BorderWidthChanged;



		/// <summary>
		/// Both strings start as null, so the first assignment always raises the event, even when
		/// the assigned value is null or empty.
		/// </summary>
		private string _StyleName;
		private string _FontFamilyName;
		private float _FontSize;
		private bool _Bold;
		private bool _Italic;
		private bool _Underline;
		private StringAlignment _HorizontalAlignment;
		private StringAlignment _VerticalAlignment;
		private bool _BulletedList;
		private bool _NumberedList;
		private Color _FontColor;
		private Color _FillColor;
		private Color _BorderColor;
		private float _BorderWidth;


		/// <summary>
		/// Each raiser checks for subscribers first, since invoking a null event throws.
		/// </summary>
		private void OnStyleNameChanged(EventArgs e)
		{
			if(StyleNameChanged != null)
				StyleNameChanged(this, e);
		}
		private void OnSilentReset(EventArgs e)
		{
			if(SilentReset != null)
				SilentReset(this, e);
		}
		private void OnFontFamilyNameChanged(EventArgs e)
		{
			if(FontFamilyNameChanged != null)
				FontFamilyNameChanged(this, e);
		}

		private void OnFontSizeChanged(EventArgs e)
		{
			if(FontSizeChanged != null)
				FontSizeChanged(this, e);
		}

		private void OnBoldChanged(EventArgs e)
		{
			if(BoldChanged != null)
				BoldChanged(this, e);
		}

		private void OnItalicChanged(EventArgs e)
		{
			if(ItalicChanged != null)
				ItalicChanged(this, e);
		}
		private void OnUnderlineChanged(EventArgs e)
		{
			if(UnderlineChanged != null)
				UnderlineChanged(this, e);
		}
		private void OnHorizontalAlignmentChanged(EventArgs e)
		{
			if(HorizontalAlignmentChanged != null)
				HorizontalAlignmentChanged(this, e);
		}
		private void OnVerticalAlignmentChanged(EventArgs e)
		{
			if(VerticalAlignmentChanged != null)
				VerticalAlignmentChanged(this, e);
		}
		private void OnBulletedListChanged(EventArgs e)
		{
			if(BulletedListChanged != null)
				BulletedListChanged(this, e);
		}

		private void OnNumberedListChanged(EventArgs e)
		{
			if(NumberedListChanged != null)
				NumberedListChanged(this, e);
		}
		private void OnFontColorChanged(EventArgs e)
		{
			if(FontColorChanged != null)
				FontColorChanged(this, e);
		}
		private void OnFillColorChanged(EventArgs e)
		{
			if(FillColorChanged != null)
				FillColorChanged(this, e);
		}
		private void OnBorderColorChanged(EventArgs e)
		{
			if(BorderColorChanged != null)
				BorderColorChanged(this, e);
		}
		private void OnBorderWidthChanged(EventArgs e)
		{
			if(BorderWidthChanged != null)
				BorderWidthChanged(this, e);
		}
	
		public TextEditController()
		{

		}

		public void Reset()
		{
			// On a fresh controller most of these assignments raise events, because the fields
			// still hold defaults: null strings, Near alignment, Color.Empty and a width of 0.
			// FontSize, Bold, Italic, Underline and the list flags already match their defaults
			// and stay silent.
			StyleName = "";

			FontFamilyName = "";
			FontSize = 0f;
			Bold = false;
			Italic = false;
			Underline = false;

			// StringAlignment.Near is 0, so this stores -1, a value outside Near, Center and Far
			// that no real alignment equals; setting any real alignment afterwards raises the
			// change event.
			HorizontalAlignment = StringAlignment.Near - 1;
			VerticalAlignment = StringAlignment.Near - 1;
			BulletedList = false;
			NumberedList = false;

			FontColor = Color.Black;
			FillColor = Color.Transparent;
			BorderColor = Color.Transparent;
			// -1 is a width no real setting equals, so any later width other than -1 raises
			// BorderWidthChanged.
			BorderWidth = -1;
			
		}

		public string StyleName
		{
			get
			{
				return _StyleName;
			}
			set
			{
				// A null stored value counts as changed for any input, including null. Otherwise
				// string Equals compares ordinally, and assigning null over a non-null value also
				// fires the event.
				if(_StyleName == null || !_StyleName.Equals(value))
				{
					_StyleName = value;
					OnStyleNameChanged(EventArgs.Empty);
				}
			}
		}

		public string FontFamilyName
		{
			get
			{
				return _FontFamilyName;
			}
			set
			{
				if(_FontFamilyName == null || !_FontFamilyName.Equals(value))
				{
					_FontFamilyName = value;
					OnFontFamilyNameChanged(EventArgs.Empty);
				}
			}
		}

		public float FontSize
		{
			get
			{
				return _FontSize;
			}
			set
			{
				// Plain float comparison: assigning NaN raises the event every time, since NaN
				// never equals itself.
				if(_FontSize != value)
				{
					_FontSize = value;
					OnFontSizeChanged(EventArgs.Empty);
				}
			}
		}
		public bool Bold
		{
			get
			{
				return _Bold;
			}
			set
			{
				if(_Bold != value)
				{
					_Bold = value;
					OnBoldChanged(EventArgs.Empty);
				}
			}
		}

		public bool Italic
		{
			get
			{
				return _Italic;
			}
			set
			{
				if(_Italic != value)
				{
					_Italic = value;
					OnItalicChanged(EventArgs.Empty);
				}
			}
		}

		public bool Underline
		{
			get
			{
				return _Underline;
			}
			set
			{
				if(_Underline != value)
				{
					_Underline = value;
					OnUnderlineChanged(EventArgs.Empty);
				}
			}
		}

		public StringAlignment HorizontalAlignment
		{
			get
			{
				return _HorizontalAlignment;
			}
			set
			{
				// Enum Equals compares the underlying values, so the -1 from Reset counts as
				// distinct from Near.
				if(!_HorizontalAlignment.Equals(value))
				{
					_HorizontalAlignment = value;
					OnHorizontalAlignmentChanged(EventArgs.Empty);
				}
			}
		}

		public StringAlignment VerticalAlignment
		{
			get
			{
				return _VerticalAlignment;
			}
			set
			{
				if(!_VerticalAlignment.Equals(value))
				{
					_VerticalAlignment = value;
					OnVerticalAlignmentChanged(EventArgs.Empty);
				}
			}
		}

		public bool BulletedList
		{
			get
			{
				return _BulletedList;
			}
			set
			{
				if(!_BulletedList.Equals(value))
				{
					_BulletedList = value;
					OnBulletedListChanged(EventArgs.Empty);
				}
			}
		}

		public bool NumberedList
		{
			get
			{
				return _NumberedList;
			}
			set
			{
				if(!_NumberedList.Equals(value))
				{
					_NumberedList = value;
					OnNumberedListChanged(EventArgs.Empty);
				}
			}
		}

		public Color FontColor
		{
			get
			{
				return _FontColor;
			}
			set
			{
				// Color equality also compares name and kind, so Color.Black and Color.FromArgb(0,
				// 0, 0) differ and raise the event even though they draw the same.
				if(!_FontColor.Equals(value))
				{
					_FontColor = value;
					OnFontColorChanged(EventArgs.Empty);
				}
			}
		}

		public Color FillColor
		{
			get
			{
				return _FillColor;
			}
			set
			{
				if(!_FillColor.Equals(value))
				{
					_FillColor = value;
					OnFillColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Only Bold and Italic map into the style; Underline is not applied. A new Font is built
		/// on every call, and the caller owns it. Right after Reset the family is empty and the
		/// size is 0, and the Font constructor rejects a size of 0, so a positive FontSize must be
		/// set first.
		/// </summary>
		public Font GetFont()
		{
			FontStyle fs = FontStyle.Regular;
				 
			if( this.Bold )
				fs |= FontStyle.Bold;
			if( this.Italic )
				fs |= FontStyle.Italic;

			return new Font( this.FontFamilyName, this.FontSize, fs );
		}

		public Color BorderColor
		{
			get
			{
				return _BorderColor;
			}
			set
			{
				if(!_BorderColor.Equals(value))
				{
					_BorderColor = value;
					OnBorderColorChanged(EventArgs.Empty);
				}
			}
		}

		public float BorderWidth
		{
			get
			{
				return _BorderWidth;
			}
			set
			{
				// Any float is accepted here, including the -1 from Reset.
				if(_BorderWidth != value)
				{
					_BorderWidth = value;
					OnBorderWidthChanged(EventArgs.Empty);
				}
			}
		}
	}
}
