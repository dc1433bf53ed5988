/*
 * Holds the settings of a CSV annotation report generator: page report, object report, screenshot
 * options, and which pages, masters and fields to include. It moves these settings to and from the
 * document's saving context. Before returning, the notes and annotation field getters match their
 * lists to the containing document's current property keys. CommitObjectData writes every setting
 * under a fixed string key, and LoadObjectData reads the same keys back in matching shapes. On
 * load, the two field lists are kept as raw ordered lists in the temp fields rather than rebuilt
 * as select objects.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Generators
{
	internal class CsvAnnotationReportGeneratorConfiguration: GeneratorConfiguration
	{
		#region Members
		private bool _GeneratePageReport = true;
		private string _PageReportPath = "";
		private bool _OptimizeScreenshot;

		private bool _GenerateAllPages = true;
		/// <summary>
		/// Holds page Guids. CommitObjectData enumerates this list with a Guid loop variable, so
		/// any element of another type makes saving throw InvalidCastException.
		/// </summary>
		private ArrayList _PageIdsToGenerate = new ArrayList();

		private bool _GenerateAllMasters = true;
		/// <summary>
		/// Follows the same Guid-only rule as the page id list, both when saving and when loading.
		/// </summary>
		private ArrayList _MasterIdsToGenerate = new ArrayList();

		private bool _OnlyGenerateUsedMasters = true;

		/// <summary>
		/// Holds SelectObject entries. The getter matches them to the page fragment annotation
		/// field set on every read, and CommitObjectData saves each entry as a small dictionary.
		/// </summary>
		private ArrayList _NotesPropertyNameSelectObjects = new ArrayList();
		/// <summary>
		/// Raw notes field list exactly as LoadObjectData reads it, kept apart from the live
		/// SelectObject list.
		/// </summary>
		private OrderedList _TempSavingNotesPropertyNames;

		private bool _ShowScreenshot = true;
		private string _ScreenshotHeaderText = "User Interface";
		private bool _ShowFootnotesOnScreenshot = true;

		private bool _GenerateObjectReport = true;
		private string _ObjectReportPath = "";

		private ArrayList _AnnotationPropertyNameSelectObjects = new ArrayList();
		/// <summary>
		/// Annotation counterpart of the raw notes list, set at the end of LoadObjectData.
		/// </summary>
		private OrderedList _TempSavingAnnoationPropertyNames;
		#endregion

		#region Constructors and abstract method implementation
		public CsvAnnotationReportGeneratorConfiguration(PersistableDocument parentDocument) : base(parentDocument) { }
		public CsvAnnotationReportGeneratorConfiguration(PersistableDocument parentDocument, Guid id) : base(parentDocument, id) { }
		#endregion

		#region Properties
		public bool GeneratePageReport
		{
			get { return _GeneratePageReport; }
			set { _GeneratePageReport = value; }
		}

		public string PageReportPath
		{
			get { return _PageReportPath; }
			set { _PageReportPath = value; }
		}

		public bool GenerateAllPages
		{
			get { return _GenerateAllPages; }
			set { _GenerateAllPages = value; }
		}

		public ArrayList PageIdsToGenerate
		{
			get
			{
				InitializePageIdsToGenerate();
				return _PageIdsToGenerate;
			}
			set { _PageIdsToGenerate = value; }
		}

		public bool GenerateAllMasters
		{
			get { return _GenerateAllMasters; }
			set { _GenerateAllMasters = value; }
		}

		public ArrayList MasterIdsToGenerate
		{
			get { return _MasterIdsToGenerate;  }
			set { _MasterIdsToGenerate = value; }
		}


		public bool OnlyGenerateUsedMasters
		{
			get { return _OnlyGenerateUsedMasters; }
			set { _OnlyGenerateUsedMasters = value; }
		}

		/// <summary>
		/// Each read first matches the list to the current keys and then returns the same ArrayList
		/// instance, so a caller's edits to it are what CommitObjectData later saves.
		/// </summary>
		public ArrayList NotesPropertyNameSelectObjects
		{
			get
			{
				InitializeNotesPropertyNames();
				return _NotesPropertyNameSelectObjects;
			}
			set { _NotesPropertyNameSelectObjects = value;  }
		}

		public bool ShowScreenshot
		{
			get { return _ShowScreenshot; }
			set { _ShowScreenshot = value; }
		}

		public string ScreenshotHeaderText
		{
			get { return _ScreenshotHeaderText; }
			set { _ScreenshotHeaderText = value; }
		}

		public bool ShowFootnotesOnScreenshot
		{
			get { return _ShowFootnotesOnScreenshot; }
			set { _ShowFootnotesOnScreenshot = value; }
		}

		public bool OptimizeScreenshot
		{
			get { return _OptimizeScreenshot; }
			set { _OptimizeScreenshot = value; }
		}

		public bool GenerateObjectReport
		{
			get { return _GenerateObjectReport; }
			set { _GenerateObjectReport = value; }
		}

		public string ObjectReportPath
		{
			get { return _ObjectReportPath; }
			set { _ObjectReportPath = value; }
		}

		/// <summary>
		/// Matched against the diagram object annotation field set, using the six special fields
		/// from SpecialFieldsArray.
		/// </summary>
		public ArrayList AnnotationPropertyNameSelectObjects
		{
			get
			{
				InitializeAnnotationPropertyNames();
				return _AnnotationPropertyNameSelectObjects;
			}
			set { _AnnotationPropertyNameSelectObjects = value; }
		}

		/// <summary>
		/// Casts the containing document, so reading this throws InvalidCastException when the
		/// configuration belongs to any other document type; both field initializers depend on it.
		/// </summary>
		public DesignDocument CurrentDocument
		{
			get { return (DesignDocument)ContainingDocument; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// A notes list starts with three special fields, while an annotation list uses the six in
		/// SpecialFieldsArray.
		/// </summary>
		private void InitializeNotesPropertyNames()
		{
            InitializeFields(_NotesPropertyNameSelectObjects, CurrentDocument.PageFragmentAnnotationFieldSet.PropertyKey, new string[] { "Page/Master Id", "Page/Master Name", "Page Number" });
		}

		/// <summary>
		/// Builds a fresh array on every read, so a caller may change the returned array without
		/// affecting later calls.
		/// </summary>
		public string[] SpecialFieldsArray
		{
			get { return new string[] { "Annotation Id", "Page/Master Id", "Page/Master Name", "Footnote Number", "Label", "Link" }; }
		}

		private void InitializeAnnotationPropertyNames()
		{
			InitializeFields(_AnnotationPropertyNameSelectObjects, CurrentDocument.DiagramObjectAnnotationFieldSet.PropertyKey, SpecialFieldsArray);
		}

		private void InitializePageIdsToGenerate()
		{
		}

		/// <summary>
		/// Brings the list in line with the special field names plus the key's names in three
		/// steps. First it builds one combined key array. Next it appends a SelectObject for each
		/// key that no entry's TextValue equals. Last it drops entries whose TextValue equals no
		/// key. Entries already present keep their position and state, and new entries go at the
		/// end.
		/// </summary>
		private void InitializeFields(ArrayList fieldsArrayList, DocumentPropertyKey propertyKey, string[] specialFields)
		{
			//Adding empty fields for the possible entries for this configuration
			int SpecialFieldsQ = specialFields.Length;
			// Special names fill the first slots and key names fill the rest; for example, three
			// special fields and two key names give a five-slot array with key names in slots 3
			// and 4.
			string[] keys = new string[propertyKey.KeyNames.Length + SpecialFieldsQ];
			for (int s = 0; s < SpecialFieldsQ; s++)
			{
				keys[s] = specialFields[s];
			}

			for (int i = SpecialFieldsQ; i < keys.Length; i++)
			{
				keys[i] = propertyKey.KeyNames[i - SpecialFieldsQ];
			}

			#region Adding the missing keys though the properties aren't in the document yet
			for (int i = 0; i < keys.Length; i++)
			{
				string key = keys[i];
				bool found = false;

				foreach (SelectObject selObj in fieldsArrayList)
				{
					if (selObj.TextValue.Equals(key))
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					// Slots from SpecialFieldsQ onward hold key names, which are turned into
					// property names through the key; special slots are wrapped as plain strings.
					if (i >= SpecialFieldsQ)
						fieldsArrayList.Add(new SelectObject(ContainingDocument, propertyKey.GetPropertyName(key), true));
					else
						fieldsArrayList.Add(new SelectObject(ContainingDocument, key, true));
				}
			}
			#endregion

			#region Removing the Not found properties
			int iter;
			// The backward pass repeats as long as the list still has more entries than there are
			// keys.
			do
			{
				// Walks backward so that RemoveAt never shifts an entry that has not been checked
				// yet into the index just checked.
				for (iter = fieldsArrayList.Count - 1; iter >= 0; iter--)
				{
					string val = ((SelectObject)fieldsArrayList[iter]).TextValue;
					bool found = false;
					foreach (string key in keys)
					{
						if (key.Equals(val))
						{
							found = true;
							break;
						}
					}

					if (!found)
						fieldsArrayList.RemoveAt(iter);
				}
			}
			while (keys.Length < fieldsArrayList.Count); //If there is still keys that were removed (Not found) repeat the job
			#endregion

		}

        /// <summary>
        /// Returns a fixed namespaced identifier rather than the CLR type name.
        /// </summary>
        public override string TypeName
        {
            get { return "Quaratia:CsvAnnotationReportGeneratorConfiguration"; }
        }

        /// <summary>
        /// Calls the base save first and then writes each setting under its own key. Booleans are
        /// written as bool.ToString text, True or False, which LoadObjectData turns back with
        /// Boolean.Parse. Each ordered list is registered with the context before its entries are
        /// added.
        /// </summary>
        public override void CommitObjectData()
        {
            base.CommitObjectData();

            AssociatedContext.SaveEntry("generate-page-report", new Scalar(_GeneratePageReport.ToString(),
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("page-report-path", new Scalar(_PageReportPath,
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("generate-all-pages", new Scalar(_GenerateAllPages.ToString(),
                AssociatedContext.DocumentContext));
            OrderedList tempPageIdsToGenerate = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("page-ids-to-generate", tempPageIdsToGenerate);
            foreach (Guid id in _PageIdsToGenerate)
            {
                tempPageIdsToGenerate.SaveEntry(new Scalar(id, AssociatedContext.DocumentContext));    
            }

            AssociatedContext.SaveEntry("only-generate-used-masters", new Scalar(_OnlyGenerateUsedMasters.ToString(),
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("generate-all-masters", new Scalar(_GenerateAllMasters.ToString(),
                AssociatedContext.DocumentContext));
            OrderedList tempMasterIdsToGenerate = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("master-ids-to-generate", tempMasterIdsToGenerate);
            foreach (Guid id in _MasterIdsToGenerate)
            {
                tempMasterIdsToGenerate.SaveEntry(new Scalar(id, AssociatedContext.DocumentContext));
            }


            // Each field becomes a dictionary holding element-type, then either property-name-id
            // for a PropertyName object or element-string for anything else, then selected. The
            // loop reads the field directly, so the list is saved as it stands, without the
            // getter's matching step.
            OrderedList tempNotesPropertyNames = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("notes-property-names", tempNotesPropertyNames);
            foreach (SelectObject selObj in _NotesPropertyNameSelectObjects)
            {
                KeyedDictionary tempDic = new KeyedDictionary(AssociatedContext.DocumentContext);
                tempNotesPropertyNames.SaveEntry(tempDic);
                if (selObj.Object is PropertyName)
                {
                    tempDic.SaveEntry("element-type", "PropertyNameId");
                    tempDic.SaveEntry("property-name-id", ((PropertyName) selObj.Object).PropertyNameId.ToString());
                }
                else
                {
                    tempDic.SaveEntry("element-type", "String");
                    tempDic.SaveEntry("element-string", selObj.Object.ToString());
                }
                tempDic.SaveEntry("selected", selObj.Selected.ToString());
            }

            AssociatedContext.SaveEntry("show-screenshot", new Scalar(_ShowScreenshot.ToString(),
                AssociatedContext.DocumentContext));
            // The key text here, spelling included, must match the key LoadObjectData reads.
            AssociatedContext.SaveEntry("show-footnoes-on-screenshot", new Scalar(_ShowFootnotesOnScreenshot.ToString(),
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("optimize-screenshot", new Scalar(_OptimizeScreenshot.ToString(),
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("screenshot-section-header", new Scalar(_ScreenshotHeaderText,
                AssociatedContext.DocumentContext));

            AssociatedContext.SaveEntry("generate-object-report", new Scalar(_GenerateObjectReport.ToString(),
                AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("object-report-path", new Scalar(_ObjectReportPath,
                AssociatedContext.DocumentContext));
            OrderedList tempAttPropertyNames = new OrderedList(AssociatedContext.DocumentContext);
            AssociatedContext.SaveEntry("annotation-property-names", tempAttPropertyNames);
            // Uses the same dictionary layout as the notes fields.
            foreach (SelectObject selObj in _AnnotationPropertyNameSelectObjects)
            {
                KeyedDictionary tempDic = new KeyedDictionary(AssociatedContext.DocumentContext);
                tempAttPropertyNames.SaveEntry(tempDic);
                if (selObj.Object is PropertyName)
                {
                    tempDic.SaveEntry("element-type", "PropertyNameId");
                    tempDic.SaveEntry("property-name-id", ((PropertyName)selObj.Object).PropertyNameId.ToString());
                }
                else
                {
                    tempDic.SaveEntry("element-type", "String");
                    tempDic.SaveEntry("element-string", selObj.Object.ToString());
                }
                tempDic.SaveEntry("selected", selObj.Selected.ToString());
            }

        }

        /// <summary>
        /// Calls the base load first and then reads each key that CommitObjectData writes. A stored
        /// boolean other than True or False, in any letter case, makes Boolean.Parse throw
        /// FormatException. A key holding a different entry type makes its cast throw
        /// InvalidCastException.
        /// </summary>
        public override void LoadObjectData()
        {
            base.LoadObjectData();

            _GeneratePageReport = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("generate-page-report")).Value.ToString());
            _PageReportPath = (string)((Scalar)AssociatedContext.GetEntry("page-report-path")).Value;
            _GenerateAllPages = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("generate-all-pages")).Value.ToString());
            OrderedList tempPageIdsToGenerate = (OrderedList)(AssociatedContext.GetEntry("page-ids-to-generate"));
            Saveable[] tempPageIdsArray = tempPageIdsToGenerate.Entries;
            // Ids are appended to the existing list without clearing it, so any ids already
            // present stay ahead of the loaded ones.
            foreach (Saveable patternObj in tempPageIdsArray)
            {
                Scalar scal = (Scalar) patternObj;
                _PageIdsToGenerate.Add((Guid) scal.Value);
            }

            _OnlyGenerateUsedMasters = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("only-generate-used-masters")).Value.ToString());
            _GenerateAllMasters = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("generate-all-masters")).Value.ToString());
            OrderedList tempMasterIdsToGenerate = (OrderedList)(AssociatedContext.GetEntry("master-ids-to-generate"));
            Saveable[] tempMasterIdsArray = tempMasterIdsToGenerate.Entries;
            foreach (Saveable masterIdSaveable in tempMasterIdsArray)
            {
                Scalar scal = (Scalar)masterIdSaveable;
                _MasterIdsToGenerate.Add((Guid)scal.Value);
            }


            // Only the raw ordered list is kept; this method does not turn its entries into
            // SelectObjects.
            _TempSavingNotesPropertyNames = (OrderedList)(AssociatedContext.GetEntry("notes-property-names"));

            _ShowScreenshot = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("show-screenshot")).Value.ToString());
            _ShowFootnotesOnScreenshot = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("show-footnoes-on-screenshot")).Value.ToString());
            _OptimizeScreenshot = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("optimize-screenshot")).Value.ToString());
            _ScreenshotHeaderText = (string)((Scalar)AssociatedContext.GetEntry("screenshot-section-header")).Value;

            _GenerateObjectReport = Boolean.Parse(((Scalar)AssociatedContext.GetEntry("generate-object-report")).Value.ToString());
            _ObjectReportPath = (string)((Scalar)AssociatedContext.GetEntry("object-report-path")).Value;

			_TempSavingAnnoationPropertyNames = (OrderedList)(AssociatedContext.GetEntry("annotation-property-names"));
        }
        #endregion
    }
}
