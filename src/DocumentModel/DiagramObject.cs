using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Decribes an object that can be placed in a diagram.
	/// </summary>
	internal abstract class DiagramObject : PersistableObject
	{
        #region Constants
        private static System.Drawing.PointF[] _NO_CONNECTION_POINTS = new PointF[]{};
		private static SizeF _DragRectangleSize = new SizeF(4,4);
		/// <summary>
		/// Compared against ToArgb results, this is white with zero alpha. Loaded colors equal to
		/// it become Color.Transparent.
		/// </summary>
		private const int _TRANSPARENT_ARGB = 0XFFFFFF;
		protected const string _DEFAULT_FONT_NAME = "Arial";
		protected const float _DEFAULT_FONT_SIZE = 10f;
		protected static Color _DEFAULT_FONT_COLOR = Color.Black;
		public static readonly Color _AllowMoveDragRectangleColor = Color.Blue;
		public static readonly Color _NoMoveDragRectangleColor = Color.Gray;
		/// <summary>
		/// One twenty-fourth, 1/24, the smallest width or height allowed.
		/// </summary>
		public const float MIN_HEIGHT_WIDTH = 0.041666668f;
		protected static readonly CultureInfo _BaseCulture = CultureInfo.InvariantCulture;
		#endregion

		/// <summary>
		/// Gets the bounding rectangle of this object when it is being moved.
		/// </summary>
		public abstract DualRectangle MovedRectangle {get;}
		
		#region Public properties

		public InteractionTreeMap InteractionMap
		{
			get { return _InteractionMap; }
			set { _InteractionMap = value; }
		}

		#endregion

		/// <summary>
		/// Gets the rectangle in which this object lies.
		/// </summary>
		public abstract DualRectangle Rectangle {get;}
		
		/// <summary>
		/// Gets the rectangle that represents the borders of the current DiagramObject. This is similar to
		/// Rectangle but may include borders, etc.
		/// </summary>
		public abstract DualRectangle BoundingRectangle {get;}
		
		/// <summary>
		/// Determines whether or not this instant has any portion contained within the rectangle specified.
		/// </summary>
		/// <param name="rect">The rectangle to check.</param>
		/// <returns>True if any portion of the diagram object is contained in the rectangle, otherwise false.</returns>
		public abstract bool IsInsideRectangle(RectangleF rect);

		/// <summary>
		/// Determines whether or not the point specified is contained within this object.
		/// </summary>
		/// <param name="point">The point to check.</param>
		/// <returns>True if the point is contained by the diagram object, otherwise false.</returns>
		public abstract bool IsAtPoint(PointF point);
		
		/// <summary>
		/// Renders the object to the diagram window in its normal state (before it has started being dragged).
		/// </summary>
		/// <param name="context">The rendering context to use.</param>
		public abstract void Render(DiagramEditor.DiagramRenderingContext context);

		/// <summary>
		/// Renders the object to the diagram window as it is being moved.
		/// </summary>
		/// <param name="context">The rendering context to use.</param>
		public abstract void RenderMove(DiagramEditor.DiagramRenderingContext context);

        /// <summary>
        /// Checks if the DiagramObject is an internal DiagramObject.  Returns true if so.
        /// </summary>
        /// <param name="obj">The diagram object to check the type of.</param>
        /// <returns><c>bool</c> true if the given DiagramObject is internal, otherwise false.</returns>
        public static bool IsInternal(DiagramObject obj)
        {
            return obj is Quaratia.Legacy.Version3_1.DocumentModel.Objects.IInternalDiagramObject;
        }
        #region Events

		/// <summary>
		/// Called when the diagram object is resized.
		/// </summary>
		public event EventHandler Resized;

		/// <summary>
		/// Event as passed on from the first interaction link in the diagram.
		/// </summary>
		public event EventHandler FirstTargetChanged;

		/// <summary>
		/// Called when the location of the object is changed.
		/// </summary>
		public event EventHandler LocationChanged;

		/// <summary>
		/// Called when the text edit controller of the object is changed.
		/// </summary>
		public event EventHandler TextEditControllerChanged;
		
		/// <summary>
		/// Called when one of the style properties of the diagram object is changed.
		/// </summary>
		public event EventHandler StylePropertyChanged;

		/// <summary>
		/// Called when the custom style is changed.
		/// </summary>
		public event EventHandler CustomStyleChanged;
		
		/// <summary>
		/// Called when the parent object is changed.
		/// </summary>
		public event EventHandler ParentChanged;
		#endregion
		#region Event triggering
		/// <summary>
		/// Called when the firest interaction link of the diagram object's property is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the change details.</param>
		protected void OnFirstTargetChanged(EventArgs e)
		{
            if (FirstTargetChanged != null)
			{
				FirstTargetChanged(this,e);
			}
		}

		/// <summary>
		/// Called when the diagram object is resized.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnResized(EventArgs e)
		{
            if (Resized != null)
			{
				Resized(this,e);
			}
		}

		/// <summary>
		/// Called when the location of the diagram object is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnLocationChanged(EventArgs e)
		{
            if (LocationChanged != null)
			{
				LocationChanged(this,e);
			}
		}

		/// <summary>
		/// Called when the diagram object's text edit controller is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnTextEditControllerChanged(EventArgs e)
		{
            if (TextEditControllerChanged != null)
			{
				TextEditControllerChanged(this,e);
			}
		}

		/// <summary>
		/// Called when a style property of the diagram object is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnStylePropertyChanged(EventArgs e)
		{
            if (StylePropertyChanged != null)
			{
				StylePropertyChanged(this,e);
			}
		}

		/// <summary>
		/// Called when the diagram object's custom style is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnCustomStyleChanged(EventArgs e)
		{
            if (CustomStyleChanged != null)
			{
				CustomStyleChanged(this,e);
			}
		}

		/// <summary>
		/// Called when the parent of the diagram object is changed.
		/// </summary>
		/// <param name="e">An EventArgs containing the event data.</param>
		protected virtual void OnParentChanged(EventArgs e)
		{
            if (ParentChanged != null)
			{
				ParentChanged(this,e);
			}
		}
		#endregion
		#region Fields
		private bool _IsLocked;
		private IDiagramObjectContainer _Parent;

		private PointF _Location;
		private string _Name;
		private Style _CustomStyle;
		//These overrides ignore the custom style that is applied to a specific diagram object instance.
		//They are only used to know whether or not a property has been varied from the current style.
		private Hashtable _StyleOverrides;
		private bool _CanBeSelected = true;
		private bool _AllowMove = true;

		private ResizeBoxCollection _ResizeBoxes = new ResizeBoxCollection();
		private ArrayList _Links;
		private InteractionTreeMap _InteractionMap;
		#endregion

		/// <summary>
		/// Initializes the diagram object as a new object (not derived from another document).
		/// </summary>
		/// <param name="doc">The document to add this diagram object to.</param>
		public DiagramObject(PersistableDocument doc) : base(doc)
		{
			_Links = new ArrayList();
			_StyleOverrides = new Hashtable();
			doc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler(ContainingDocument_MeasurementUnitsChanged);
			doc.CustomStylesRemoved += new StyleEventHandler(ContainingDocument_CustomStylesRemoved);
		}

		/// <summary>
		/// Initializes the diagram object with an identifier.
		/// </summary>
		/// <param name="doc">The document to add this diagram object to.</param>
		/// <param name="id">The string identifier of the diagram object.</param>
		public DiagramObject(PersistableDocument doc, Guid id) : base(doc,id)
		{
			_Links = new ArrayList();
			_StyleOverrides = new Hashtable();
			doc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler(ContainingDocument_MeasurementUnitsChanged);
		}

		public virtual DiagramObject Copy(PersistableDocument newDoc)
		{
			DiagramObject ret = (DiagramObject) this.CopyToDocument(newDoc);
			ret.Resized = null;
			ret.LocationChanged = null;
			ret.FirstTargetChanged = null;
			ret.TextEditControllerChanged = null;
			ret.StylePropertyChanged = null;
			ret.CustomStyleChanged = null;
			ret.ParentChanged = null;

			ret.Parent = null;
			ret._ResizeBoxes = this.ResizeBoxes.DeepCopy(newDoc);
			newDoc.MeasurementUnitsChanged += new MeasurementUnitsChangedEventHandler(ret.ContainingDocument_MeasurementUnitsChanged);
			ret.ConvertUnits(newDoc.MeasurementUnits,this.ContainingDocument.MeasurementUnits);
			if (this._Name != null)
			{
				ret._Name = this._Name;
			}

			ret._Links = new ArrayList();
			foreach (Link l in this._Links)
			{
				Link l2 = l.Copy(newDoc,ret);
				ret._Links.Add(l2);
				l2.FirstTargetChanged += new EventHandler(ret.Link_FirstTargetChanged);
			}

			ret._StyleOverrides = (Hashtable) this._StyleOverrides.Clone();
			if (this._CustomStyle != null)
			{
				ret._CustomStyle = this._CustomStyle.Copy(newDoc);
			}
			Annotation an = this.ContainingDocument.GetAnnotation(this);
			if (an != null)
			{
				Annotation an2 = an.Copy(newDoc,ret);
				newDoc.AddAnnotation(ret,an2);
			}
			newDoc.CustomStylesRemoved += new StyleEventHandler(ret.ContainingDocument_CustomStylesRemoved);
			return ret;
		}

		public virtual float MinWidth
		{
			get
			{
				return UnitFunctions.Convert(ContainingDocument.MeasurementUnits,DiagramUnits.Pixels,1f);
			}
		}

		public virtual float MinHeight
		{
			get
			{
				return UnitFunctions.Convert(ContainingDocument.MeasurementUnits,DiagramUnits.Pixels,1f);
			}
		}

		/// <summary>
		/// Determines whether or not this object can be moved or edited in the diagram.
		/// </summary>
		/// <remarks>This only determines whether or not the entire diagram object is locked. To check the
		/// specific locks, use the TextEditCapabilites, ResizeCapabilities, and MoveCapabilities properties.</remarks>
		public bool IsLocked
		{
			get
			{
				return _IsLocked;
			}
			set
			{
				_IsLocked = value;
			}
		}

		//Diagram drilling
		/// <summary>
		/// Gets or sets the parent container containing this diagram object.
		/// </summary>
		public IDiagramObjectContainer Parent
		{
			get
			{
				return _Parent;
			}
			set
			{
				_Parent = value;
                OnParentChanged(EventArgs.Empty);
			}
		}

		#region Public properties

		/// <summary>
		/// The name is computed lazily and cached. An unset name takes the annotation's LabelOld,
		/// or else an empty string, so after the first read it is never null.
		/// </summary>
		public string Name
		{
			get
			{
                if (_Name != null)
                {
                    return _Name;
                }
                if (ContainingDocument.IsAnnotated(this))
                {
                    Annotation an = ContainingDocument.GetAnnotation(this);
                    _Name = an.LabelOld;
                    return _Name;
                }
                else
                {
                    _Name = "";
                    return _Name;
                }
			}
			set
			{
				_Name = value;
			}
		}

		public bool CanBeSelected
		{
			get
			{
				return _CanBeSelected;
			}
			set
			{
				_CanBeSelected = value;
			}
		}

		public bool AllowMove
		{
			get
			{
				return _AllowMove;
			}
			set
			{
				_AllowMove = value;
			}
		}

		/// <summary>
		/// Gets the position of a footnote in relation to the containing rectangle.
		/// </summary>
		public virtual Quaratia.Legacy.Version3_1.DocumentModel.FootnoteLocation FootnoteLocation
		{
			get
			{
				return FootnoteLocation.OnCorner;
			}
		}

		/// <summary>
		/// Gets the collection of resize boxes that can be used to resize this object.
		/// </summary>
		public virtual ResizeBoxCollection ResizeBoxes
		{
			get
			{
				return _ResizeBoxes;
			}
		}

		/// <summary>
		/// Gets a value indicating whether or not this object depends upon other objects.
		/// </summary>
		public virtual bool IsDependent
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets a set of flags indicating what type of editing this diagram object can have applied.
		/// </summary>
		public virtual TextEditCapabilities TextEditCapabilities
		{
			get
			{
				return TextEditCapabilities.None;
			}
		}

		/// <summary>
		/// Gets the size of the diagram object.
		/// </summary>
		public virtual DualSize Size
		{
			get
			{
				return this.Rectangle.Size;
			}
		}

		/// <summary>
		/// Gets or sets the location for the diagram object.
		/// </summary>
		public virtual DualPoint Location
		{
			get
			{
				return this._Location;
			}
			set
			{
				this._Location = value;
				this.OnLocationChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Sums the locations up the chain of DiagramObject parents to get the absolute diagram
		/// position. It stops at the first container that is not a DiagramObject.
		/// </summary>
		public DualPoint LocationInDiagram
		{
			get
			{
				DualPoint pt = this.Location;
				DiagramObject obj = this;
				while (obj.Parent is DiagramObject)
				{
					obj = obj.Parent as DiagramObject;
					pt = pt + obj.Location;
				}
				return pt;
			}
		}

		/// <summary>
		/// Gets the Style object that is applied to this diagram object. This is equal to the
		/// CustomStyle property if one is applied to this diagram object, otherwise it is the
		/// PersistableObject.Style property.
		/// </summary>
		public Style AppliedStyle
		{
			// The custom style wins. Otherwise the document default for this type name is used.
			// The per-object overrides are then layered on top by each style property.
			get
			{
				if (_CustomStyle != null)
				{
					return _CustomStyle;
				}
				else
				{
					return ContainingDocument.GetDefaultStyle( this.TypeName);
				}
			}
		}

		/// <summary>
		/// Gets or sets the style that is applied to this diagram object alone. To set the
		/// document-wide default style, use the Style property of PersistableObject. To get the
		/// currently applied style, use the AppliedStyle property.
		/// </summary>
		public virtual Style CustomStyle
		{
			get
			{
				return _CustomStyle;
			}
			set
			{
				// The event fires only when the reference actually changes.
				if ( value != CustomStyle)
				{
					_CustomStyle = value;
					OnCustomStyleChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether or not a custom style is applied to this diagram object.
		/// </summary>
		public bool CustomStyleApplied
		{
			get
			{
				return _CustomStyle != null;
			}
		}
		#endregion

		#region Style properties
		#region Public properties
		/// <summary>
		/// Gets or sets the color of the borders around the object.
		/// </summary>
		public virtual Color BorderColor
		{
			// A property the object cannot edit reads as Color.Transparent no matter what
			// overrides exist. Border width reads as -1 in the same case.
			get
			{
				if ( (this.TextEditCapabilities & TextEditCapabilities.BorderColor) == TextEditCapabilities.BorderColor )
				{
					object obj = _StyleOverrides["border-color"];
					if ( obj != null)
					{
						return (Color) obj;
					}
					else
					{
						return this.AppliedStyle.BorderColor;
					}
				}
				else
				{
					return Color.Transparent;
				}
			}
			set
			{
				// Override rule, shared by every style setter: a value that differs from the
				// applied style is stored, and a value equal to it removes the override. The event
				// fires either way. Colors are compared by ARGB, so named and unnamed colors with
				// the same components count as equal.
				Style myStyle = this.AppliedStyle;
				if ( (!value.ToArgb().Equals(myStyle.BorderColor.ToArgb())) )
				{
					_StyleOverrides["border-color"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("border-color"))
					{
						_StyleOverrides.Remove("border-color");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the fill of the object.
		/// </summary>
		public virtual Color FillColor
		{
			get
			{
				if ( (this.TextEditCapabilities & TextEditCapabilities.FillColor) == TextEditCapabilities.FillColor )
				{
					object obj = _StyleOverrides["fill-color"];
					if ( obj != null)
					{
						return (Color) obj;
					}
					else
					{
						return this.AppliedStyle.FillColor;
					}
				}
				else
				{
					return Color.Transparent;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!value.ToArgb().Equals(myStyle.FillColor.ToArgb()) ))
				{
					_StyleOverrides["fill-color"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("fill-color"))
					{
						_StyleOverrides.Remove("fill-color");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the width of the border of the object.
		/// </summary>
		public virtual float BorderWidth
		{
			get
			{
				if ( (this.TextEditCapabilities & TextEditCapabilities.BorderWidth) == TextEditCapabilities.BorderWidth )
				{
					object obj = _StyleOverrides["border-width"];
					if ( obj != null)
					{
						return (float) obj;
					}
					else
					{
						return this.AppliedStyle.BorderWidth;
					}
				}
				else
				{
					return -1f;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( !value.Equals(myStyle.BorderWidth) )
				{
					_StyleOverrides["border-width"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("border-width"))
					{
						_StyleOverrides.Remove("border-width");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		public virtual StringAlignment VerticalAlignment
		{
			get
			{
				object obj = _StyleOverrides["vertical-alignment"];
				if ( obj != null)
				{
					return (StringAlignment) obj;
				}
				else
				{
					return this.AppliedStyle.VerticalAlignment;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!value.Equals(myStyle.VerticalAlignment)) )
				{
					_StyleOverrides["vertical-alignment"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("vertical-alignment"))
					{
						_StyleOverrides.Remove("vertical-alignment");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		public virtual StringAlignment HorizontalAlignment
		{
			get
			{
				object obj = _StyleOverrides["horizontal-alignment"];
				if ( obj != null)
				{
					return (StringAlignment) obj;
				}
				else
				{
					return this.AppliedStyle.HorizontalAlignment;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!value.Equals(myStyle.HorizontalAlignment)) )
				{
					_StyleOverrides["horizontal-alignment"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("horizontal-alignment"))
					{
						_StyleOverrides.Remove("horizontal-alignment");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns associated annotation.
		/// </summary>
		public Annotation Annotation
		{
			get { return ContainingDocument.GetAnnotation(this); }
		}

		/// <summary>
		/// Gets or sets the font for this object.
		/// </summary>
		public Font Font
		{
			// Builds a new Font on every read. The caller owns it and should dispose it.
			get
			{
				FontStyle myFontStyle = FontStyle.Regular;
				if ( this.Bold )
				{
					myFontStyle |= FontStyle.Bold;
				}
				if ( this.Italic )
				{
					myFontStyle |= FontStyle.Italic;
				}
				if ( this.Underline )
				{
					myFontStyle |= FontStyle.Underline;
				}
				return new Font(this.FontName,this.FontSize,myFontStyle);
			}
			set
			{
				this.FontName = value.Name;
				this.FontSize = value.Size;
				this.Bold = value.Bold;
				this.Italic = value.Italic;
				this.Underline = value.Underline;
			}
		}

		/// <summary>
		/// Checks if a given style can be applied to the diagram object.
		/// </summary>
		/// <param name="s">The Style object to check.</param>
		/// <returns>True if the style can be applied, otherwise false.</returns>
		public virtual bool CanSetStyle(Style s)
		{
			return true;
		}
		#region Wrapping Style properites

		/// <summary>
		/// Gets or sets the name of the style that is applied to this objects.
		/// </summary>
		public string StyleName
		{
			get
			{
				if ( this.CustomStyleApplied )
				{
					return this.CustomStyle.Name;
				}
				else
				{
					return "Normal";
				}
			}
			// "Normal" means no custom style. Any other name is looked up in the document, and an
			// unknown name may yield null there.
			set
			{
				if ( value.Equals("Normal"))
				{
					this.CustomStyle = null;
				}
				else
				{
					this.CustomStyle = ContainingDocument.GetCustomStyle(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the name of the font for this object.
		/// </summary>
		public virtual string FontName
		{
			get
			{
				object obj = _StyleOverrides["font-name"];
				if ( obj != null)
				{
					return (string) obj;
				}
				else
				{
					return this.AppliedStyle.FontName;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!value.Equals(myStyle.FontName)) )
				{
					_StyleOverrides["font-name"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("font-name"))
					{
						_StyleOverrides.Remove("font-name");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the size of the font for this object.
		/// </summary>
		public virtual float FontSize
		{
			get
			{
				object obj = _StyleOverrides["font-size"];
				if ( obj != null)
				{
					return (float) obj;
				}
				else
				{
					return this.AppliedStyle.FontSize;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!value.Equals(myStyle.FontSize)) )
				{
					_StyleOverrides["font-size"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("font-size"))
					{
						_StyleOverrides.Remove("font-size");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets whether or not the font is bold.
		/// </summary>
		public virtual bool Bold
		{
			get
			{
				object obj = _StyleOverrides["font-bold"];
				if ( obj != null)
				{
					return (bool) obj;
				}
				else
				{
					return this.AppliedStyle.Bold;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( !value.Equals(myStyle.Bold) )
				{
                    _StyleOverrides["font-bold"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("font-bold"))
					{
						_StyleOverrides.Remove("font-bold");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets whether or not the font is italic.
		/// </summary>
		public virtual bool Italic
		{
			get
			{
				object obj = _StyleOverrides["font-italic"];
				if ( obj != null)
				{
					return (bool) obj;
				}
				else
				{
					return this.AppliedStyle.Italic;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( !value.Equals(myStyle.Italic) )
				{
					_StyleOverrides["font-italic"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("font-italic"))
					{
						_StyleOverrides.Remove("font-italic");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets whether or not the font is underlined.
		/// </summary>
		public virtual bool Underline
		{
			get
			{
				object obj = _StyleOverrides["font-underline"];
				if ( obj != null)
				{
					return (bool) obj;
				}
				else
				{
					return this.AppliedStyle.Underline;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( !value.Equals(myStyle.Underline) )
				{
					_StyleOverrides["font-underline"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("font-underline"))
					{
						_StyleOverrides.Remove("font-underline");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the foreground color for this object.
		/// </summary>
		public virtual Color ForeColor
		{
			get
			{
				object obj = _StyleOverrides["fore-color"];
				if ( obj != null)
				{
					return (Color) obj;
				}
				else
				{
					return this.AppliedStyle.ForeColor;
				}
			}
			set
			{
				Style myStyle = this.AppliedStyle;
				if ( (!(value.ToArgb().Equals(myStyle.ForeColor.ToArgb())) ) )
				{
					_StyleOverrides["fore-color"] = value;
				}
				else
				{
					if ( _StyleOverrides.ContainsKey("fore-color"))
					{
						_StyleOverrides.Remove("fore-color");
					}
				}
				OnStylePropertyChanged(EventArgs.Empty);
			}
		}
		#endregion
		#endregion
		#region Key identifier

		public override string PropertyIdentifier
		{
			get
			{
				return "Quaratia::DiagramObject";
			}
		}
		#endregion

		#endregion
		
		protected void AddResizeBox(ResizeBox box)
		{
			this.ResizeBoxes.Add(box);
		}
		/// <summary>
		/// Converts the location of the object from one measurement unit to another.
		/// </summary>
		/// <param name="newUnits">The units to convert to.</param>
		/// <param name="oldUnits">The units to convert from.</param>
		private void ConvertUnits(DiagramUnits newUnits, DiagramUnits oldUnits)
		{
			this._Location = UnitFunctions.Convert(newUnits,oldUnits,(DualPoint)this._Location);
		}

		private void ContainingDocument_MeasurementUnitsChanged(object sender, MeasurementUnitsChangedEventArgs e)
		{
			this.ConvertUnits(this.ContainingDocument.MeasurementUnits,e.OldUnits);
		}

		/// <summary>
		/// Moves the diagram object by the given offset.
		/// </summary>
		/// <param name="offset">The distance to move the object.</param>
		public void Move(DualSize offset)
		{
			this.Location = new DualPoint(this.Location.X + offset.Width,this.Location.Y + offset.Height);
		}

		/// <summary>
		/// Resizes the diagram object.
		/// </summary>
		public virtual void Resize()
		{
			// Commits the pending drag movement of each box into its offset. Then the top-left
			// box's offset is moved into the object location and subtracted from every box, so the
			// top-left box always ends at offset zero. For example, if top-left moved by (5,3) and
			// bottom-right was at (100,50), the location moves by (5,3) and bottom-right ends at
			// (95,47).
			foreach (ResizeBox box in this.ResizeBoxes)
			{
				box.Offset = box.Offset + box.MovementOffset;
				box.MovementOffset = (DualSize)System.Drawing.SizeF.Empty;
			}
			//THIS METHOD WILL NOT CALL FOR A LAYOUT CORRECTION!!!!
			ResizeBox topLeft = this.ResizeBoxes[ResizeBoxPosition.TopLeft];

			this._Location.X += topLeft.Offset.Width;
			this._Location.Y += topLeft.Offset.Height;

			DualSize uncorrectionOffset = new DualSize(-topLeft.Offset.Width,-topLeft.Offset.Height);
			foreach (ResizeBox box in this.ResizeBoxes)
			{
				box.Offset = box.Offset + uncorrectionOffset;
			}
			this.OnResized(EventArgs.Empty);
		}

		/// <summary>
		/// Sets the size of this diagram object.
		/// </summary>
		public virtual void SetSize(DualSize s)
		{
			// Resizes by dragging only the bottom-right box by the size difference. The top-left
			// corner and location therefore stay put. This relies on the collection having a
			// BottomRight box.
			DualSize curSize = this.Size;
			ResizeBox br = this.ResizeBoxes[ResizeBoxPosition.BottomRight];
			br.MoveBox(new DualSize(s.Width - curSize.Width, s.Height - curSize.Height), ResizeBoxMovementFreedom.LeftRight | ResizeBoxMovementFreedom.UpDown);
			this.Resize();
		}

		/// <summary>
		/// Takes a location within the diagram and returns the relative location for this
		/// diagram object.
		/// </summary>
		public DualPoint GetRelativeLocation(DualPoint diagramLocation)
		{
			return diagramLocation - this.Location;
		}

		/// <summary>
		/// Gets the border width of the current object in device units.
		/// </summary>
		protected DualSize GetWorldBorderSize(Graphics gfx)
		{
			if ( this.BorderWidth <= 0 )
                return new DualSize(0,0);
			return DrawingFunctions.TransformSize( CoordinateSpace.World,CoordinateSpace.Device,new DualSize(this.BorderWidth,this.BorderWidth),gfx);
		}

		/// <summary>
		/// Gets a hashtable with this objects current resize box regions.
		/// </summary>
		protected virtual Hashtable GetResizeBoxRectangles(Graphics gfx)
		{
			// Each box rectangle is centred on its offset from the object's top-left. Half the box
			// size is subtracted, so a 4x4 box at offset (10,0) starts at (8,-2) before transform.
			Hashtable ret = new Hashtable();
			DualRectangle dr = this.Rectangle;
			ResizeBoxCollection boxes = this.ResizeBoxes;

			DualSize boxSize = DrawingFunctions.TransformSize(CoordinateSpace.World,CoordinateSpace.Device,_DragRectangleSize,gfx);
			DualSize centering = new DualSize(boxSize.Width/2,boxSize.Height/2);
			for(int i = 0; i < boxes.Count; i++)
			{
				ret[boxes[i]] = new DualRectangle(DrawingFunctions.OffsetPoint(dr.Location,boxes[i].Offset-centering),boxSize);
			}
			return ret;
		}

		/// <summary>
		/// Same as GetResizeBoxRectangles, but it includes the uncommitted drag movement, so the
		/// boxes follow the shape while it is being dragged.
		/// </summary>
		protected virtual Hashtable GetOffsetResizeBoxRectangles(Graphics gfx)
		{
			Hashtable ret = new Hashtable();
			RectangleF dr = this.Rectangle;
			ResizeBoxCollection boxes = this.ResizeBoxes;

			SizeF boxSize = DrawingFunctions.TransformSize(CoordinateSpace.World,CoordinateSpace.Device,_DragRectangleSize,gfx);
			DualSize centering = new DualSize(boxSize.Width/2,boxSize.Height/2);
			for(int i = 0; i < boxes.Count; i++)
			{
				ret[boxes[i]] = new DualRectangle(DrawingFunctions.OffsetPoint(dr.Location,boxes[i].Offset+boxes[i].MovementOffset-centering),boxSize);
			}
			return ret;
		}

		/// <summary>
		/// Gets the styling for this object.
		/// </summary>
		public virtual string GetBaseStyles(Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject containingReference)
		{
			string displayUnits = UnitFunctions.HtmlUnits(this.ContainingDocument.MeasurementUnits);
			
			DualRectangle rdoOffset = GetContainingReferenceOffset(containingReference);

            DualRectangle parentOffset = GetParentOffsetRectangle();
            
			string str = "position:absolute; left:{0}" + displayUnits + "; top:{1}" + displayUnits + "; width:{2}" + displayUnits + "; height:{3}" + displayUnits + "; {4}; {5}; {6} ";

			return string.Format(_BaseCulture,str,
                                 containingReference == null ? RoundSingle(Rectangle.Left + parentOffset.Left) : RoundSingle(Rectangle.Left + parentOffset.Left + rdoOffset.Left),
                                 containingReference == null ? RoundSingle(Rectangle.Top + parentOffset.Top) : RoundSingle(Rectangle.Top + parentOffset.Top + rdoOffset.Top),
								RoundSingle(this.Rectangle.Width), 
								RoundSingle(this.Rectangle.Height), 
								this.BorderWidth >= 0 ? this.GetBorderStyles() : "",
								this.FillColor != Color.Transparent ? this.GetBackgroundStyles() : "",
								this.GetTextAlignment());
		}

		public DualRectangle GetContainingReferenceOffset(Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject rdo)
		{
			// With no reference this defaults to (0,0,1,1). Only X and Y are used by callers.
			DualRectangle rdoOffset = new DualRectangle(0,0,1,1);
			
			if (rdo != null)
			{
                // The offset moves the referenced diagram's content so that its bounding box's
                // top-left sits at the reference object's position.
                rdoOffset = (DualRectangle)((rdo.ContainedReference)).Diagram.DiagramObjects.BoundingRectangle;
                DualRectangle rdoRect = rdo.Rectangle;
                rdoOffset.X =rdoRect.X - rdoOffset.X;
                rdoOffset.Y = rdo.Rectangle.Y - rdoOffset.Y; 
			}

			return rdoOffset;
		}

		/// <summary>
		/// Recursively sums the rectangle positions of every ancestor that is a DiagramObject. The
		/// walk stops at the first parent that is not one.
		/// </summary>
		public DualRectangle GetParentOffsetRectangle()
		{
			DualRectangle parentOffset = new DualRectangle(0,0,1,1);
			if (Parent is DiagramObject)
			{
				DualRectangle p2 = ((DiagramObject)Parent).GetParentOffsetRectangle();
				DualRectangle p3 = ((DiagramObject)Parent).Rectangle;
                parentOffset.X= p3.X + p2.X;
                parentOffset.Y= ((DiagramObject)Parent).Rectangle.Y + p2.Y;
            }
			return parentOffset;
		}

		public float RoundSingle (float s)
		{
		    return (float) Math.Round(s,4);
		}

		#region Styling helper methods
		/// <summary>
		/// Gets the style line for applying the alignment of the text.
		/// </summary>
		/// <returns>A string containing the style.</returns>
		protected string GetTextAlignment()
		{
			if ( this.HorizontalAlignment == StringAlignment.Center)
			{
				return "text-align: center";
			}
			else if ( this.HorizontalAlignment == StringAlignment.Far )
			{
				return "text-align: right";
			}
			else if ( this.HorizontalAlignment == StringAlignment.Near)
			{
				return "text-align: left";
			}
			else
			{
				return "text-align: left";
			}
		}

		/// <summary>
		/// Gets the style line for applying the border of the diagram object.
		/// </summary>
		/// <returns>A string containing the style.</returns>
		protected string GetBorderStyles()
		{
			// A width of 0 is written as 1px, so a zero-width border still shows in HTML.
			return String.Format("border-style:solid; border-width:{0}; border-color:{1}",
								 this.BorderWidth == 0 ? "1px" : this.BorderWidth.ToString(_BaseCulture) + "px",
								 this.GetHexRgbValue(this.BorderColor));
		}

		/// <summary>
		/// Gets the style line for applying the background of the diagram object.
		/// </summary>
		/// <returns>A string containing the style.</returns>
		protected string GetBackgroundStyles()
		{
			// Both constructors subscribe to unit changes. Only the one that takes no id
			// subscribes to CustomStylesRemoved here, because objects created with an id subscribe
			// in LoadObjectData.
			return String.Format("background-color:{0}",this.GetHexRgbValue(this.FillColor));
		}

		/// <summary>
		/// Writes the hexadecimal representation of this color value (suitable for saving in a HTML file.)
		/// </summary>
		/// <param name="color">The color to convert to hexadecimal notations</param>
		/// <returns>The hexadecimal representation of the RGB components of this color.</returns>
		/// <remarks>Note that this ignores the alpha component of the color.</remarks>
		public string GetHexRgbValue(Color color)
		{
			// Alpha is dropped, so Color.Transparent exports as #FFFFFF.
			return String.Format("#{0:X2}{1:X2}{2:X2}",color.R,color.G,color.B);
		}
		#endregion

		/// <summary>
		/// Draws nothing for an object that has no parent. The parent's transform is applied only
		/// to convert the rectangle and the box rectangles from device to world coordinates.
		/// Drawing then happens with the transform reset in Display units, so the dashed border and
		/// handles keep a constant on-screen size. The box rectangles are replaced in rbRectTable
		/// in place.
		/// </summary>
		private void DrawSelectionBorder(System.Drawing.Graphics gfx, System.Drawing.RectangleF rect,Hashtable rbRectTable)
		{
            if (this.Parent == null)
			{
				return;
			}
			// The arguments run new-then-old, matching ConvertUnits(newUnits, oldUnits).
			System.Drawing.Drawing2D.GraphicsState gs = gfx.Save();
			gfx.ResetTransform();
			this.Parent.ApplyCurrentTransform(gfx);
			
			ResizeBoxCollection resizeBoxes = this.ResizeBoxes;
			RectangleF tr = rect;
			RectangleF dr = DrawingFunctions.TransformRectangle(System.Drawing.Drawing2D.CoordinateSpace.Device,System.Drawing.Drawing2D.CoordinateSpace.World,tr,gfx);
			
            foreach (ResizeBox box in resizeBoxes)
			{
				DualRectangle boxRect = (DualRectangle) rbRectTable[box];
				rbRectTable[box] = DrawingFunctions.TransformRectangle(CoordinateSpace.Device,CoordinateSpace.World,boxRect,gfx);
			}
			// The style override table is a shallow clone. The stored values are colors, floats,
			// bools, enums and strings, none of which the setters mutate in place.
			gfx.Restore(gs);
			gs = gfx.Save();
			gfx.ResetTransform();
			gfx.PageUnit = System.Drawing.GraphicsUnit.Display;
          
            Pen p1 = new System.Drawing.Pen(Brushes.Blue,0);
			p1.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
			gfx.DrawRectangle(p1,dr.X,dr.Y,dr.Width,dr.Height);
			p1.Dispose();
			
            foreach (ResizeBox box in resizeBoxes)
			{
				DualRectangle boxRect = (DualRectangle) rbRectTable[box];
				Color boxColor = box.AllowUserMove?_AllowMoveDragRectangleColor:_NoMoveDragRectangleColor;
				Brush b = new System.Drawing.SolidBrush(boxColor);
				gfx.FillRectangle(b,boxRect);
				b.Dispose();
				Pen p2 = new System.Drawing.Pen(Color.Black,0);
				gfx.DrawRectangle(p2,boxRect.X,boxRect.Y,boxRect.Width,boxRect.Height);
				p2.Dispose();
			}
			
			
			gfx.Restore(gs);
		}
		public virtual void DrawSelectionBorder(System.Drawing.Graphics gfx)
		{
			DrawSelectionBorder(gfx, Rectangle,this.GetResizeBoxRectangles(gfx) );
		}
		public virtual void DrawMoveSelectionBorder(System.Drawing.Graphics gfx)
		{
            DrawSelectionBorder(gfx, MovedRectangle, this.GetOffsetResizeBoxRectangles(gfx));
		}

		public virtual System.Drawing.RectangleF GetInvalidRectangle(System.Drawing.Graphics gfx, bool selected)
		{
			return GetInvalidRectangleFor(gfx,selected,Rectangle);
		}

		public virtual System.Drawing.RectangleF GetInvalidMovedRectangle(System.Drawing.Graphics gfx, bool selected)
		{
            return GetInvalidRectangleFor(gfx, selected, MovedRectangle);
		}

		/// <summary>
		/// When selected, the area grows by half a handle on each side plus one unit, so the
		/// handles are repainted. Otherwise it grows by one unit for the right and bottom edge
		/// pixels. Without a parent it returns an empty rectangle.
		/// </summary>
		private System.Drawing.RectangleF GetInvalidRectangleFor(System.Drawing.Graphics gfx, bool selected,System.Drawing.RectangleF rect)
		{
			if (this.Parent != null)
			{
				if (selected)
				{
					DualSize d = DrawingFunctions.TransformSize(CoordinateSpace.World,CoordinateSpace.Device,new SizeF(_DragRectangleSize.Width,_DragRectangleSize.Height),gfx);
					DualSize one = DrawingFunctions.TransformSize(CoordinateSpace.World,CoordinateSpace.Device,new SizeF(1,1),gfx);
					return new RectangleF(rect.X - d.Width / 2,rect.Y - d.Height /2,rect.Width + d.Width + one.Width,rect.Height + d.Height + one.Height);
				}
				else
				{
					DualSize d = DrawingFunctions.TransformSize(CoordinateSpace.World,CoordinateSpace.Device,new SizeF(1,1),gfx);
					return new RectangleF(rect.X,rect.Y,rect.Width + d.Width,rect.Height + d.Height);
				}
			}
			return DualRectangle.Empty;
		}

		/// <summary>
		/// Clears the custom style applied to this object.
		/// </summary>
		public void ClearStyleOverrides()
		{
			this._StyleOverrides.Clear();
		}

		/// <summary>
		/// Copies the style attribute properties from the specified object.
		/// </summary>
		/// <param name="obj">DiagramObject object to copy apperance properties from.</param>
		public void CopyStylePropertiesFrom(DiagramObject obj)
		{
			this.BorderColor = obj.BorderColor;
			this.FillColor = obj.FillColor;
			this.FontName = obj.FontName;
			this.FontSize = obj.FontSize;
			this.Bold = obj.Bold;
			this.Italic = obj.Italic;
			this.Underline = obj.Underline;
			this.ForeColor = obj.ForeColor;
			this.BorderWidth = obj.BorderWidth;
			this.VerticalAlignment = obj.VerticalAlignment;
			this.HorizontalAlignment = obj.HorizontalAlignment;
		}

		/// <summary>
		/// Commits the diagram object's style overrides to the document-wide custom style.
		/// </summary>
		public virtual void CommitOverridesToStyle()
		{
			Style currentStyle = this.AppliedStyle;
			if ( _StyleOverrides.ContainsKey("border-color") )
			{
				currentStyle.BorderColor = (Color) _StyleOverrides["border-color"];
			}
			if ( _StyleOverrides.ContainsKey("fill-color") )
			{
				currentStyle.FillColor = (Color) _StyleOverrides["fill-color"];
			}
			if ( _StyleOverrides.ContainsKey("font-name"))
			{
				currentStyle.FontName = (string) _StyleOverrides["font-name"];
			}
			if ( _StyleOverrides.ContainsKey("font-size") )
			{
				currentStyle.FontSize = (float) _StyleOverrides["font-size"];
			}
			if ( _StyleOverrides.ContainsKey("font-bold"))
			{
				currentStyle.Bold = (bool) _StyleOverrides["font-bold"];
			}
			if ( _StyleOverrides.ContainsKey("font-italic"))
			{
				currentStyle.Italic = (bool) _StyleOverrides["font-italic"];
			}
			if ( _StyleOverrides.ContainsKey("font-underline") )
			{
				currentStyle.Underline = (bool) _StyleOverrides["font-underline"];
			}
			if ( _StyleOverrides.ContainsKey("fore-color"))
			{
				currentStyle.ForeColor = (Color) _StyleOverrides["fore-color"];
			}
			if ( _StyleOverrides.ContainsKey("border-width") )
			{
				currentStyle.BorderWidth = (float) _StyleOverrides["border-width"];
			}
			if ( _StyleOverrides.ContainsKey("vertical-alignment"))
			{
				currentStyle.VerticalAlignment = (StringAlignment) _StyleOverrides["vertical-alignment"];
			}
			if ( _StyleOverrides.ContainsKey("horizontal-alignment"))
			{
				currentStyle.HorizontalAlignment = (StringAlignment) _StyleOverrides["horizontal-alignment"];
			}
			_StyleOverrides.Clear();
		}
		#region Persistence

		/// <summary>
		/// The first Annotation is replaced at once by the document's own annotation, which may be
		/// null. The name is saved through the Name getter, so it can cache the annotation label or
		/// an empty string.
		/// </summary>
		public override void CommitObjectData()
		{
			Annotation label = new Annotation(ContainingDocument, this);
			label = ContainingDocument.GetAnnotation(this);
			this.AssociatedContext.SaveEntry("annotation", new ObjectReference(label, this.AssociatedContext.DocumentContext));

			// The size is written with the current culture's ToString, while the location is saved
			// as a raw float Scalar.
			this.AssociatedContext.SaveEntry("size-width", new Scalar(ScalarType.Single,this.Size.Width.ToString(),this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("size-height", new Scalar(ScalarType.Single,this.Size.Height.ToString(),this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("is-locked",this._IsLocked.ToString());
			this.AssociatedContext.SaveEntry("name", this.Name);
			this.AssociatedContext.SaveEntry("location-x",new Scalar(this._Location.X,this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("location-y",new Scalar(this._Location.Y,this.AssociatedContext.DocumentContext));
			if (this._CustomStyle != null)
			{
				this.AssociatedContext.SaveEntry("custom-style-name",new Scalar(this._CustomStyle.Name,this.AssociatedContext.DocumentContext));
			}
			SaveVersion3Styles();

			this.AssociatedContext.SaveEntry("parent", new ObjectReference((PersistableObject)this._Parent, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("can-be-selected",this._CanBeSelected.ToString());
			this.AssociatedContext.SaveEntry("allow-move",this._AllowMove.ToString());
			this.AssociatedContext.SaveEntry("interactionmap", new ObjectReference(this._InteractionMap, this.AssociatedContext.DocumentContext));
		}

		/// <summary>
		/// The overrides are written into a dictionary that is registered in the context before it
		/// is filled. Only keys that are present get saved, so an empty table saves an empty
		/// dictionary.
		/// </summary>
		private void SaveVersion3Styles()
		{
			KeyedDictionary dict = new KeyedDictionary(this.AssociatedContext.DocumentContext);
			this.AssociatedContext.SaveEntry("style-overrides",dict);
			if ( _StyleOverrides.ContainsKey("border-color") )
			{
				Color c1 = (Color) _StyleOverrides["border-color"];
				dict.SaveEntry("border-color",new Scalar(c1.ToArgb(),this.AssociatedContext.DocumentContext));
			}
			if ( _StyleOverrides.ContainsKey("fill-color") )
			{
				Color c2 = (Color) _StyleOverrides["fill-color"];
				dict.SaveEntry("fill-color",new Scalar(c2.ToArgb(),this.AssociatedContext.DocumentContext));
			}
			if ( _StyleOverrides.ContainsKey("font-name"))
			{
				dict.SaveEntry("font-name",(string) _StyleOverrides["font-name"]);
			}
			if ( _StyleOverrides.ContainsKey("font-size") )
			{
				dict.SaveEntry("font-size",new Scalar(_StyleOverrides["font-size"],this.AssociatedContext.DocumentContext));
			}
			if ( _StyleOverrides.ContainsKey("font-bold"))
			{
                dict.SaveEntry("font-bold", _StyleOverrides["font-bold"].ToString());
			}
			if ( _StyleOverrides.ContainsKey("font-italic"))
			{
                dict.SaveEntry("font-italic", _StyleOverrides["font-italic"].ToString());
			}
			if ( _StyleOverrides.ContainsKey("font-underline") )
			{
				dict.SaveEntry("font-underline",_StyleOverrides["font-underline"].ToString());
			}
			if ( _StyleOverrides.ContainsKey("fore-color"))
			{
				Color c3 = (Color) _StyleOverrides["fore-color"];
				dict.SaveEntry("fore-color",new Scalar(c3.ToArgb(),this.AssociatedContext.DocumentContext));
			}
			// The border width is snapped to the set {-1, 1, 2, 3, 4, 5}. Negative values become
			// -1, 0 and 0.5 become 1, and other values are floored. Anything still outside the set
			// becomes 1. For example, 2.7 saves as 2, 7.2 floors to 7 and saves as 1, and 0.3
			// floors to 0 and saves as 1.
			if ( _StyleOverrides.ContainsKey("border-width") )
			{
				float f1 = (float) _StyleOverrides["border-width"];
				float pw;
				if ( f1 < 0 )
				{
					pw = -1;
				}
				else if ( f1 == 0 )
				{
					pw = 1;
				}
				else if ( f1 == 0.5f )
				{
					pw = 1;
				}
				else
				{
					pw = (float) Math.Floor(f1);
				}
				if ( pw != -1 && pw != 1 && pw != 2 && pw != 3 && pw != 4 && pw != 5 )
				{
					pw = 1;
				}
				dict.SaveEntry("border-width",new Scalar(pw,this.AssociatedContext.DocumentContext));
			}
			if ( _StyleOverrides.ContainsKey("vertical-alignment"))
			{
				dict.SaveEntry("vertical-alignment",AlignmentFunctions.GetString( (StringAlignment) _StyleOverrides["vertical-alignment"]));
			}
			if ( _StyleOverrides.ContainsKey("horizontal-alignment"))
			{
				dict.SaveEntry("horizontal-alignment",AlignmentFunctions.GetString( (StringAlignment) _StyleOverrides["horizontal-alignment"]));
			}
		}

		/// <summary>
		/// The stored values replace matching keys in the current override table. Keys absent from
		/// the file are left untouched, not cleared. The "style-overrides" entry must exist,
		/// because it is used without a null check.
		/// </summary>
		private void LoadVersion3Styles()
		{
			KeyedDictionary dict = (KeyedDictionary) this.AssociatedContext.GetEntry("style-overrides");
			if ( dict.ContainsKey("border-color") )
			{
				Color color = Color.FromArgb((int) ((Scalar) dict.GetEntry("border-color")).Value);
				// A stored ARGB equal to 0xFFFFFF, which is white with zero alpha, is read back as
				// Color.Transparent. Fore color gets no such mapping.
				if ( color.ToArgb() == _TRANSPARENT_ARGB )
				{
					color = Color.Transparent;
				}
				_StyleOverrides["border-color"] = color;
			}
			if ( dict.ContainsKey("fill-color") )
			{
				Color color = Color.FromArgb((int) ((Scalar) dict.GetEntry("fill-color")).Value);
				if ( color.ToArgb() == _TRANSPARENT_ARGB )
				{
					color = Color.Transparent;
				}
				_StyleOverrides["fill-color"] = color;
			}
			if ( dict.ContainsKey("font-name"))
			{
				_StyleOverrides["font-name"] = (string) ((Scalar) dict.GetEntry("font-name")).Value;
			}
			if ( dict.ContainsKey("font-size") )
			{
				_StyleOverrides["font-size"] = (float) ((Scalar) dict.GetEntry("font-size")).Value;
			}
			if ( dict.ContainsKey("font-bold"))
			{
                _StyleOverrides["font-bold"] = bool.Parse(((Scalar)dict.GetEntry("font-bold")).Value.ToString());
			}
			if ( dict.ContainsKey("font-italic"))
			{
                _StyleOverrides["font-italic"] = bool.Parse(((Scalar)dict.GetEntry("font-italic")).Value.ToString());
			}
			if ( dict.ContainsKey("font-underline") )
			{
                _StyleOverrides["font-underline"] = bool.Parse(((Scalar)dict.GetEntry("font-underline")).Value.ToString());
			}
			if ( dict.ContainsKey("fore-color"))
			{
				_StyleOverrides["fore-color"] = Color.FromArgb((int) ((Scalar) dict.GetEntry("fore-color")).Value);
			}
			if ( dict.ContainsKey("border-width") )
			{
				_StyleOverrides["border-width"] = (float) ((Scalar) dict.GetEntry("border-width")).Value;
			}
			if ( dict.ContainsKey("vertical-alignment"))
			{
				_StyleOverrides["vertical-alignment"] = AlignmentFunctions.GetStringAlignment((string) ((Scalar) dict.GetEntry("vertical-alignment")).Value);
			}
			if ( dict.ContainsKey("horizontal-alignment"))
			{
				_StyleOverrides["horizontal-alignment"] = AlignmentFunctions.GetStringAlignment((string) ((Scalar) dict.GetEntry("horizontal-alignment")).Value);
			}
		}

		/// <summary>
		/// Version 2 files hold every style value. Each value becomes an override only when it
		/// differs from the template's default style for this type name. The custom style is not
		/// consulted. Every entry must be present, or the casts fail.
		/// </summary>
		private void LoadVersion2Styles()
		{
			Color borderColor = Color.FromArgb((int) ((Scalar) this.AssociatedContext.GetEntry("border-color")).Value);
			if ( borderColor.ToArgb() == _TRANSPARENT_ARGB )
			{
				borderColor = Color.Transparent;
			}
			Color fillColor = Color.FromArgb((int) ((Scalar) this.AssociatedContext.GetEntry("fill-color")).Value);
			if ( fillColor.ToArgb() == _TRANSPARENT_ARGB )
			{
				fillColor = Color.Transparent;
			}
			string fontName = (string) ((Scalar) this.AssociatedContext.GetEntry("font-name")).Value;
			float fontSize = (float) ((Scalar) this.AssociatedContext.GetEntry("font-size")).Value;
            bool bold = bool.Parse(((Scalar)this.AssociatedContext.GetEntry("font-bold")).Value.ToString());
            bool italic = bool.Parse(((Scalar)this.AssociatedContext.GetEntry("font-italic")).Value.ToString());
            bool underline = bool.Parse(((Scalar)this.AssociatedContext.GetEntry("font-underline")).Value.ToString());
			Color foreColor = Color.FromArgb((int) ((Scalar) this.AssociatedContext.GetEntry("fore-color")).Value);
			float borderWidth = (float) ((Scalar) this.AssociatedContext.GetEntry("border-width")).Value;
			StringAlignment vAlign = AlignmentFunctions.GetStringAlignment((string) ((Scalar) this.AssociatedContext.GetEntry("vertical-alignment")).Value);
			StringAlignment hAlign = AlignmentFunctions.GetStringAlignment((string) ((Scalar) this.AssociatedContext.GetEntry("horizontal-alignment")).Value);

			PersistableDocument doc = this.AssociatedContext.DocumentContext.DocumentTemplate;
			Style defStyle = doc.GetDefaultStyle(this.TypeName);

			if ( defStyle.BorderColor.ToArgb() != borderColor.ToArgb() )
			{
				_StyleOverrides["border-color"] = borderColor;
			}
			if ( defStyle.FillColor.ToArgb() != fillColor.ToArgb() )
			{
				_StyleOverrides["fill-color"] = fillColor;
			}
			if ( !defStyle.FontName.Equals(fontName) )
			{
				_StyleOverrides["font-name"] = fontName;
			}
			if ( defStyle.FontSize != fontSize )
			{
				_StyleOverrides["font-size"] = fontSize;
			}
			if ( defStyle.Bold != bold )
			{
				_StyleOverrides["font-bold"] = bold;
			}
			if ( defStyle.Italic != italic )
			{
				_StyleOverrides["font-italic"] = italic;
			}
			if ( defStyle.Underline != underline )
			{
				_StyleOverrides["font-underline"] = underline;
			}
			if ( defStyle.ForeColor.ToArgb() != foreColor.ToArgb() )
			{
				_StyleOverrides["fore-color"] = foreColor;
			}
			if ( defStyle.BorderWidth != borderWidth )
			{
				_StyleOverrides["border-width"] = borderWidth;
			}
			if ( defStyle.VerticalAlignment != vAlign )
			{
				_StyleOverrides["vertical-alignment"] = vAlign;
			}
			if ( defStyle.HorizontalAlignment != hAlign )
			{
				_StyleOverrides["horizontal-alignment"] = hAlign;
			}
		}


		/// <summary>
		/// This reads in a fixed order. Location first, then styles, which depend on the document
		/// major version, then resize boxes, parent and links. After that it builds a fresh
		/// interaction map. The FinishedLoading handler is hooked first, so link conversion runs
		/// only once all referenced objects have loaded.
		/// </summary>
		public override void LoadObjectData()
		{
			ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);
			this._Location.X = (float) ((Scalar) this.AssociatedContext.GetEntry("location-x")).Value;
			this._Location.Y = (float) ((Scalar) this.AssociatedContext.GetEntry("location-y")).Value;

			// The object is saved under "custom-style-name" but loaded from "custom-style". A
			// missing entry leaves the custom style null.
			ObjectReference customStyle = (ObjectReference) this.AssociatedContext.GetEntry("custom-style");
			this._CustomStyle = (Style) ((customStyle == null)?null:customStyle.ReferredObject);
			// Files older than major version 3 store full style values rather than overrides, and
			// they carry no name. A null name makes the Name getter fall back to the annotation
			// label.
			if ( this.AssociatedContext.DocumentContext.DocumentVersion.Major < 3 )
			{
				LoadVersion2Styles();
				this._Name = null;
			}
			else
			{
				LoadVersion3Styles();
				if ( this.AssociatedContext.ContainsKey("name") )
				{
					this._Name = (string) ((Scalar) this.AssociatedContext.GetEntry("name")).Value;
				}
				else
				{
					this._Name = null;
				}
			}
			
			OrderedList resizeBoxList = (OrderedList) this.AssociatedContext.GetEntry("resize-boxes"); 
			foreach ( ObjectReference objRef in resizeBoxList.Entries )
			{
				this.AddResizeBox((ResizeBox) objRef.ReferredObject);
			}
			
			// An older "containing-diagram" entry takes precedence over "parent".
			ObjectReference containingDiagram = (ObjectReference) this.AssociatedContext.GetEntry("containing-diagram");
			if ( containingDiagram != null )
			{
                this._Parent = (IDiagramObjectContainer)containingDiagram.ReferredObject;
			}
			else
			{
                this._Parent = (IDiagramObjectContainer)((ObjectReference)this.AssociatedContext.GetEntry("parent")).ReferredObject;
			}
			Scalar canBeSelected = (Scalar) this.AssociatedContext.GetEntry("can-be-selected");
			if ( canBeSelected != null )
			{
				this._CanBeSelected = bool.Parse(canBeSelected.Value.ToString());
			}
			Scalar allowMove = (Scalar) this.AssociatedContext.GetEntry("allow-move");
			if ( allowMove != null )
			{
				this._AllowMove = bool.Parse(allowMove.Value.ToString());
			}
			// The selection and move flags are written back into the context right after loading.
			// This way, entries that were absent in older files now hold the default true values.
			this.AssociatedContext.SaveEntry("can-be-selected",this._CanBeSelected.ToString());
			this.AssociatedContext.SaveEntry("allow-move",this._AllowMove.ToString());
			
			OrderedList links = (OrderedList) this.AssociatedContext.GetEntry("links");
			foreach(ObjectReference obj in links.Entries)
			{
				Link l = (Link) obj.ReferredObject;
				this._Links.Add(l);
				l.FirstTargetChanged+=new EventHandler(Link_FirstTargetChanged);
			}
			ContainingDocument.CustomStylesRemoved += new StyleEventHandler(ContainingDocument_CustomStylesRemoved);
			_InteractionMap = new InteractionTreeMap(ContainingDocument);

			// Every object except a ReferenceDiagramObject gets an OnClick node at index 0. The
			// link conversion in ContainingDocument_FinishedLoading depends on this node.
			if ( !(this is Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject))
			{
				InteractionEvent oclick = new InteractionEvent(ContainingDocument);
				oclick.EventType = InteractionEventType.OnClick;
				this.InteractionMap.AddNode(null,this.InteractionMap.Tree,0,oclick);
			}

			// Only these three types get mouse-over and mouse-out nodes, at indices 1 and 2, after
			// OnClick.
			if ( this is Objects.ImageBox || this is Objects.RectangleObject || this is Objects.RichTextPanel )
			{
				InteractionEvent omouseover = new InteractionEvent(ContainingDocument);
				omouseover.EventType = InteractionEventType.OnMouseOver;
				this.InteractionMap.AddNode(null,this.InteractionMap.Tree,1,omouseover);

				InteractionEvent omouseout = new InteractionEvent(ContainingDocument);
				omouseout.EventType = InteractionEventType.OnMouseOut;
				this.InteractionMap.AddNode(null,this.InteractionMap.Tree,2,omouseout);
			}
 		}

        /// <summary>
        /// Runs once after the whole document has loaded, so that links, targets and the
        /// interaction map built in LoadObjectData all exist. It unsubscribes first so that it
        /// never runs twice for the same object. It converts the first link's targets into OnClick
        /// cases and actions.
        /// </summary>
        private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
        {
            ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
            //Convert v2.00 link implementation to v3.00 one!

            Link l = this.GetEditingLink();
            if (l != null)
            {
                // The return value is ignored. Only the node lookup on the next line drives the
                // conversion.
                this.InteractionMap.GetEvent(InteractionEventType.OnClick);
                Node n = this.InteractionMap.GetEventNode(InteractionEventType.OnClick);
                // With no OnClick node, as for a ReferenceDiagramObject, which never gets one in
                // LoadObjectData, the old link is left unconverted.
                if (n == null)
                {
                    //No onclick event set.
                    return;
                }
                Target[] targs = l.Targets;
                foreach (Target t in targs)
                {
                    InteractionCase c = new InteractionCase(ContainingDocument);
                    // An empty target text falls back to the description "Case", so every
                    // converted case stays labelled.
                    c.Description = t.Text.Length > 0 ? t.Text : "Case";


                    // Each case is appended after the existing children. Inserting at 0 would
                    // reverse the order of the targets.
                    int index = 0;
                    if (!n.IsLeafNode)
                    {
                        index = n.Children.Length;
                    }
                    Node childNode = this.InteractionMap.AddNode(null, n, index, c);

                    // A target with none of the window flags navigates in the current window.
                    if (!t.NewWindow && !t.RedirectMainWindow && !t.CloseWindow)
                    {
                        InteractionLinkCurrentAction current2 = new InteractionLinkCurrentAction(ContainingDocument);
                        current2.Target.TargetIsPage = t.TargetIsPage;
                        if (t.TargetIsPage)
                        {
                            current2.Target.TargetPage = t.TargetPage;
                        }
                        else
                        {
                            current2.Target.Hyperlink = t.Hyperlink;
                        }
                        this.InteractionMap.AddNode(null, childNode, 0, current2);
                    }
                    else if (t.CloseWindow && t.RedirectMainWindow)
                    {
                        InteractionLinkParentAction parent2 = new InteractionLinkParentAction(ContainingDocument);
                        parent2.Target.TargetIsPage = t.TargetIsPage;
                        if (t.TargetIsPage)
                        {
                            parent2.Target.TargetPage = t.TargetPage;
                        }
                        else
                        {
                            parent2.Target.Hyperlink = t.Hyperlink;
                        }
                        this.InteractionMap.AddNode(null, childNode, 0, parent2);
                    }
                    else if (t.NewWindow)
                    {
                        InteractionLinkPopupAction popup2 = new InteractionLinkPopupAction(ContainingDocument);
                        popup2.Target.TargetIsPage = t.TargetIsPage;
                        if (t.TargetIsPage)
                        {
                            popup2.Target.TargetPage = t.TargetPage;
                        }
                        else
                        {
                            popup2.Target.Hyperlink = t.Hyperlink;
                        }
                        popup2.Popup.PopupCenterWindow = t.PopupCenterWindow;
                        popup2.Popup.PopupHeight = t.PopupHeight;
                        popup2.Popup.PopupIsResizable = t.PopupIsResizable;
                        popup2.Popup.PopupLeft = t.PopupLeft;
                        popup2.Popup.PopupShowDirectories = t.PopupShowDirectories;
                        popup2.Popup.PopupShowLocation = t.PopupShowLocation;
                        popup2.Popup.PopupShowMenubar = t.PopupShowMenubar;
                        popup2.Popup.PopupShowScrollbars = t.PopupShowScrollbars;
                        popup2.Popup.PopupShowStatus = t.PopupShowStatus;
                        popup2.Popup.PopupShowToolbar = t.PopupShowToolbar;
                        popup2.Popup.PopupTop = t.PopupTop;
                        popup2.Popup.PopupWidth = t.PopupWidth;
                        this.InteractionMap.AddNode(null, childNode, 0, popup2);
                    }

                    // This is checked on its own, after the navigation action. A closing target
                    // therefore gets a close action appended after the navigation action it may
                    // already have, so the navigation runs first.
                    if (t.CloseWindow)
                    {
                        InteractionCloseCurrentAction close2 = new InteractionCloseCurrentAction(ContainingDocument);
                        int ind = 0;
                        if (!childNode.IsLeafNode)
                        {
                            ind = childNode.Children.Length;
                        }
                        this.InteractionMap.AddNode(null, childNode, ind, close2);
                    }
                }
            }
        }

		/// <summary>
		/// Determines if an object has any associated links.
		/// </summary>
		/// <returns>True if there is at least one link associated with this object, otherwise false.</returns>
		public bool HasLinks(bool checkTargets)
		{
			// Only the first link counts. With checkTargets, true means that link has at least one
			// target.
			if ( _Links.Count == 0 )
			{
				return false;
			}
			if ( checkTargets )
			{
				Link l = (Link) _Links[0];
				if ( l.Targets.Length > 0 )
				{
					return true;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the link to edit for v2.00 link compatability.
		/// </summary>
		/// <returns>The link to edit.</returns>
		/// <remarks>Only for v2.00 compatability.</remarks>
		public Link GetEditingLink()
		{
			if ( this.HasLinks(false) )
			{
				return (Link) _Links[0];
			}
			return null;
		}
	
		/// <summary>
		/// Adds a new link to the current diagram object.
		/// </summary>
		/// <returns>The new link object.</returns>
		/// <remarks>Only for v2.00 compatibility.</remarks>
		public Link AddLink()
		{
			Link l = new Link(ContainingDocument,this);
			return AddLink(l);
		}

		/// <summary>
		/// Subscribes to the link, so a change in its first target is raised as this object's
		/// FirstTargetChanged.
		/// </summary>
		public Link AddLink(Link l)
		{
			this._Links.Add(l);
			l.FirstTargetChanged += new EventHandler(Link_FirstTargetChanged);
			this.OnFirstTargetChanged(EventArgs.Empty);
			return l;
		}

		/// <summary>
		/// Removes an existing link and creates a blank new link.
		/// </summary>
		/// <remarks>Only for v2.00 compatibility.</remarks>
		public void RemoveLink()
		{
			this._Links.Clear();
			this.OnFirstTargetChanged(EventArgs.Empty);
		}

		private void Link_FirstTargetChanged(object sender, EventArgs e)
		{
			OnFirstTargetChanged(e);
		}

		/// <summary>
		/// If the removed style is the one in use, the object falls back to the default style.
		/// </summary>
		private void ContainingDocument_CustomStylesRemoved(object sender, StyleEventArgs e)
		{
			if ( CustomStyleApplied && e.Style == CustomStyle )
			{
				this.CustomStyle = null;
			}
		}
        #endregion
    }
}
