/*
 * Holds the settings for generating an HTML prototype: template and resource paths under the
 * settings folder, a destination folder, display flags, a link style, and two selectable field
 * lists. Each time a list's getter is read, the list is reconciled with the document's current
 * property keys, so new names are added as selected entries and names that no longer exist are
 * removed. Commit writes each list entry as a dictionary holding an element type, an id or string,
 * and a selected flag, while load keeps the saved lists as raw ordered lists.
 * PrototypeLinkStyleFunctions converts the link style to and from its saved string.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Generators
{
	internal class HtmlPrototypeGeneratorConfiguration : GeneratorConfiguration
	{
		#region Private Fields
		/// <summary>
		/// These three paths are fixed when the object is built from ApplicationFiles.SettingsPath,
		/// and they expose getters only.
		/// </summary>
		private string _FrameTemplatePath = ApplicationFiles.SettingsPath+@"\Prototype_Files\FrameTemplate.html";
		private string _PrototypeTemplatePath = ApplicationFiles.SettingsPath+@"\Prototype_Files\PrototypeTemplate.xml";
		private string _ResourcesFolder = ApplicationFiles.SettingsPath+@"\Prototype_Files\Resources";
		private string _DestinationFolder = "";
		private bool _ShowNotes = true;

		private ArrayList _NotesPropertyNameSelectObjects = new ArrayList();
		private bool _ShowAnnotations = true; //default to show annotations on pages
		private ArrayList _ElementFields = new ArrayList();   //these are of class SelectObject
		private bool _UseLabels = true; //default to show labels if they exist
		private PrototypeLinkStyle _LinkStyle = PrototypeLinkStyle.DisplayMultipleTargetsOnly;

		/// <summary>
		/// LoadObjectData sets these to the saved ordered lists, in the form they were read.
		/// </summary>
		private OrderedList _TempSavingNotesPropertyNames;
		private OrderedList _TempSavingElementFields;
        private bool _RichTextAsImage = false;
		#endregion

		#region Constructors
		public HtmlPrototypeGeneratorConfiguration(PersistableDocument parentDocument) : base(parentDocument)  {}

		public HtmlPrototypeGeneratorConfiguration(PersistableDocument parentDocument, Guid id) : base(parentDocument, id) {}
		#endregion

		#region Public Properties

		public string PrototypeTemplatePath
		{
			get{return _PrototypeTemplatePath;}
		}

		public string ResourcesFolder
		{
			get{return _ResourcesFolder;}
		}

		public string FrameTemplatePath
		{
			get{return _FrameTemplatePath;}
		}

		public string DestinationFolder
		{
			get{return _DestinationFolder;}
			set{_DestinationFolder=value;}
		}

		public bool ShowNotes
		{
			get{return _ShowNotes;}
			set{_ShowNotes=value;}
		}

		/// <summary>
		/// The getter reconciles the list before returning it; the setter stores the list as given,
		/// and it is reconciled on the next read.
		/// </summary>
		public ArrayList NotesPropertyNameSelectObjects
		{
			get
			{
				InitializeNotesPropertyNames();
				return _NotesPropertyNameSelectObjects;
			}
			set {_NotesPropertyNameSelectObjects = value;}
		}

		public ArrayList ElementFields
		{
			get {InitializeElementFields(); return _ElementFields;}
			set{_ElementFields = value;}
		}

		public bool ShowAnnotations
		{
			get{return _ShowAnnotations;}
			set{_ShowAnnotations=value;}
		}

		public bool UseLabels
		{
			get{return _UseLabels;}
			set{_UseLabels = value;}
		}

		public PrototypeLinkStyle LinkStyle
		{
			get {return _LinkStyle;}
			set{_LinkStyle = value;}
		}

        public bool RichTextAsImage
        {
            get { return _RichTextAsImage;  }
            set{_RichTextAsImage = value;}
        }

		public DesignDocument CurrentDocument
		{
            get { return (DesignDocument)ContainingDocument;}
		}
		#endregion

		#region Initializers
		private void InitializeElementFields()
		{
			// "Label" is placed first as a plain-string entry, ahead of the diagram object key's
			// names.
			InitializeFields(_ElementFields,ContainingDocument.DiagramObjectAnnotationFieldSet.PropertyKey,new string[]{"Label"});
		}
		
		private void InitializeNotesPropertyNames()
		{
			InitializeFields(_NotesPropertyNameSelectObjects, CurrentDocument.PageFragmentAnnotationFieldSet.PropertyKey, new string[0]);
		}

		/// <summary>
		/// Builds currentFields as the special names followed by the key names, appends any missing
		/// entries as selected, then removes stale and repeated entries while existing entries keep
		/// their order. For example, with specials {"Label"}, key names {"Owner","Status"} and a
		/// list [Status, Old], the list becomes [Status, Old, Label, Owner], and the removal pass
		/// then leaves [Status, Label, Owner].
		/// </summary>
		private void InitializeFields(ArrayList fieldsArrayList, DocumentPropertyKey propertyKey, string[] specialFields)
		{
			int specialFieldCount = specialFields.Length;

			string [] currentFields= new string[propertyKey.KeyNames.Length+specialFieldCount];
			for(int i=0; i<specialFieldCount; i++) 
			{
				currentFields[i]=specialFields[i];
			}

			for(int i=specialFieldCount; i<currentFields.Length; i++) 
			{
				currentFields[i]=propertyKey.KeyNames[i-specialFieldCount];
			}

			for(int i=0; i<currentFields.Length; i++)
			{
				string test = currentFields[i];
				bool exists = false;
				foreach(SelectObject sObject in fieldsArrayList) 
				{
					if(sObject.TextValue.Equals(test))
					{
						exists = true;
						break;
					}
				}
				if(!exists)
				{
					// Indices at or past specialFieldCount are key names, so they are wrapped as
					// PropertyName objects; special names are kept as plain strings.
					if(i>=specialFieldCount)
					{
						fieldsArrayList.Add(new SelectObject(ContainingDocument, propertyKey.GetPropertyName(test), true));
					}
					else
					{
						fieldsArrayList.Add(new SelectObject(ContainingDocument, test, true));
					}
				}
			}

			//remove old values that don't exist anymore
			int currentFieldCount = currentFields.Length;
			// One backward pass removes every stale entry and every repeat of an earlier entry, so
			// the list is no longer than currentFields afterwards.
			do
			{
				for(int i=fieldsArrayList.Count-1; i>=0; i--)
				{
					string test = ((SelectObject)fieldsArrayList[i]).TextValue;
					bool exists = false;
					foreach(string field in currentFields)
					{
						if(field.Equals(test))
						{
							exists = true;
							break;
						}
					}
					// An entry survives only if no earlier entry has the same text, so the first
					// occurrence is the one kept.
					for(int k=0; k<i && exists; k++)
					{
						exists = !((SelectObject)fieldsArrayList[k]).TextValue.Equals(test);
					}
					if(!exists)
					{
						fieldsArrayList.RemoveAt(i);
					}
				}
			}while(currentFieldCount<fieldsArrayList.Count);
		}
		#endregion

		#region PeristableObject Members
		public override string TypeName 
		{
			get{return "Quaratia:HtmlPrototypeGeneratorConfiguration";}
		}

		/// <summary>
		/// The private fields are saved directly, not through the getters, so the lists are written
		/// without being reconciled. Flags are saved as bool.ToString text ("True" or "False").
		/// </summary>
		public override void CommitObjectData()
		{
			base.CommitObjectData();

			AssociatedContext.SaveEntry("destination-folder", new Scalar(_DestinationFolder,AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("show-notes", new Scalar(_ShowNotes.ToString(),AssociatedContext.DocumentContext));
			OrderedList notesPropertyNameList = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("notes-property-names",notesPropertyNameList);
			foreach(SelectObject so in _NotesPropertyNameSelectObjects)
			{
				KeyedDictionary kd = new KeyedDictionary(AssociatedContext.DocumentContext);
				notesPropertyNameList.SaveEntry(kd);
				// A PropertyName is saved by its PropertyNameId; any other object is saved by its
				// ToString text.
				if(so.Object is PropertyName)
				{
					kd.SaveEntry("element-type","PropertyNameId");
					kd.SaveEntry("property-name-id",((PropertyName)so.Object).PropertyNameId.ToString());
				}
				else 
				{
					kd.SaveEntry("element-type","String");
					kd.SaveEntry("element-string",so.Object.ToString());
				}
				kd.SaveEntry("selected",so.Selected.ToString());
			}
			AssociatedContext.SaveEntry("show-annotations", new Scalar(_ShowAnnotations.ToString(),AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("use-labels", new Scalar(_UseLabels.ToString(),AssociatedContext.DocumentContext));
			OrderedList annotationFields = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("annotation-property-names", annotationFields);
			foreach(SelectObject so in _ElementFields)
			{
				KeyedDictionary kd = new KeyedDictionary(AssociatedContext.DocumentContext);
				annotationFields.SaveEntry(kd);
				if(so.Object is PropertyName)
				{
					kd.SaveEntry("element-type","PropertyNameId");
					kd.SaveEntry("property-name-id",((PropertyName)so.Object).PropertyNameId.ToString());
				}
				else 
				{
					kd.SaveEntry("element-type","String");
					kd.SaveEntry("element-string",so.Object.ToString());
				}
				kd.SaveEntry("selected",so.Selected.ToString());
			}
			AssociatedContext.SaveEntry("link-style",new Scalar(PrototypeLinkStyleFunctions.GetString(_LinkStyle),AssociatedContext.DocumentContext));

            AssociatedContext.SaveEntry("text-as-image", new Scalar(_RichTextAsImage.ToString(),AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();

			_DestinationFolder = (string)((Scalar)AssociatedContext.GetEntry("destination-folder")).Value;
			// bool.Parse throws on any text other than true or false, in any letter case, while
			// the other flags below treat every value except exactly "False" as true.
			_ShowNotes = bool.Parse(((Scalar)AssociatedContext.GetEntry("show-notes")).Value.ToString());
			_TempSavingNotesPropertyNames = (OrderedList)AssociatedContext.GetEntry("notes-property-names");
			_ShowAnnotations =  ((Scalar)AssociatedContext.GetEntry("show-annotations")).Value.Equals("False")?false:true;
			_UseLabels =  ((Scalar)AssociatedContext.GetEntry("use-labels")).Value.Equals("False")?false:true;
			// Element fields are read back under "annotation-property-names", the key that
			// CommitObjectData writes them to.
			_TempSavingElementFields = (OrderedList)AssociatedContext.GetEntry("annotation-property-names");
			_LinkStyle = PrototypeLinkStyleFunctions.GetPrototypeLinkStyle((string)((Scalar)AssociatedContext.GetEntry("link-style")).Value);

            _RichTextAsImage = ((Scalar)AssociatedContext.GetEntry("text-as-image")).Value.Equals("False") ? false : true;
		}
		#endregion


	}

	/// <summary>
	/// Converts between PrototypeLinkStyle and the text saved under "link-style"; the two methods
	/// are inverses for the three known values.
	/// </summary>
	public class PrototypeLinkStyleFunctions
	{
		private PrototypeLinkStyleFunctions() {}

		public static string GetString(PrototypeLinkStyle p)
		{
			switch(p)
			{
				case PrototypeLinkStyle.AlwaysDisplayTargets:
					return "AlwaysDisplayTargets";
                case PrototypeLinkStyle.DisplayMultipleTargetsOnly:
					return "DisplayMultipleTargetsOnly";
                case PrototypeLinkStyle.NeverDisplayTargets:
					return "NeverDisplayTargets";
				default:
					// An enum value outside the three cases cannot be saved and throws.
					throw new Exception("Invalid enum value");
			}
		}

		public static PrototypeLinkStyle GetPrototypeLinkStyle(string s)
		{
			switch(s)
			{
				case "AlwaysDisplayTargets":
					return PrototypeLinkStyle.AlwaysDisplayTargets;
                case "DisplayMultipleTargetsOnly":
					return PrototypeLinkStyle.DisplayMultipleTargetsOnly;
                case "NeverDisplayTargets":
					return PrototypeLinkStyle.NeverDisplayTargets;
				default:
					// Text that is not one of the three names, which includes differently cased
					// text, throws.
					throw new Exception("Invalid enum value");
			}
		}
	}
}
