/*
 * Keeps a named drawing style (border, fill, font and text alignment) as a persistable document
 * object. Every setter except Name's raises PropertyChanged with the prior value, and only when
 * the new value differs. Copy and LoadObjectData write the backing fields directly, so they raise
 * no events. CommitObjectData writes each field into AssociatedContext under a fixed key, and
 * LoadObjectData reads the same keys back.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Carries the changed property and its value from before the change, boxed as object.
	/// </summary>
	internal class StylePropertyChangedEventArgs
	{
		private StyleProperty _StyleProperty;
		private object _OldValue;

		public StylePropertyChangedEventArgs(StyleProperty p, object oldVal)
		{
			_StyleProperty = p;
			_OldValue = oldVal;
		}

		public StyleProperty StyleProperty
		{
			get
			{
				return _StyleProperty;
			}
		}

		public object OldValue
		{
			get
			{
				return _OldValue;
			}
		}
	}

	// REFERENCE TYPE
	internal class Style : PersistableObject 
	{
		/// <summary>
		/// Defaults for a new style's font: Arial, 10, black.
		/// </summary>
		protected const string _DEFAULT_FONT_NAME = "Arial";
		protected const float  _DEFAULT_FONT_SIZE = 10;
		protected static readonly Color _DEFAULT_FONT_COLOR = Color.Black;
		// FONT REPRESENTATION
		private string _Name = "";
		/// <summary>
		/// Color.FromArgb returns an unnamed color that never compares equal to Color.Transparent,
		/// even with the same ARGB. Loading therefore replaces a stored value equal to this
		/// constant with the named Color.Transparent.
		/// </summary>
		private const int _TRANSPARENT_ARGB = 0xffffff;
		private Color _BorderColor = Color.Black;
		private Color _FillColor = Color.Transparent;
		/// <summary>
		/// Starts at -1 until it is set or loaded.
		/// </summary>
		private float _BorderWidth = -1;
		private string _FontName = _DEFAULT_FONT_NAME;
		private float _FontSize = _DEFAULT_FONT_SIZE;
		private bool _Bold;
		private bool _Italic;
		private bool _Underline;
		private Color _ForeColor = _DEFAULT_FONT_COLOR;
		/// <summary>
		/// The initializer applies only to _VerticalAlignment (Center). _HorizontalAlignment takes
		/// the enum default, StringAlignment.Near.
		/// </summary>
		private StringAlignment _HorizontalAlignment, _VerticalAlignment = StringAlignment.Center;

		public event StylePropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the event only when there is at least one subscriber.
		/// </summary>
		private void OnPropertyChanged(StylePropertyChangedEventArgs e)
		{
			if(PropertyChanged != null)
				PropertyChanged(this, e);
		}

		public Style(PersistableDocument doc) : base(doc)
		{
		}

		public Style(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		/// <summary>
		/// Starts from CopyToDocument's result and copies every field directly, so the copy raises
		/// no PropertyChanged. Name goes through its setter, which raises none either.
		/// </summary>
		public virtual Style Copy(PersistableDocument newDoc)
		{
			Style estl = (Style)this.CopyToDocument(newDoc);
			estl.Name = this._Name;
			estl._Bold = this._Bold;
			estl._BorderColor = this._BorderColor;
			estl._BorderWidth = this._BorderWidth;
			estl._FillColor = this._FillColor;
			estl._FontName = this._FontName;
			estl._FontSize = this._FontSize;
			estl._ForeColor = this._ForeColor;
			estl._HorizontalAlignment = this._HorizontalAlignment;
			estl._Italic = this._Italic;
			estl._Underline = this._Underline;
			estl._VerticalAlignment = this._VerticalAlignment;

			return estl;         
		}

		// PROPERTIES // 
		public string Name
		{
			get
			{
				return _Name;
			}
			// Unlike the other setters, this one neither compares the values nor raises
			// PropertyChanged.
			set
			{
				_Name = value;
			}
		}

		public Color BorderColor
		{
			get
			{
				return _BorderColor;
			}
			set
			{
				// The old value is captured before the assignment so the event reports what was
				// replaced.
				object oldVal = _BorderColor;

				// An equal value is a no-op, e.g. setting Color.Black when the border is already
				// Color.Black raises nothing.
				if(BorderColor != value)
				{
					_BorderColor = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.BorderColor, oldVal));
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
				object oldVal = FillColor;

				if(FillColor != value)
				{
					_FillColor = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.FillColor, oldVal));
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
				object oldVal = BorderWidth;

				if(BorderWidth != value)
				{
					_BorderWidth = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.BorderWidth, oldVal));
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
				object oldVal = VerticalAlignment;

				if(VerticalAlignment != value)
				{
					_VerticalAlignment = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.VerticalAlignment, oldVal));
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
				object oldVal = HorizontalAlignment;

				if(HorizontalAlignment != value)
				{
					_HorizontalAlignment = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.HorizontalAlignment, oldVal));
				}
			}
		}

		public string FontName
		{
			get
			{
				return _FontName;
			}
			set
			{
				object oldVal = FontName;

				// Strings compare by value, so assigning an equal name raises no event.
				if(FontName != value)
				{
					_FontName = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.FontName, oldVal));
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
				object oldVal = FontSize;

				// Uses plain float equality, so 10f replacing 10f does nothing, while any tiny
				// difference raises the event.
				if(FontSize != value)
				{
					_FontSize = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.FontSize, oldVal));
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
				object oldVal = Bold;

				if(Bold != value)
				{
					_Bold = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.Bold, oldVal));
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
				object oldVal = Italic;

				if(Italic != value)
				{
					_Italic = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.Italic, oldVal));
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
				object oldVal = Underline;

				if(Underline != value)
				{
					_Underline = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.Underline, oldVal));
				}
			}
		}

		public Color ForeColor
		{
			get
			{
				return _ForeColor;
			}
			set
			{
				object oldVal = ForeColor;

				if(ForeColor != value)
				{
					_ForeColor = value;
					OnPropertyChanged(new StylePropertyChangedEventArgs(StyleProperty.ForeColor, oldVal));
				}
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:Style";
			}
		}

		// Saving
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("style-name", _Name);
			AssociatedContext.SaveEntry("font-name", new Scalar(_FontName, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("font-size", new Scalar(ScalarType.Single, _FontSize.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("font-bold", new Scalar(_Bold.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("font-italic", new Scalar(_Italic.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("font-underline", new Scalar(_Underline.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("fore-color", new Scalar(ForeColor.ToArgb(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("border-color", new Scalar(_BorderColor.ToArgb(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("fill-color", new Scalar(_FillColor.ToArgb(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("border-width", new Scalar(_BorderWidth, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("vertical-alignment", new Scalar(AlignmentFunctions.GetString(_VerticalAlignment), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("horizontal-alignment", new Scalar(AlignmentFunctions.GetString(_HorizontalAlignment), AssociatedContext.DocumentContext));
		}


		public override void LoadObjectData()
		{
			Scalar s;
			
			// Only style-name may be absent. Every other key must exist, or the cast of its null
			// entry leads to a NullReferenceException.
			if((s = (Scalar)AssociatedContext.GetEntry("style-name")) != null)
				_Name = s.Value.ToString();
			
			// The unboxing casts here and below succeed only if Value holds exactly that type
			// (int, float or string). Otherwise they throw InvalidCastException.
			_BorderColor = Color.FromArgb((int)((Scalar)AssociatedContext.GetEntry("border-color")).Value);

			if(BorderColor.ToArgb() == _TRANSPARENT_ARGB) // this is a serialization error
				_BorderColor = Color.Transparent;

			_FontName = (string)((Scalar)AssociatedContext.GetEntry("font-name")).Value;
			_FontSize = (float)((Scalar)AssociatedContext.GetEntry("font-size")).Value;
			// Parses the text written by bool.ToString in CommitObjectData.
			_Bold = bool.Parse(((Scalar)AssociatedContext.GetEntry("font-bold")).Value.ToString());
			_Italic = bool.Parse(((Scalar)AssociatedContext.GetEntry("font-italic")).Value.ToString());
			_Underline = bool.Parse(((Scalar)AssociatedContext.GetEntry("font-underline")).Value.ToString());
			_ForeColor = Color.FromArgb((int)((Scalar)AssociatedContext.GetEntry("fore-color")).Value);
			_FillColor = Color.FromArgb((int)((Scalar)AssociatedContext.GetEntry("fill-color")).Value);

			// Same transparency normalization as for the border color.
			if(FillColor.ToArgb() == _TRANSPARENT_ARGB) // this is a serialization error
				_FillColor = Color.Transparent;
			_BorderWidth = (float)((Scalar)AssociatedContext.GetEntry("border-width")).Value;
			// Alignments go back through AlignmentFunctions, which reverses the GetString calls
			// used when saving.
			_VerticalAlignment = AlignmentFunctions.GetStringAlignment((string)((Scalar)AssociatedContext.GetEntry("vertical-alignment")).Value);
			_HorizontalAlignment = AlignmentFunctions.GetStringAlignment((string)((Scalar)AssociatedContext.GetEntry("horizontal-alignment")).Value);
		}
	}
}
