/*
 * Holds the document-wide state of a diagram document: its name, measurement units, per-type
 * default styles, named custom styles, annotations keyed by object and property keys keyed by
 * identifier. Each change to that state raises a matching event through a protected virtual On
 * method that derived classes can override. A new document gets built-in default styles and
 * annotates itself. A document restored from a file is built with the Guid constructor, fills its
 * tables in LoadObjectData, and must then call FinishLoad, which succeeds only once.
 * ConvertFor35Stage1 builds the two annotation field sets and the stylesheet that CommitObjectData
 * writes out.
 */
#region Using

using System;
using System.Drawing;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Saveable = Quaratia.Legacy.Version3_1.DocumentModel.Saving.Saveable;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for PersistableDocument.
	/// </summary>
	internal abstract class PersistableDocument : PersistableObject
	{
		private string _Name;
		/// <summary>
		/// True only for documents made by the Guid constructor, until FinishLoad clears it; the
		/// other constructors leave it false.
		/// </summary>
		private bool _Loading;

		public event EventHandler NameChanged;
		public event EventHandler FinishedLoading;
		public event AnnotationEventHandler AnnotationAdded;
		public event AnnotationEventHandler AnnotationRemoved;
		public event MeasurementUnitsChangedEventHandler MeasurementUnitsChanged;
		public event StyleEventHandler CustomStylesAdded;
		public event StyleEventHandler CustomStylesRemoved;

		protected virtual void OnNameChanged(EventArgs e)
		{
			if(NameChanged != null)
				NameChanged(this, e);
		}

		protected virtual void OnFinishedLoading(EventArgs e)
		{
			if(FinishedLoading != null)
				FinishedLoading(this, e);
		}

		protected virtual void OnAnnotationAdded(AnnotationEventArgs e)
		{
			if(AnnotationAdded != null)
				AnnotationAdded(this, e);
		}

		protected virtual void OnAnnotationRemoved(AnnotationEventArgs e)
		{
			if(AnnotationRemoved != null)
				AnnotationRemoved(this, e);
		}

		protected virtual void OnMeasurementUnitsChanged(MeasurementUnitsChangedEventArgs e)
		{
			if(MeasurementUnitsChanged != null)
				MeasurementUnitsChanged(this, e);
		}

		protected virtual void OnCustomStylesAdded(StyleEventArgs e)
		{
			if(CustomStylesAdded != null)
				CustomStylesAdded(this, e);
		}

		protected virtual void OnCustomStylesRemoved(StyleEventArgs e)
		{
			if(CustomStylesRemoved != null)
				CustomStylesRemoved(this, e);
		}

		/// <summary>
		/// Maps each annotated PersistableObject to its Annotation, so lookups depend on the
		/// object's own hashing and equality.
		/// </summary>
		private Hashtable _Annotations = new Hashtable();
		/// <summary>
		/// Maps a property identifier string to its DocumentPropertyKey; GetPropertyKey adds
		/// entries on demand.
		/// </summary>
		private Hashtable _PropertyKeyHash = new Hashtable();
		/// <summary>
		/// New documents start in pixels, but LoadObjectData falls back to inches when the file
		/// stores no units.
		/// </summary>
		private DiagramUnits _MeasurementUnits = DiagramUnits.Pixels;
		/// <summary>
		/// Keyed by a diagram object's type name, as read back by GetDefaultStyle(DiagramObject).
		/// </summary>
		private Hashtable _DefaultStyles = new Hashtable();
		private Hashtable _CustomStyles = new Hashtable();

		/// <summary>
		/// Loading path: no built-in default styles and no self-annotation are created here,
		/// because LoadObjectData fills the tables from the file.
		/// </summary>
		protected PersistableDocument(Guid id) : base(null, id)
		{
			_Loading = true;
		}

		protected PersistableDocument() : this(true)
		{
		}

		/// <summary>
		/// With init false the document has no default styles, is not annotated and is not in the
		/// loading state.
		/// </summary>
		protected PersistableDocument(bool init) : base(null)
		{
			if(init)
			{
				InitDefaultStyles();
				// The document annotates itself, so IsAnnotated(this) is true for every document
				// built with init set.
				Annotate(this);
			}
		}

		/// <summary>
		/// Every Style is bound to this document through its constructor; CopyStyles rebinds copies
		/// to another document.
		/// </summary>
		private void InitDefaultStyles()
		{
			Style s;

			s = new Style(this);
			s.HorizontalAlignment = StringAlignment.Near;
			s.VerticalAlignment = StringAlignment.Center;
			_DefaultStyles["Quaratia:DiagramObject:Checkbox"] = s;

			s = new Style(this);
			s.FillColor = Color.White;
			s.HorizontalAlignment = StringAlignment.Near;
			s.VerticalAlignment = StringAlignment.Near;
			_DefaultStyles["Quaratia:DiagramObject:TextBox"] = s;

			s = new Style(this);
			s.HorizontalAlignment = StringAlignment.Center;
			s.VerticalAlignment = StringAlignment.Center;
			_DefaultStyles["Quaratia:DiagramObject:Button"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ListBox"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ComboBox"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ImageBox"] = s;

			s = new Style(this);
			s.HorizontalAlignment = StringAlignment.Near;
			s.VerticalAlignment = StringAlignment.Center;
			_DefaultStyles["Quaratia:DiagramObject:RadioButton"] = s;

			s = new Style(this);
			s.VerticalAlignment = StringAlignment.Near;
			_DefaultStyles["Quaratia:DiagramObject:RichTextPanel"] = s;

			s = new Style(this);
			s.ForeColor = Color.Blue;
			s.Underline = true;
			_DefaultStyles["Quaratia:DiagramObject:Hyperlink"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:TextArea"] = s;

			s = new Style(this);
			s.BorderColor = Color.Black;
			s.BorderWidth = 1.0F;
			s.FillColor = Color.White;
			_DefaultStyles["Quaratia:DiagramObject:Rectangle"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:Reference"] = s;

			s = new Style(this);
			s.BorderColor = Color.Black;
			s.BorderWidth = 1.0F;
			_DefaultStyles["Quaratia:DiagramObject:Table"] = s;

			s = new Style(this);
			s.FillColor = Color.White;
			s.VerticalAlignment = StringAlignment.Near;
			_DefaultStyles["Quaratia:DiagramObject:TableCell"] = s;

			s = new Style(this);
			s.BorderWidth = 1.0F;
			s.BorderColor = Color.Black;
			_DefaultStyles["Quaratia:DiagramObject:HorizontalLine"] = s;

			s = new Style(this);
			s.BorderWidth = 1.0F;
			s.BorderColor = Color.Black;
			_DefaultStyles["Quaratia:DiagramObject:VerticalLine"] = s;

			s = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ReferenceDiagramObject"] = s;
		}

		/// <summary>
		/// Returns null for a type name with no entry, since the Hashtable indexer yields null for
		/// a missing key.
		/// </summary>
		public Style GetDefaultStyle(string typeName)
		{
			return (Style) _DefaultStyles[typeName];
		}

		public Style GetDefaultStyle(DiagramObject obj)
		{
			return GetDefaultStyle(obj.TypeName);
		}

		public Style GetCustomStyle(string styleName)
		{
			return (Style) _CustomStyles[styleName];
		}

		/// <summary>
		/// Builds a new array on each call, so changing the array does not change the document; the
		/// order follows the Hashtable and is not fixed.
		/// </summary>
		public Style[] CustomStyles
		{
			get
			{
				ArrayList styles = new ArrayList(_CustomStyles.Values);
				return (Style[]) styles.ToArray(typeof(Style));
			}
		}
		
		public Style[] DefaultStyles
		{
			get
			{
				ArrayList styles = new ArrayList(_DefaultStyles.Values);
				return (Style[]) styles.ToArray(typeof(Style));
			}
		}

		/// <summary>
		/// Only duplicates are rejected; any name not yet in the table, the empty string included,
		/// is accepted with an empty reason.
		/// </summary>
		public bool IsValidCustomStyleName(string name, out string reason)
		{
			if(_CustomStyles.ContainsKey(name))
			{
				reason = "That style name has already been used.";
				return false;
			}
			else
			{
				reason = "";
				return true;
			}
		}

		/// <summary>
		/// The name is set on the style before insertion; Hashtable.Add throws on a name already
		/// present, so IsValidCustomStyleName is the check to run first.
		/// </summary>
		public void AddCustomStyle(string styleName, Style s)
		{
			s.Name = styleName;
			_CustomStyles.Add(styleName, s);
			OnCustomStylesAdded(new StyleEventArgs(s));
		}

		/// <summary>
		/// For an unknown name nothing is removed, yet the removed event still fires, carrying a
		/// null style.
		/// </summary>
		public void RemoveCustomStyle(string styleName)
		{
			Style removedStyle = (Style) _CustomStyles[styleName];
			_CustomStyles.Remove(styleName);
			OnCustomStylesRemoved(new StyleEventArgs(removedStyle));
		}

		public string[] CustomStyleNames
		{
			get
			{
				string[] styleNames = new string[_CustomStyles.Count];

				int i = 0;
				// Fills the array in the Hashtable's enumeration order, which need not match
				// insertion order.
				foreach(string name in _CustomStyles.Keys)
				{
					styleNames[i++] = name;
				}

				return styleNames;
			}
		}

		public virtual string Name
		{
			get { return _Name; }
			set
			{
				// Raises NameChanged on any real change and on every set while the name is still
				// null, including setting it to null again.
				if(_Name == null || !_Name.Equals(value))
				{
					_Name = value;
					OnNameChanged(EventArgs.Empty);
				}
			}
		}

		public DiagramUnits MeasurementUnits
		{
			get
			{
				return _MeasurementUnits;
			}
			set
			{
				// Raises the event even when the new value equals the old one; handlers receive
				// the previous units.
				DiagramUnits oldValue = _MeasurementUnits;
				_MeasurementUnits = value;
				OnMeasurementUnitsChanged(new MeasurementUnitsChangedEventArgs(oldValue));
			}
		}

		public bool Loading { get { return _Loading; } }
		public void FinishLoad()
		{
			if(_Loading)
			{
				_Loading = false;
				// Resets the rich text panel default to top alignment after every load, overriding
				// whatever the file stored for that type.
				Style s = (Style) _DefaultStyles["Quaratia:DiagramObject:RichTextPanel"];
				s.VerticalAlignment = StringAlignment.Near;
				OnFinishedLoading(EventArgs.Empty);
			}
			else
				throw new Exception("FinishLoad called on a Document that is not loading");
		}

		/// <summary>
		/// Idempotent: an object already annotated keeps its existing Annotation and no event
		/// fires.
		/// </summary>
		public Annotation Annotate(PersistableObject pObj)
		{
			if(IsAnnotated(pObj))
				return GetAnnotation(pObj);

			Annotation ann = new Annotation(this, pObj);
			AddAnnotation(pObj, ann);
			return ann;
		}

		public void AddAnnotation(PersistableObject pObj, Annotation ann)
		{
			// The indexer replaces any earlier annotation for the object, and AnnotationAdded
			// fires in both cases.
			_Annotations[pObj] = ann;
			OnAnnotationAdded(new AnnotationEventArgs(pObj));
		}

		public void RemoveAnnotation(PersistableObject pObj)
		{
			// Raises AnnotationRemoved only when an entry was actually present.
			if(_Annotations.ContainsKey(pObj))
			{
				_Annotations.Remove(pObj);
				OnAnnotationRemoved(new AnnotationEventArgs(pObj));
			}
		}

		/// <summary>
		/// Keys the target already has are left untouched; missing ones are copied and bound to the
		/// target document.
		/// </summary>
		public void CopyPropertyKeys(PersistableDocument newDoc)
		{
			foreach(string propertyIdentifier in _PropertyKeyHash.Keys)
			{
				DocumentPropertyKey dpk = (DocumentPropertyKey) _PropertyKeyHash[propertyIdentifier];
				if(!newDoc._PropertyKeyHash.Contains(propertyIdentifier))
				{
					newDoc._PropertyKeyHash.Add(propertyIdentifier, dpk.Copy(newDoc));
				}
			}
		}

		/// <summary>
		/// Overwrites target entries with the same key and leaves the target's other styles in
		/// place, so the result is a merge of the two tables.
		/// </summary>
		public void CopyStyles(PersistableDocument newDoc)
		{
			foreach(string defaultStyleKey in _DefaultStyles.Keys)
			{
				newDoc._DefaultStyles[defaultStyleKey] = ((Style) _DefaultStyles[defaultStyleKey]).Copy(newDoc);
			}

			foreach(string customStyleKey in _CustomStyles.Keys)
			{
				newDoc._CustomStyles[customStyleKey] = ((Style) _CustomStyles[customStyleKey]).Copy(newDoc);
			}
		}

		public bool IsAnnotated(PersistableObject pObj)
		{
			return _Annotations.ContainsKey(pObj);
		}

		public Annotation GetAnnotation(PersistableObject pObj)
		{
			return (Annotation) _Annotations[pObj];
		}

		/// <summary>
		/// Get-or-create: asking for an unknown identifier registers a new key, which later calls
		/// and CopyPropertyKeys then see.
		/// </summary>
		public DocumentPropertyKey GetPropertyKey(string propertyIdentifier)
		{
			if(_PropertyKeyHash.ContainsKey(propertyIdentifier))
			{
				return (DocumentPropertyKey) _PropertyKeyHash[propertyIdentifier];
			}
			else
			{
				DocumentPropertyKey dpk = new DocumentPropertyKey(this, propertyIdentifier);
				_PropertyKeyHash.Add(propertyIdentifier, dpk);
				return dpk;
			}
		}

		private AnnotationFieldSet _DiagramObjectAnnotationFieldSet;
		public AnnotationFieldSet DiagramObjectAnnotationFieldSet
		{
			get { return _DiagramObjectAnnotationFieldSet; }
		}

		private AnnotationFieldSet _PageFragmentAnnotationFieldSet;
		public AnnotationFieldSet PageFragmentAnnotationFieldSet
		{
			get { return _PageFragmentAnnotationFieldSet; }
		}

		private StyleSheet _StyleSheet;

		/// <summary>
		/// The diagram-object field set takes the key for this identifier through GetPropertyKey,
		/// which creates it when the file stored none.
		/// </summary>
		public void ConvertFor35Stage1()
		{
			// Must run before CommitObjectData, which saves references to these two field sets and
			// the stylesheet.
			_DiagramObjectAnnotationFieldSet = new AnnotationFieldSet(this);
			_DiagramObjectAnnotationFieldSet.PropertyKey = GetPropertyKey("Quaratia::DiagramObject");

			_PageFragmentAnnotationFieldSet = new AnnotationFieldSet(this);
			// The page-fragment set uses whatever key its own constructor gave it rather than one
			// from GetPropertyKey, and gains a single text property named Default.
			DocumentPropertyKey pageFragmentAnnotationPropertyKey = PageFragmentAnnotationFieldSet.PropertyKey;
			pageFragmentAnnotationPropertyKey.AddProperty("Default", DocumentDataType.Text);

			_StyleSheet = new StyleSheet(this);
			// The stylesheet receives the document's own two style tables.
			_StyleSheet.SetDefaultAndCustomStyles(_DefaultStyles, _CustomStyles);
		}

		public override void CommitObjectData()
		{
			// Saves the field sets and stylesheet as object references resolved through the
			// document context, and the units as their string form.
			AssociatedContext.SaveEntry("diagram-object-annotation-field-set", new ObjectReference(_DiagramObjectAnnotationFieldSet, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("page-fragment-annotation-field-set", new ObjectReference(_PageFragmentAnnotationFieldSet, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("stylesheet", new ObjectReference(_StyleSheet, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("measurement-units", DiagramUnitsFunctions.GetString(_MeasurementUnits));
		}

		public override void LoadObjectData()
		{
			// For file versions below 3.2, rectangle and hyperlink defaults are adjusted later,
			// once the containing document raises FinishedLoading.
			if(AssociatedContext.DocumentContext.DocumentVersion < new Version("3.2"))
				ContainingDocument.FinishedLoading += new EventHandler(ContainingDocument_FinishedLoading);

			// Each annotation entry maps an ObjectReference key to a reference to its Annotation;
			// both are resolved to live objects here.
			KeyedDictionary annotations = (KeyedDictionary) AssociatedContext.GetEntry("annotations");
			foreach(Keyable key in annotations.Keys)
			{
				ObjectReference objKey = key as ObjectReference;
				ObjectReference annReference = annotations.GetEntry(key) as ObjectReference;
				Annotation ann = (Annotation) annReference.ReferredObject;
				_Annotations[objKey.ReferredObject] = ann;
			}

			KeyedDictionary propertyKeys = (KeyedDictionary) AssociatedContext.GetEntry("property-keys");
			foreach(Keyable propKey in propertyKeys.Keys)
			{
				// Property-key identifiers are stored as scalar keys whose value is the identifier
				// string.
				string propKeyIdentifier = (string) ((Scalar)propKey).Value;
				ObjectReference propKeyReference = propertyKeys.GetEntry(propKey) as ObjectReference;
				_PropertyKeyHash[propKeyIdentifier] = propKeyReference.ReferredObject;
			}

			#region Load Styles (for old file versions)

			// Major and minor are tested separately: 3.0 and 2.0 pass, while 2.5 fails because its
			// minor part is 5.
			if(AssociatedContext.DocumentContext.DocumentVersion.Major <= 3 &&
				AssociatedContext.DocumentContext.DocumentVersion.Minor < 1)
			{
				Style s;
				s = new Style(this);
				s.BorderColor = Color.Black;
				s.BorderWidth = 1.0F;
				s.VerticalAlignment = StringAlignment.Near;
				_DefaultStyles["Quaratia:DiagramObject:Table"] = s;

				s = new Style(this);
				s.FillColor = Color.White;
				s.VerticalAlignment = StringAlignment.Near;
				_DefaultStyles["Quaratia:DiagramObject:TableCell"] = s;

				s = new Style(this);
				s.BorderWidth = 1.0F;
				s.BorderColor = Color.Black;
				_DefaultStyles["Quaratia:DiagramObject:HorizontalLine"] = s;

				s = new Style(this);
				s.BorderWidth = 1.0F;
				s.BorderColor = Color.Black;
				_DefaultStyles["Quaratia:DiagramObject:VerticalLine"] = s;
			}

			#endregion

			#region Additional Styles for 3.5

			// These five defaults are added for every loaded file; when the file's own
			// default-styles table has the same key, the loop further down replaces them, because
			// it runs later.
			Style reference = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ReferenceDiagramObject"] = reference;

			Style button = new Style(this);
			button.BorderColor = Color.Black;
			button.BorderWidth = 1.0F;
			button.HorizontalAlignment = StringAlignment.Center;
			button.FillColor = Color.White;
			_DefaultStyles["Quaratia:DiagramObject:ButtonShape"] = button;

			Style hotspot = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:ImageMapRegion"] = hotspot;

			Style inlineFrame = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:InlineFrame"] = inlineFrame;

			Style dynamicPanel = new Style(this);
			_DefaultStyles["Quaratia:DiagramObject:DynamicPanel"] = dynamicPanel;

			#endregion

			// Custom styles, stored defaults and the name are read only for files of major version
			// 3 or above; older files keep the preset defaults above and a null name.
			if(AssociatedContext.DocumentContext.DocumentVersion.Major >= 3)
			{
				KeyedDictionary customStyles =
					(KeyedDictionary) AssociatedContext.GetEntry("custom-styles");

				foreach(Keyable styleNameKey in customStyles.Keys)
				{
					Scalar nameScalar = (Scalar) styleNameKey;
					string styleName = (string) nameScalar.Value;

					ObjectReference styleReference =
						customStyles.GetEntry(nameScalar) as ObjectReference;

					// Custom styles are keyed by name, so the same name read twice leaves only the
					// last reference.
					_CustomStyles[styleName] = styleReference.ReferredObject;
				}

				KeyedDictionary defaultStyles =
					(KeyedDictionary) AssociatedContext.GetEntry("default-styles");

				foreach(Keyable elementStyleKey in defaultStyles.Keys)
				{
					Scalar elementStyleScalar = (Scalar) elementStyleKey;
					string elementStyleKeyString = (string) elementStyleScalar.Value;

					ObjectReference defaultStyleReference =
						defaultStyles.GetEntry(elementStyleScalar) as ObjectReference;

					Style defaultStyle = (Style) defaultStyleReference.ReferredObject;

					_DefaultStyles[elementStyleKeyString] = defaultStyle;

				}

				// Assigned to the field directly, so no NameChanged event fires during load.
				_Name = (string) ((Scalar) AssociatedContext.GetEntry("name")).Value;
			}

			Scalar measurementUnitsScalar = (Scalar) AssociatedContext.GetEntry("measurement-units");

			// A file without a units entry is read as inches; otherwise the stored string is
			// converted back to DiagramUnits.
			if(measurementUnitsScalar == null)
			{
				_MeasurementUnits = DiagramUnits.Inches;
			}
			else
			{
				_MeasurementUnits = DiagramUnitsFunctions.GetDiagramUnits(measurementUnitsScalar.Value.ToString());
			}
		}

		private void ContainingDocument_FinishedLoading(object sender, EventArgs e)
		{
			// Runs after loading for files below 3.2: centres rectangle text horizontally and
			// aligns hyperlinks to the top.
			Style rectangle = (Style) _DefaultStyles["Quaratia:DiagramObject:Rectangle"];
			rectangle.HorizontalAlignment = StringAlignment.Center;
			
			Style hyperlink = (Style) _DefaultStyles["Quaratia:DiagramObject:Hyperlink"];
			hyperlink.VerticalAlignment = StringAlignment.Near;

			// Removing a new delegate with the same target and method detaches the one added in
			// LoadObjectData, so the handler runs only once.
			ContainingDocument.FinishedLoading -= new EventHandler(ContainingDocument_FinishedLoading);
		}
	}
}
