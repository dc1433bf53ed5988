/*
 * Keeps two name-keyed tables of styles: default styles keyed by type name and custom styles keyed
 * by user-chosen name. Events are raised when custom styles are added or removed. Both tables are
 * saved as keyed dictionaries of object references and rebuilt from them on load, and
 * SetDefaultAndCustomStyles replaces them wholesale.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for StyleSheet.
	/// </summary>
	[QuaratiaSaveable("Quaratia:StyleSheet")]
	internal class StyleSheet : PersistableObject
	{
		private Hashtable _DefaultStyles = new Hashtable();
		private Hashtable _CustomStyles= new Hashtable();
		/// <summary>
		/// New sheets start with empty tables, since InitDefaultStyles adds nothing; the loading
		/// constructor leaves filling them to LoadObjectData.
		/// </summary>
		public StyleSheet(PersistableDocument parentDocument) : base(parentDocument)
		{
			InitDefaultStyles();
		}

        public StyleSheet(PersistableDocument doc, System.Guid id)
            : base(doc, id)
        {
		}

		#region InitDefaultStyles
		private void InitDefaultStyles()
		{
		}
		#endregion

		// Retrieval

		#region GetDefaultStyle
		public Style GetDefaultStyle(string typeName)
		{
			// Returns null when no default style is stored for the type name.
			return (Style) _DefaultStyles[typeName];
		}
		public Style GetDefaultStyle(DiagramObject obj)
		{
			return GetDefaultStyle(obj.TypeName);
		}
		#endregion

		public Style GetCustomStyle(string styleName)
		{
			return (Style) _CustomStyles[styleName];
		}

		public Style[] CustomStyles
		{
			get
			{
				// Hashtable enumeration order is unspecified, so callers should not rely on the
				// order of this array.
				ArrayList arr = new ArrayList(_CustomStyles.Values);
				return (Style[]) arr.ToArray(typeof(Style));
			}
		}

		public Style[] DefaultStyles
		{
			get
			{
				ArrayList arr = new ArrayList(_DefaultStyles.Values);
				return (Style[]) arr.ToArray(typeof(Style));
			}
		}

		/// <summary>
		/// Only checks for an existing custom style with the same name; reason is empty when the
		/// name is free.
		/// </summary>
		public bool IsValidCustomStyleName(string name, out string reason)
		{
			if (!_CustomStyles.ContainsKey(name))
			{
				reason = "";
				return true;
			}
			else
			{
				reason = "That style name has already been used.";
				return false;
			}
		}

		public void AddCustomStyle(string styleName, Style s)
		{
			// The style's own Name is set to its key. Hashtable.Add throws if the name is already
			// used, so IsValidCustomStyleName should be checked first.
			s.Name = styleName;
			_CustomStyles.Add(styleName, s);
			OnCustomStylesAdded(new StyleEventArgs(s));
		}

		public void RemoveCustomStyle(string styleName)
		{
			// For an unknown name, the lookup gives null, Remove does nothing and the event is
			// still raised with a null style.
			Style s = (Style)_CustomStyles[styleName];
			_CustomStyles.Remove(styleName);
			OnCustomStylesRemoved(new StyleEventArgs(s));
		}

		public string[] CustomStyleNames
		{
			get
			{
				string[] arr = new string[_CustomStyles.Count];
				int i =0;
				foreach(string s in _CustomStyles.Keys)
				{
					arr[i++] = s;
				}
				return arr;
			}
		}


		public override string TypeName
		{
			get
			{
				return "Quaratia:StyleSheet";
			}
		}



		public void SetDefaultAndCustomStyles(Hashtable defaultStyles, Hashtable customStyles)
		{
			Hashtable styles = new Hashtable();
			foreach (System.Collections.DictionaryEntry de in defaultStyles)
			{
				string key = (string)de.Key;
				Style s = (Style)de.Value;
				// Entries with an empty key are dropped; the rest have their style's Name set to
				// the key.
				if (key.Length > 0)
				{
					s.Name = key;
					styles.Add(key, s);
				}
			}
			_DefaultStyles = styles;
			// The passed custom table is stored as is, so it becomes the sheet's live table.
			_CustomStyles = customStyles;
		}

		#region IPersistableQuaratiaObject implementation
		public event StyleEventHandler CustomStylesAdded;
		public event StyleEventHandler CustomStylesRemoved;
		protected virtual void OnCustomStylesAdded(StyleEventArgs e)
		{
			if (CustomStylesAdded != null) CustomStylesAdded(this, e);
		}
		protected virtual void OnCustomStylesRemoved(StyleEventArgs e)
		{
			if (CustomStylesRemoved != null) CustomStylesRemoved(this, e);
		}


		public override void CommitObjectData()
		{
			KeyedDictionary customStyles = new KeyedDictionary(AssociatedContext.DocumentContext);
			// The dictionary is registered with the context before its entries are filled in.
			AssociatedContext.SaveEntry("custom-styles", customStyles);
			foreach(string key in _CustomStyles.Keys)
			{
                customStyles.SaveEntry(key, new ObjectReference((PersistableObject)_CustomStyles[key], AssociatedContext.DocumentContext));
			}

			KeyedDictionary defaultStyles = new KeyedDictionary(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("default-styles", defaultStyles);
			foreach(string key in _DefaultStyles.Keys)
			{
				defaultStyles.SaveEntry(key, new Saving.ObjectReference((PersistableObject)_DefaultStyles[key], AssociatedContext.DocumentContext));
			}
			AssociatedContext.SaveEntry("name", new Scalar("", AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			KeyedDictionary sKeyedCustomStyles = (KeyedDictionary)AssociatedContext.GetEntry("custom-styles");
			foreach(Keyable sKey in sKeyedCustomStyles.Keys)
			{
				Scalar sKeyedRawStyleName = (Scalar)sKey;
				string sStyleName = (string)sKeyedRawStyleName.Value;
				ObjectReference sStyle = sKeyedCustomStyles.GetEntry(sKeyedRawStyleName) as ObjectReference;
				// Indexer assignment overwrites an existing entry instead of throwing on a
				// repeated name.
				_CustomStyles[sStyleName] = sStyle.ReferredObject;
			}
			KeyedDictionary sKeyedDefaultStyles = (KeyedDictionary)AssociatedContext.GetEntry("default-styles");
			foreach(Keyable sKey in sKeyedDefaultStyles.Keys)
			{
				Scalar sKeyedRawStyleName = (Scalar)sKey;
				string sStyleName = (string)sKeyedRawStyleName.Value;
				ObjectReference sStyle = sKeyedDefaultStyles.GetEntry(sKeyedRawStyleName) as ObjectReference;
				Style s = (Style)sStyle.ReferredObject;
				_DefaultStyles[sStyleName] = s;
			}
		}
		#endregion
	}
}
