/*
 * Holds the settings for generating a specification document from a design document: which pages
 * and masters to include, which report sections and tables to show, and the header text for each.
 * Most members are plain property pairs over private fields, and the field initializers give the
 * defaults for a new configuration. CommitObjectData writes every setting into AssociatedContext
 * under a fixed string key, and LoadObjectData reads them back under the same keys, turning stored
 * text back into bools with bool.Parse. The two field-selection lists for notes and annotations
 * are reconciled on every read against the field names of the containing DesignDocument, through
 * InitializeFields.
 */
using System;
using System.Collections;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Generators
{
	//--------------------------------------------------------------------------

	internal class
	SpecificationGeneratorConfiguration : GeneratorConfiguration
	{
		#region Local variables

		private string		_ReportPath		=	"";
		private int			_NumberDocs		=	1;

		/// <summary>
		/// These initial values are the defaults of a freshly constructed configuration.
		/// LoadObjectData overwrites each field it reads, so after a load they hold the stored
		/// values instead.
		/// </summary>
		private bool		_ShowPagesSection		=	true;
		private string		_PagesSectionHeaderText	=	"Pages";

		private string		_SitemapHeaderText		=	"Page Tree";
		private bool		_ShowSitemapList		=	true;
		private bool		_ShowSitemapImage		=	false;

		/// <summary>
		/// The page flag and the Guid list are saved independently. The list is written as an
		/// ordered list of Guid scalars, and on load each entry is cast back to Guid and appended
		/// in stored order.
		/// </summary>
		private	bool		_GenerateAllPages		=	true;
		private	ArrayList	_PageIdsToGenerate		=	new ArrayList();


		private bool		_ShowMastersSection				=	true;
		private string		_MastersSectionHeaderText		=	"Masters";

		private string		_MasterListHeaderText			=	"Master List";
		private bool		_ShowMasterList					=	true;
		private	bool		_ListOnlyGeneratedMasters		=	true;

		/// <summary>
		/// Uses the same layout as the page selection: a flag plus an ArrayList of Guids, saved and
		/// loaded the same way. Unlike PageIdsToGenerate, its getter returns the list directly,
		/// with no initialization call first.
		/// </summary>
		private	bool		_GenerateAllMasters		=	true;
		private	ArrayList	_MasterIdsToGenerate	=	new ArrayList();


		private	bool		_ShowNotes			=	true;
		/// <summary>
		/// An ArrayList of SelectObject entries, one per selectable notes field. The public getter
		/// reconciles it against the document's page-fragment field set before each return.
		/// </summary>
		private ArrayList	_NotesPropertyNameSelectObjects	=	new ArrayList();
		/// <summary>
		/// Holds the OrderedList read from "notes-property-names" during LoadObjectData, kept in
		/// its stored form as keyed dictionaries.
		/// </summary>
		private	OrderedList	_TempSavingNotesPropertyNames;

		private bool		_ShowScreenshot					=	true;
		private string		_ScreenshotHeaderText			=	"User Interface";
		private	bool		_ShowFootnotesOnScreenshot		=	true;
		private	bool		_OptimizeScreenshot				=	false;
		private	bool		_BorderScreenshot				=	false;

		private	bool		_ShowAnnotations				=	true;
		private string		_AnnotationHeaderText			=	"Object Table";
		/// <summary>
		/// Works like the notes list, but is reconciled against the diagram-object field set, with
		/// the two special names "Label" and "Interactions" placed ahead of the document's own
		/// field names.
		/// </summary>
		private ArrayList	_AnnotationPropertyNameSelectObjects	=	new ArrayList();
		/// <summary>
		/// Holds the raw OrderedList read from "annotation-property-names" on load, in the same
		/// keyed-dictionary form that CommitObjectData wrote.
		/// </summary>
		private	OrderedList	_TempSavingAnnoationPropertyNames;
		private	bool		_RemoveAnnotationColumnsWithNoData	=	true;
		private	bool		_RemoveRowsWithNoAnnotationData		=	true;

		private string		_InteractionHeaderText				=	"Interactions";
		private bool		_IncludeLabelColumnForInteractions	=	true;
		private	bool		_ShowInteractions					=	false;

		private string		_MastersOnPageListHeaderText	=	"Masters";
		private	bool		_ShowMastersOnPageList			=	false;

		private string		_RolloverImagesHeaderText 	= 	"Rollover Images";
		private	bool		_ShowImagesWithRolloverOnPage =		false;
		private string		_DisplayedImageText = "Displayed Image";
		private string		_RolloverImageText = 	"Rollover Image";

		private string		_ComboBoxesHeaderText = 	"Droplists";
		private	bool		_ShowListItemsInComboBoxesOnPage = false;

		private string		_ListBoxesHeaderText = 	"List Boxes";
		private	bool		_ShowListItemsInListBoxesOnPage = false;

		private bool		_ShowDynamicPanelsOnPage =	true;
		private string		_DynamicPanelsHeaderText = "Dynamic Panels";

		#endregion
		#region Constructors
		//----------

		public SpecificationGeneratorConfiguration(PersistableDocument parentDocument)
			: base(parentDocument)
		{}
		/// <summary>
		/// Passes an existing identity Guid on to the base class. The other constructor leaves the
		/// choice of identity to the base class.
		/// </summary>
		public SpecificationGeneratorConfiguration(PersistableDocument parentDocument, Guid id)
			: base(parentDocument, id)
		{}

		#endregion

		public string ReportPath
		{
			get { return _ReportPath; }
			set { _ReportPath = value; }
		}
		// ----------
		public int NumberDocs
		{
			get { return _NumberDocs; }
			set { _NumberDocs = value; }
		}
		// ----------
		public bool ShowPagesSection
		{
			get { return _ShowPagesSection; }
			set { _ShowPagesSection = value; }
		}
		// ----------
		public string PagesSectionHeaderText
		{
			get { return _PagesSectionHeaderText; }
			set { _PagesSectionHeaderText = value; }
		}
		// ----------
		public string SitemapHeaderText
		{
			get { return _SitemapHeaderText; }
			set { _SitemapHeaderText = value; }
		}
		// ----------
		public bool ShowSitemapList
		{
			get { return _ShowSitemapList; }
			set { _ShowSitemapList = value; }
		}
		// ----------
		public bool ShowSitemapImage
		{
			get { return _ShowSitemapImage; }
			set { _ShowSitemapImage = value; }
		}
		// ----------
		public bool GenerateAllPages
		{
			get { return _GenerateAllPages; }
			set { _GenerateAllPages = value; }
		}
		// ----------
		public ArrayList PageIdsToGenerate
		{
			get
			{
				InitializePageIdsToGenerate();
				return _PageIdsToGenerate;
			}
			// Replaces the list object outright. CommitObjectData later enumerates its elements as
			// Guid, so any other element type throws InvalidCastException there.
			set { _PageIdsToGenerate = value; }
		}

		// ----------
		public bool ShowMastersSection
		{
			get { return _ShowMastersSection; }
			set { _ShowMastersSection = value; }
		}
		// ----------
		public string MastersSectionHeaderText
		{
			get { return _MastersSectionHeaderText; }
			set { _MastersSectionHeaderText = value; }
		}
		// ----------
		public string MasterListHeaderText
		{
			get { return _MasterListHeaderText; }
			set { _MasterListHeaderText = value; }
		}
		// ----------
		public bool ShowMasterList
		{
			get { return _ShowMasterList; }
			set { _ShowMasterList = value; }
		}
		// ----------
		public bool ListOnlyGeneratedMasters
		{
			get { return _ListOnlyGeneratedMasters; }
			set { _ListOnlyGeneratedMasters = value; }
		}
		// ----------
		public bool GenerateAllMasters
		{
			get { return _GenerateAllMasters; }
			set { _GenerateAllMasters = value; }
		}
		// ----------
		public ArrayList MasterIdsToGenerate
		{
			get { return _MasterIdsToGenerate; }
			set { _MasterIdsToGenerate = value; }
		}

		// ----------
		public bool OnlyGenerateUsedMasters
		{
			get { return _OnlyGenerateUsedMasters; }
			set { _OnlyGenerateUsedMasters = value; }
		}
		/// <summary>
		/// Declared beside its property rather than with the other fields. It defaults to false and
		/// is saved under "only-generate-used-masters".
		/// </summary>
		private bool _OnlyGenerateUsedMasters = false;

		// ----------
		public bool ShowNotes
		{
			get { return _ShowNotes; }
			set { _ShowNotes = value; }
		}
		// ----------
		public ArrayList NotesPropertyNameSelectObjects
		{
			get
			{
				// Every read first reconciles the stored list in place against the document's
				// current notes field names. The ArrayList returned is that same mutated object,
				// not a copy.
				InitializeNotesPropertyNames();
				return _NotesPropertyNameSelectObjects;
			}
			// A list assigned here is kept as given. It is reconciled on the next read, not at
			// assignment.
			set { _NotesPropertyNameSelectObjects = value; }
		}
		// ----------
		public bool ShowScreenshot
		{
			get { return _ShowScreenshot; }
			set { _ShowScreenshot = value; }
		}
		// ----------
		public string ScreenshotHeaderText
		{
			get { return _ScreenshotHeaderText; }
			set { _ScreenshotHeaderText = value; }
		}
		// ----------
		public bool ShowFootnotesOnScreenshot
		{
			get { return _ShowFootnotesOnScreenshot; }
			set { _ShowFootnotesOnScreenshot = value; }
		}
		// ----------
		public bool OptimizeScreenshot
		{
			get { return _OptimizeScreenshot; }
			set { _OptimizeScreenshot = value; }
		}

		// ----------
		public bool ShowAnnotations
		{
			get { return _ShowAnnotations; }
			set { _ShowAnnotations = value; }
		}
		// ----------
		public string AnnotationHeaderText
		{
			get { return _AnnotationHeaderText; }
			set { _AnnotationHeaderText = value; }
		}
		// ----------
		public ArrayList AnnotationPropertyNameSelectObjects
		{
			get
			{
				// Reconciled on each read. Entries already present keep their position, and
				// missing names are appended in combined order, with the special names before the
				// document's field names.
				InitializeAnnotationPropertyNames();
				return _AnnotationPropertyNameSelectObjects;
			}
			set { _AnnotationPropertyNameSelectObjects = value; }
		}
		// ----------
		public bool RemoveAnnotationColumnsWithNoData
		{
			get { return _RemoveAnnotationColumnsWithNoData; }
			set { _RemoveAnnotationColumnsWithNoData = value; }
		}
		// ----------
		public bool RemoveRowsWithNoAnnotationData
		{
			get { return _RemoveRowsWithNoAnnotationData; }
			set { _RemoveRowsWithNoAnnotationData = value; }
		}

		// ----------
		public bool ShowInteractions
		{
			get { return _ShowInteractions; }
			set { _ShowInteractions = value; }
		}
		// ----------
		public string InteractionHeaderText
		{
			get { return _InteractionHeaderText; }
			set { _InteractionHeaderText = value; }
		}
		// ----------
		public bool IncludeLabelColumnForInteractions
		{
			get { return _IncludeLabelColumnForInteractions; }
			set { _IncludeLabelColumnForInteractions = value; }
		}

		// ----------
		public bool ShowMastersOnPageList
		{
			get { return _ShowMastersOnPageList; }
			set { _ShowMastersOnPageList = value; }
		}
		// ----------
		public string MastersOnPageListHeaderText
		{
			get { return _MastersOnPageListHeaderText; }
			set { _MastersOnPageListHeaderText = value; }
		}
		// ----------
		public bool ShowImagesWithRolloverOnPage
		{
			get { return _ShowImagesWithRolloverOnPage; }
			set { _ShowImagesWithRolloverOnPage = value; }
		}
		// ----------
		public string RolloverImagesHeaderText
		{
			get { return _RolloverImagesHeaderText; }
			set { _RolloverImagesHeaderText = value; }
		}
		// ----------
		public string DisplayedImageText
		{
			get { return _DisplayedImageText; }
			set { _DisplayedImageText = value; }
		}
		// ----------
		public string RolloverImageText
		{
			get { return _RolloverImageText; }
			set { _RolloverImageText = value; }
		}
		// ----------
		public bool ShowListItemsInComboBoxesOnPage
		{
			get { return _ShowListItemsInComboBoxesOnPage; }
			set { _ShowListItemsInComboBoxesOnPage = value; }
		}
		// ----------
		public string ComboBoxesHeaderText
		{
			get { return _ComboBoxesHeaderText; }
			set { _ComboBoxesHeaderText = value; }
		}
		// ----------
		public bool ShowListItemsInListBoxesOnPage
		{
			get { return _ShowListItemsInListBoxesOnPage; }
			set { _ShowListItemsInListBoxesOnPage = value; }
		}
		// ----------
		public string ListBoxesHeaderText
		{
			get { return _ListBoxesHeaderText; }
			set { _ListBoxesHeaderText = value; }
		}
		// ----------

		public bool ShowDynamicPanelsOnPage
		{
			get { return _ShowDynamicPanelsOnPage; }
			set { _ShowDynamicPanelsOnPage = value; }
		}
		// ----------
		public string DynamicPanelsHeaderText
		{
			get { return _DynamicPanelsHeaderText; }
			set { _DynamicPanelsHeaderText = value; }
		}
		// ----------


		//----------

		public DesignDocument CurrentDocument
		{
			// Performs an explicit cast of ContainingDocument. The Initialize methods reach the
			// document's annotation field sets through it, and an owner that is not a
			// DesignDocument throws InvalidCastException.
			get { return (DesignDocument) ContainingDocument; }
		}

		//----------

		private void
		InitializeNotesPropertyNames()
		{
			// Notes draw their names from the page-fragment field set and pass an empty
			// special-name array, so only the document's own key names count as valid.
			DocumentPropertyKey propertyKey	=	CurrentDocument.PageFragmentAnnotationFieldSet.PropertyKey;
			InitializeFields(_NotesPropertyNameSelectObjects, propertyKey, new string[0]);
		}

		//----------

		public string[] SpecialFieldsArray
		{
			get
			{
				// A new array is built on each access, so a caller that changes the returned array
				// cannot affect later reconciliations.
				return new string[]{"Label", "Interactions"};
			}
		}
		//----------

		private void
		InitializeAnnotationPropertyNames()
		{
			// Annotations use the diagram-object field set. The special names come first in the
			// combined array, and InitializeFields tells the two kinds apart only by that index.
			DocumentPropertyKey propertyKey	=	CurrentDocument.DiagramObjectAnnotationFieldSet.PropertyKey;
			InitializeFields(_AnnotationPropertyNameSelectObjects, propertyKey, SpecialFieldsArray);
		}

		//----------

		private void
		InitializePageIdsToGenerate()
		{
		}

		//----------

		private void
		InitializeFields(ArrayList fieldsArrayList, DocumentPropertyKey propertyKey, string[] specialFields)
		{
			//----------
			// NOTE that the word "Text" in "TextValue" refers to the fact that the
			//	SelectObject class is used by a popup menu, and the not that it is
			//	specific to text vs. non-text field values

			int	specialFieldsCount		=	specialFields.Length;


			// Builds the full list of valid names: the special names at indexes 0 to count-1, then
			// the key names. Example: specials {"Label","Interactions"} and key names {"A","B"}
			// give ["Label","Interactions","A","B"], length 4, with index 2 filled from
			// KeyNames[0].
			string[]	combinedFieldNamesArray	=	new string[propertyKey.KeyNames.Length + specialFieldsCount];
			for (int i=0; i<specialFieldsCount; ++i)
			{
				combinedFieldNamesArray[i]	=	specialFields[i];
			}
			// The offset i-specialFieldsCount maps combined positions back to KeyNames indexes
			// starting at 0. With no special names, it copies KeyNames unchanged.
			for (int i=specialFieldsCount; i<combinedFieldNamesArray.Length; ++i)
			{
				combinedFieldNamesArray[i]	=	propertyKey.KeyNames[i-specialFieldsCount];
			}


			//----------
			// Add all fields that aren't already there

			for (int j=0; j<combinedFieldNamesArray.Length; ++j)
			{
				string	fieldName	=	combinedFieldNamesArray[j];

				bool	alreadyExists	=	false;
				// Uses a linear scan with exact, case-sensitive string equality between each
				// entry's TextValue and the combined name. Each name therefore costs one pass over
				// the list.
				foreach (SelectObject existingSelectObject in fieldsArrayList)
				{
					if (existingSelectObject.TextValue.Equals(fieldName))
					{
						alreadyExists	=	true;
						break;
					}
				}


				if (!alreadyExists)
				{
					// The index decides what kind of entry is built. A special name is passed to
					// SelectObject as the plain string, while a key name is first resolved through
					// propertyKey.GetPropertyName.
					if (j < specialFieldsCount)
						fieldsArrayList.Add(new SelectObject(ContainingDocument, fieldName, true));
					else
						fieldsArrayList.Add(new SelectObject(ContainingDocument, propertyKey.GetPropertyName(fieldName), true));
				}
			}


			//----------
			// Delete all fields that are beyond the proper number

			do
			{
				// Walks from the end, so RemoveAt only shifts entries that have already been
				// checked. Any entry whose TextValue is not among the combined names is dropped.
				// Example: combined ["Label","Interactions"] and a list with TextValues "Label"
				// and "Old" gets one appended entry for "Interactions" in the add pass, and then
				// "Old" is removed here. The enclosing do-while repeats this pass while the list
				// still holds more entries than there are combined names.
				for (int j=fieldsArrayList.Count-1; j>=0; --j)
				{
					string	fieldName	=	((SelectObject) fieldsArrayList[j]).TextValue;

					bool	exists	=	false;
					foreach (string knownFieldName in combinedFieldNamesArray)
					{
						if (knownFieldName.Equals(fieldName))
						{
							exists	=	true;
							break;
						}
					}


					if (!exists)
					{
						fieldsArrayList.RemoveAt(j);
					}

				}
			}
			while (combinedFieldNamesArray.Length < fieldsArrayList.Count);
		}


		//----------

		public override string
		TypeName
		{
			get
			{
				// Returns a constant type identifier, so every instance reports the same string
				// whatever its settings.
				return	"Quaratia:SpecificationGeneratorConfiguration";
			}
		}


		//----------

		public override void
		CommitObjectData()
		{
			// Commits base data first, then writes each setting under its own key. Each key string
			// here must match the one LoadObjectData reads, because loading looks entries up by
			// the same names.
			base.CommitObjectData();

			//----------
			AssociatedContext.SaveEntry("report-path",
										new Scalar(_ReportPath, AssociatedContext.DocumentContext));
			// _NumberDocs is stored as an int scalar rather than text, and LoadObjectData relies
			// on this when it casts the value straight to int.
			AssociatedContext.SaveEntry("number-docs",
										new Scalar(_NumberDocs, AssociatedContext.DocumentContext));
			// Bools are stored as text through bool.ToString, giving "True" or "False", which
			// bool.Parse in LoadObjectData turns back into the flag.
			AssociatedContext.SaveEntry("show-pages-section",
										new Scalar(_ShowPagesSection.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("show-sitemap-list",
										new Scalar(_ShowSitemapList.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("show-sitemap-image",
										new Scalar(_ShowSitemapImage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("pages-section-header",
										new Scalar(_PagesSectionHeaderText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("sitemap-section-header",
										new Scalar(_SitemapHeaderText, AssociatedContext.DocumentContext));

			//----------
			AssociatedContext.SaveEntry("generate-all-pages",
										new Scalar(_GenerateAllPages.ToString(), AssociatedContext.DocumentContext));

			// The container is created empty, registered under its key, then filled. Each Guid
			// becomes one scalar, so an empty selection is saved as an empty list. The foreach
			// casts every element to Guid.
			OrderedList	pageIdsContainer	=	new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("page-ids-to-generate", pageIdsContainer);

			foreach (Guid specEnabledPageId in _PageIdsToGenerate)
			{
				pageIdsContainer.SaveEntry(new Scalar(specEnabledPageId, AssociatedContext.DocumentContext));
			}

			//----------
			AssociatedContext.SaveEntry("show-masters-section",
										new Scalar(_ShowMastersSection.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("show-master-list",
										new Scalar(_ShowMasterList.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("list-only-generated-masters",
										new Scalar(_ListOnlyGeneratedMasters.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("only-generate-used-masters",
										new Scalar(_OnlyGenerateUsedMasters.ToString(), AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("masters-section-header",
										new Scalar(_MastersSectionHeaderText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("masters-list-section-header",
										new Scalar(_MasterListHeaderText, AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("generate-all-masters",
										new Scalar(_GenerateAllMasters.ToString(), AssociatedContext.DocumentContext));

			OrderedList	masterIdsContainer	=	new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("master-ids-to-generate", masterIdsContainer);

			foreach (Guid specEnabledMasterId in _MasterIdsToGenerate)
			{
				masterIdsContainer.SaveEntry(new Scalar(specEnabledMasterId, AssociatedContext.DocumentContext));
			}

			//----------
			AssociatedContext.SaveEntry("show-notes",
										new Scalar(_ShowNotes.ToString(), AssociatedContext.DocumentContext));

			// Reads the field _NotesPropertyNameSelectObjects directly rather than through the
			// property, so the list is saved as it stands, without the reconciliation the getter
			// performs.
			OrderedList	notesFieldNamesList	=	new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("notes-property-names", notesFieldNamesList);

			foreach (SelectObject selectObject in _NotesPropertyNameSelectObjects)
			{
				// Each SelectObject becomes a keyed dictionary appended to the ordered list, which
				// preserves list order. The "element-type" entry records which of the two shapes
				// follows.
				KeyedDictionary	serializedSelectObject	=	new KeyedDictionary(AssociatedContext.DocumentContext);
				notesFieldNamesList.SaveEntry(serializedSelectObject);

				// A PropertyName is stored by its PropertyNameId as text. Any other object is
				// stored by its ToString under "element-string".
				if (selectObject.Object is PropertyName)
				{
					serializedSelectObject.SaveEntry("element-type",	"PropertyNameId");
					serializedSelectObject.SaveEntry("property-name-id",	((PropertyName) selectObject.Object).PropertyNameId.ToString());
				}
				else
				{
					serializedSelectObject.SaveEntry("element-type",	"String");
					serializedSelectObject.SaveEntry("element-string",	selectObject.Object.ToString());
				}

				// The selection flag is saved as "True" or "False" text for both shapes.
				serializedSelectObject.SaveEntry("selected",	selectObject.Selected.ToString());
			}

			//----------
			AssociatedContext.SaveEntry("show-screenshot",
										new Scalar(_ShowScreenshot.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("show-footnoes-on-screenshot",
										new Scalar(_ShowFootnotesOnScreenshot.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("optimize-screenshot",
										new Scalar(_OptimizeScreenshot.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("screenshot-section-header",
										new Scalar(_ScreenshotHeaderText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("border-screenshot",
										new Scalar(_BorderScreenshot.ToString(), AssociatedContext.DocumentContext));
		
			//----------
			AssociatedContext.SaveEntry("show-annotations",
										new Scalar(_ShowAnnotations.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("annotations-section-header",
										new Scalar(_AnnotationHeaderText, AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("remove-annotation-columns-with-no-data",
										new Scalar(_RemoveAnnotationColumnsWithNoData.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("remove-rows-with-no-annotation-data",
										new Scalar(_RemoveRowsWithNoAnnotationData.ToString(), AssociatedContext.DocumentContext));

			// Applies the same serialization as the notes list to the annotation selections, again
			// reading the field rather than the reconciling getter.
			OrderedList	anntationFieldNamesList	=	new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("annotation-property-names", anntationFieldNamesList);

			foreach (SelectObject selectObject in _AnnotationPropertyNameSelectObjects)
			{
				KeyedDictionary	serializedSelectObject	=	new KeyedDictionary(AssociatedContext.DocumentContext);
				anntationFieldNamesList.SaveEntry(serializedSelectObject);

				if (selectObject.Object is PropertyName)
				{
					serializedSelectObject.SaveEntry("element-type",	"PropertyNameId");
					serializedSelectObject.SaveEntry("property-name-id",	((PropertyName) selectObject.Object).PropertyNameId.ToString());
				}
				else
				{
					serializedSelectObject.SaveEntry("element-type",	"String");
					serializedSelectObject.SaveEntry("element-string",	selectObject.Object.ToString());
				}

				serializedSelectObject.SaveEntry("selected",	selectObject.Selected.ToString());
			}

			//----------
			AssociatedContext.SaveEntry("show-interactions",
										new Scalar(_ShowInteractions.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("interactions-section-header",
										new Scalar(_InteractionHeaderText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("include-label-column-for-interactions",
										new Scalar(_IncludeLabelColumnForInteractions.ToString(), AssociatedContext.DocumentContext));

			//----------
			AssociatedContext.SaveEntry("show-masters-on-page",
										new Scalar(_ShowMastersOnPageList.ToString(), AssociatedContext.DocumentContext));
			// "master-list-header" holds the masters-on-page header, while the master list of the
			// masters section uses "masters-list-section-header". They are separate settings.
			AssociatedContext.SaveEntry("master-list-header",
										new Scalar(_MastersOnPageListHeaderText, AssociatedContext.DocumentContext));

			//----------
			AssociatedContext.SaveEntry("show-rollovers-on-page",
										new Scalar(_ShowImagesWithRolloverOnPage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("rollover-images-header",
										new Scalar(_RolloverImagesHeaderText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("displayed-image-text",
										new Scalar(_DisplayedImageText, AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("rollover-image-text",
										new Scalar(_RolloverImageText, AssociatedContext.DocumentContext));

			//----------
			AssociatedContext.SaveEntry("show-combobox-items-on-page",
										new Scalar(_ShowListItemsInComboBoxesOnPage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("comboboxes-header",
										new Scalar(_ComboBoxesHeaderText, AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("show-listbox-items-on-page",
										new Scalar(_ShowListItemsInListBoxesOnPage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("listboxes-header",
										new Scalar(_ListBoxesHeaderText, AssociatedContext.DocumentContext));

			AssociatedContext.SaveEntry("show-dynamic-panels-on-page",
										new Scalar(_ShowDynamicPanelsOnPage.ToString(), AssociatedContext.DocumentContext));
			AssociatedContext.SaveEntry("dynamic-panels-header",
										new Scalar(_DynamicPanelsHeaderText, AssociatedContext.DocumentContext));

		}

		//--------------------------------------------------------------------------

		public override void
		LoadObjectData()
		{
			// Loads base data first, mirroring CommitObjectData, then reads each key back. Every
			// entry is cast to Scalar or OrderedList according to the shape it was saved in, so a
			// key holding a different shape throws InvalidCastException.
			base.LoadObjectData();

			// Strings and the int are cast straight from Scalar.Value, because they were saved as
			// typed values. A value of any other type throws InvalidCastException.
			_ReportPath		=	(string)	((Scalar) AssociatedContext.GetEntry("report-path"	)).Value;
			_NumberDocs		=	(int)		((Scalar) AssociatedContext.GetEntry("number-docs"	)).Value;

			// Bools round-trip through text: Value.ToString() is parsed with bool.Parse, which
			// accepts "True" or "False" in any letter case and throws FormatException on any other
			// text.
			_ShowPagesSection		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-pages-section"	)).Value.ToString()	);
			_ShowSitemapList		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-sitemap-list"	)).Value.ToString()	);
			_ShowSitemapImage		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-sitemap-image"	)).Value.ToString()	);

			_PagesSectionHeaderText		=	(string)	((Scalar) AssociatedContext.GetEntry("pages-section-header"		)).Value;
			_SitemapHeaderText			=	(string)	((Scalar) AssociatedContext.GetEntry("sitemap-section-header"	)).Value;

			//----------
			_GenerateAllPages		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("generate-all-pages"	)).Value.ToString()	);

			// Saved Guids are appended to _PageIdsToGenerate in stored order. The list is not
			// cleared first, so the appended ids follow whatever the field already held.
			OrderedList	pageIdsContainer	=	(OrderedList) AssociatedContext.GetEntry("page-ids-to-generate");
			foreach (Saveable entry in pageIdsContainer.Entries)
			{
				Scalar	scalar	=	(Scalar) entry;
				_PageIdsToGenerate.Add((Guid) scalar.Value);
			}

			//----------
			_ShowMastersSection		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-masters-section"		)).Value.ToString()	);
			_ShowMasterList			=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-master-list"			)).Value.ToString()	);
			_ListOnlyGeneratedMasters	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("list-only-generated-masters"			)).Value.ToString()	);
							_OnlyGenerateUsedMasters	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("only-generate-used-masters"			)).Value.ToString()	);
			_MastersSectionHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("masters-section-header"	)).Value;
			_MasterListHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("masters-list-section-header"	)).Value;

			_GenerateAllMasters		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("generate-all-masters"	)).Value.ToString()	);

			// Reads the master ids the same way as the page ids, appending each stored Guid to
			// _MasterIdsToGenerate.
			OrderedList	masterIdsContainer	=	(OrderedList) AssociatedContext.GetEntry("master-ids-to-generate");
			foreach (Saveable entry in masterIdsContainer.Entries)
			{
				Scalar	scalar	=	(Scalar) entry;
				_MasterIdsToGenerate.Add((Guid) scalar.Value);
			}

			//----------
			_ShowNotes	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-notes"	)).Value.ToString()	);
			// The notes selections stay in their stored form here. The
			// NotesPropertyNameSelectObjects getter separately reconciles
			// _NotesPropertyNameSelectObjects against the document's field names.
			_TempSavingNotesPropertyNames	=	(OrderedList) AssociatedContext.GetEntry("notes-property-names");

			//----------
			_ShowScreenshot		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-screenshot"	)).Value.ToString()	);
			_ShowFootnotesOnScreenshot	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-footnoes-on-screenshot"	)).Value.ToString()	);
			_OptimizeScreenshot	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("optimize-screenshot"	)).Value.ToString()	);
			_ScreenshotHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("screenshot-section-header"	)).Value;

			//----------
			_ShowAnnotations	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-annotations"	)).Value.ToString()	);
			_AnnotationHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("annotations-section-header"	)).Value;
			// The annotation selections likewise stay in stored form, in
			// _TempSavingAnnoationPropertyNames.
			_TempSavingAnnoationPropertyNames	=	(OrderedList) AssociatedContext.GetEntry("annotation-property-names");
			_RemoveAnnotationColumnsWithNoData	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("remove-annotation-columns-with-no-data"	)).Value.ToString()	);
			_RemoveRowsWithNoAnnotationData	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("remove-rows-with-no-annotation-data"	)).Value.ToString()	);

			//----------
			_ShowInteractions	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-interactions"	)).Value.ToString()	);
			_InteractionHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("interactions-section-header"	)).Value;
			_IncludeLabelColumnForInteractions		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("include-label-column-for-interactions"	)).Value.ToString()	);

			//----------
			_ShowMastersOnPageList		=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-masters-on-page"	)).Value.ToString()	);
			_MastersOnPageListHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("master-list-header"	)).Value;

			//----------
			_ShowImagesWithRolloverOnPage	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-rollovers-on-page"	)).Value.ToString()	);
			_RolloverImagesHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("rollover-images-header"	)).Value;
			_DisplayedImageText		=	(string)	((Scalar) AssociatedContext.GetEntry("displayed-image-text"	)).Value;
			_RolloverImageText		=	(string)	((Scalar) AssociatedContext.GetEntry("rollover-image-text"	)).Value;

			//----------
			_ShowListItemsInComboBoxesOnPage	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-combobox-items-on-page"	)).Value.ToString()	);
			_ComboBoxesHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("comboboxes-header"	)).Value;

			_ShowListItemsInListBoxesOnPage	=	bool.Parse( ((Scalar) AssociatedContext.GetEntry("show-listbox-items-on-page"	)).Value.ToString()	);
			_ListBoxesHeaderText	=	(string)	((Scalar) AssociatedContext.GetEntry("listboxes-header"	)).Value;

			//----------
			_ShowDynamicPanelsOnPage	 = bool.Parse(	((Scalar)AssociatedContext.GetEntry("show-dynamic-panels-on-page"	)).Value.ToString());
			_DynamicPanelsHeaderText = (string)((Scalar)AssociatedContext.GetEntry("dynamic-panels-header")).Value;
		}

	}


	//--------------------------------------------------------------------------

}//namespace
