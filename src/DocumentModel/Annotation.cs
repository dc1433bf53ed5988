/*
 * Keeps string values for the properties of an annotated object's property key, and saves and
 * loads them through the persistence context. Values are keyed by PropertyName objects that are
 * resolved through EffectivePropertyKey, which is looked up from the annotated object's
 * PropertyIdentifier, so the annotated object must be set before values are read or written.
 * Setting a value checks the name and data type, then raises Changed. Committing also writes the
 * values as two Guid-keyed maps (id to value, id to name text), and Copy rebuilds the values
 * against the property key of the target object.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class Annotation : PersistableObject 
	{
		#region Events

		public event EventHandler Changed;

		private void OnChanged(EventArgs e) 
		{
			// Checking for null first means raising the event does nothing when no handler is
			// attached, rather than throwing.
			if (Changed != null) {Changed(this, e);}
		}

		#endregion

		#region Variables
		private string _Name= "";
		private string _Label = "?";

		//this collection is of PropertyName's keyed to string values
		private Hashtable _Values = new Hashtable();
		private PersistableObject _AnnotatedObject;
		/// <summary>
		/// This is written on commit: it becomes "DiagramObject" when the annotated object is a
		/// DiagramObject, and otherwise keeps whatever the setter assigned.
		/// </summary>
		private string _AnnotationFieldSetType;

		//these are for fixing up the DocumentPropertyKey objects that reference this
		//one (or vice versa)
		private SortedList _PropertyNameIdToNameText;
		/// <summary>
		/// Both lists are keyed by PropertyNameId. LoadObjectData recreates them empty, and each
		/// commit merges the current values into them, so ids saved by an earlier commit stay in
		/// the lists.
		/// </summary>
		private SortedList _PropertyNameIdToValue;
		
		/// <summary>
		/// The pattern can match an empty string, so a Match at position 0 always succeeds and
		/// covers only the leading run of spaces, letters, digits and underscores.
		/// </summary>
		private static Regex _ValidNameRegex = new Regex("[ a-zA-Z_0-9]*", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		#endregion

		#region Constructors
		/// <summary>
		/// This constructor is for a new annotation; its values start empty and are keyed through
		/// annotatedObject's property key.
		/// </summary>
		public Annotation(PersistableDocument doc,PersistableObject annotatedObject) :base(doc)
		{
			_AnnotatedObject = annotatedObject;
		}

		/// <summary>
		/// This constructor is for loading; _AnnotatedObject stays null until LoadObjectData reads
		/// it.
		/// </summary>
		public Annotation(PersistableDocument doc,System.Guid id):base(doc,id) 
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Name and label are copied directly, but values are re-keyed by name text onto the
		/// PropertyName objects of the copy's own key (taken from pObj). Names that key does not
		/// define, and empty values, are dropped.
		/// </summary>
		public virtual Annotation Copy(PersistableDocument newDoc, PersistableObject pObj)
		{
			Annotation newAnnotation = CopyToDocument(newDoc) as Annotation;
			newAnnotation._AnnotatedObject = pObj;
			newAnnotation._Name = _Name;
			newAnnotation._Label = _Label;
			// The copy gets a fresh table so that it never shares value storage with this
			// annotation.
			newAnnotation._Values = new Hashtable();
			DocumentPropertyKey pk = newAnnotation.EffectivePropertyKey;
			if(pk!=null) 
			{
				foreach(PropertyName pn in _Values.Keys)
				{
					if(pk.IsPropertyDefined(pn.Name))
					{
						PropertyName newPn = pk.GetPropertyName(pn.Name);
						// The value is read through this annotation's own key, so a name this key
						// lacks yields "" and is skipped by the length test.
						string propValue = GetPropertyValue(pn.Name);
						if(propValue.Length>0) 
						{
							newAnnotation._Values[newPn] = propValue;
						}
					}
				}
			}
			return newAnnotation;
		}

		public static bool IsValidName(string newName)
		{
			Match m = _ValidNameRegex.Match(newName);
			// The name is valid only if the leading run spans the whole string. For example, "ab
			// c" matches 4 of 4 characters and is valid, while "a-b" matches only "a" (1 of 3) and
			// is not; "" gives 0 of 0 and is valid.
			if(m.Length == newName.Length) 
			{
				return true;
			}
			else 
			{
				return false;
			}
		}

		#endregion

		#region PersistableObject Members
		public override void CommitObjectData()
		{
			AssociatedContext.SaveEntry("label", _Label);
			KeyedDictionary values = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("values", values);

			// A new annotation that was never loaded has null lists, so they are created here
			// before merging.
			if(_PropertyNameIdToValue == null) 
			{
				_PropertyNameIdToValue = new SortedList();
				_PropertyNameIdToNameText = new SortedList();
			}
			foreach (PropertyName pn in _Values.Keys)
			{
				_PropertyNameIdToValue[pn.PropertyNameId] = _Values[pn];
				_PropertyNameIdToNameText[pn.PropertyNameId] = pn.Name;
			}
			KeyedDictionary pnidToValue = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("property-name-id-to-value", pnidToValue);
			foreach(Guid g in _PropertyNameIdToValue.Keys)
			{
				// Each value is stored as text under the Guid's string form.
				pnidToValue.SaveEntry(g.ToString(), _PropertyNameIdToValue[g].ToString());
			}

			KeyedDictionary pnidToNameText = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("property-name-id-to-name-text", pnidToNameText);
			foreach(Guid g in _PropertyNameIdToNameText.Keys)
			{
				pnidToNameText.SaveEntry(g.ToString(), _PropertyNameIdToNameText[g].ToString());
			}
	
			if (_AnnotatedObject is DiagramObject) 
			{
				_AnnotationFieldSetType = "DiagramObject";
			}
			AssociatedContext.SaveEntry("annotation-field-set-type", new Scalar(_AnnotationFieldSetType, AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			_PropertyNameIdToValue = new SortedList();
			_PropertyNameIdToNameText = new SortedList();
			// Only documents older than major version 3 carry a "name" entry.
			if (AssociatedContext.DocumentContext.DocumentVersion.Major < 3) 
			{
				_Name = ((Scalar)AssociatedContext.GetEntry("name")).Value.ToString(); //temporary backward compatibility
			}
			_Label = ((Scalar)AssociatedContext.GetEntry("label")).Value.ToString();
			_AnnotatedObject = ((ObjectReference)AssociatedContext.GetEntry("annotated-object")).ReferredObject;
			KeyedDictionary values = (KeyedDictionary)AssociatedContext.GetEntry("values");
			// Each key is an ObjectReference to a PropertyName, and each value is a Scalar holding
			// the string.
			foreach (Keyable key in values.Keys)
			{
				_Values[(PropertyName)((ObjectReference)key).ReferredObject] = (string)((Scalar)values.GetEntry(key)).Value; //this second type disambiguates the case and disallows automatic conversion
			}
		}
		#endregion

		#region Public Properties
		public string AnnotationFieldSetType
		{
			set
			{
				_AnnotationFieldSetType = value;
			}
		}

		/// <summary>
		/// Old name of the annotation
		/// </summary>
		public string NameOld
		{
			get{return _Name; }
			set{_Name = value;}
		}
	
		/// <summary>
		/// Old label of the annotation
		/// </summary>
		public string LabelOld
		{
			get{return _Label; }
			set{_Label = value;}
		}
		#endregion

		#region PersistableObject Members
		public override string TypeName 
		{
			get { return "Quaratia:Annotation"; }
		}
		#endregion

		#region Public Properties
		public PersistableObject AnnotatedObject
		{
			get{return _AnnotatedObject;}
		}
		
		/// <summary>
		/// Returns true when no property of the effective key has a non-empty value; values stored
		/// under names outside that key are ignored.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				foreach (PropertyName pn in EffectivePropertyKey.PropertyNames)
				{
					string val = (string)_Values[pn];
					if (val != null && val.Length>0)
					{
						return false;
					}
				}
				return true;
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Throws DocumentPropertyException if the name is undefined or the value fails
		/// DocumentData.DataIsOfType. A value is stored, and Changed raised, only when both checks
		/// pass.
		/// </summary>
		public void SetPropertyValue(string propertyName, string propertyValue)
		{
			if (!EffectivePropertyKey.IsPropertyDefined(propertyName))
			{
				throw new DocumentPropertyException("You cannot add a property value for a property name that has not been defined.");
			}
			DocumentDataType dataType = EffectivePropertyKey.GetPropertyDataType(propertyName);
			if (!DocumentData.DataIsOfType(propertyValue, dataType))
			{
				throw new DocumentPropertyException("The property value is not of the proper type.");
			}
			PropertyName pn = EffectivePropertyKey.GetPropertyName(propertyName);
			_Values[pn] = propertyValue;
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// This overload works like the one above, but resolves the name and data type through the
		/// given key instead of EffectivePropertyKey.
		/// </summary>
		public void SetPropertyValue(string propertyName, string propertyValue, DocumentPropertyKey pk)
		{
			if (!pk.IsPropertyDefined(propertyName))
			{
				throw new DocumentPropertyException("You cannot add a property value for a property name that has not been defined.");
			}
			DocumentDataType dataType = pk.GetPropertyDataType(propertyName);
			if (!DocumentData.DataIsOfType(propertyValue, dataType))
			{
				throw new DocumentPropertyException("The property value is not of the proper type.");
			}
			PropertyName pn = pk.GetPropertyName(propertyName);
			_Values[pn] = propertyValue;
			OnChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Never returns null: an undefined name, missing storage or an absent value all give "".
		/// </summary>
		public string GetPropertyValue(string propertyName)
		{
			if (!EffectivePropertyKey.IsPropertyDefined(propertyName))
			{
				return "";
			}
			if (_Values != null) 
			{
				PropertyName pn = EffectivePropertyKey.GetPropertyName(propertyName);
				string s = (string)_Values[pn];
				s = (s==null)?"":s;
				return s;
			}
			else 
			{
				return "";
			}
		}
		#endregion

		#region Properties
		public DocumentPropertyKey EffectivePropertyKey
		{
			get
			{
				// The key is looked up again on every access; if _AnnotatedObject is null this
				// throws NullReferenceException.
				return ContainingDocument.GetPropertyKey(this._AnnotatedObject.PropertyIdentifier);//this identifier identifies it uniquely.
			}
		}
		#endregion
	}
}
