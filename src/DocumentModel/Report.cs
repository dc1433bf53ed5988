/*
 * Holds a report's settings and saves them with the document: the report path, owning design
 * document, guideline flag, document count, element table field choices, and the preface,
 * postscript and template files kept in the temporary folder. The element field list is synced
 * with the design document's diagram object property key each time ElementTableFields is read. New
 * keys are added as selected entries, and entries whose text no longer matches a field are
 * dropped.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using System.Collections;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// This class holds all the configuration data for an Quaratia Specification.
	/// </summary>
	internal class Report : PersistableObject
	{
		private DesignDocument _Document;
		private bool _Optimized;
		private string _ReportPath = "";
		/// <summary>
		/// These are the same temporary paths used by Word2000SpecificationGeneratorConfiguration.
		/// </summary>
		private string _PrefaceDocPath = ApplicationFiles.RunningInstanceTemporaryPath+"/PrefaceDoc.doc";
		private string _PostscriptDocPath = ApplicationFiles.RunningInstanceTemporaryPath+"/PostscriptDoc.doc";
		private string _TemplateDocPath = ApplicationFiles.RunningInstanceTemporaryPath + "/QuaratiaTemplate.dot";
		
		private ArrayList _ElementFields = new ArrayList();
		private bool _ShowGuidelines = true;
		/// <summary>
		/// Defaults to 1 and is also restored as 1 when a saved document has no number-docs entry.
		/// </summary>
		private int _NumberDocs = 1;

		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="doc">Design document the report belongs to.</param>
		public Report(DesignDocument doc)
			: base(doc)
		{
			// Only this constructor sets _Document. The Guid constructor leaves it for
			// LoadObjectData to restore.
			this._Document = doc;
		}

		public Report(PersistableDocument doc, Guid id)
			: base(doc, id)
		{
		}

		/// <summary>
		/// Preview under this document.
		/// </summary>
		public DesignDocument CurrentDocument
		{
			get
			{
				return this._Document;
			}
		}
	
		public int NumberDocs
		{
			get
			{
				return this._NumberDocs;
			}
			set
			{
				this._NumberDocs = value;
			}
		}

		public bool Optimized
		{
			get
			{
				return this._Optimized;
			}
			set
			{
				this._Optimized = value;
			}
		}

		/// <summary>
		/// Report Path
		/// </summary>
		public string ReportPath
		{
			get
			{
				return this._ReportPath;
			}
			set
			{
				this._ReportPath = value;
			}
		}
		
		public string PrefaceDocPath
		{
			get { return this._PrefaceDocPath; }
		}

		public string PostscriptDocPath
		{
			get { return this._PostscriptDocPath; }
		}

		public string TemplateDocPath
		{
			get{ return _TemplateDocPath; }
		}

		/// <summary>
		/// Returns the list as it stands, without the sync that ElementTableFields performs.
		/// </summary>
		public ArrayList ElementTableFieldsNoInitialize
		{
			get { return this._ElementFields; }
		}

		public bool ElementTableShow
		{
			get { return true;}
		}

		
		/// <summary>
		/// Reading this runs InitializeElementFields, which needs _Document to be set and may add
		/// or remove entries on each read.
		/// </summary>
		public ArrayList ElementTableFields
		{
			get
			{
				InitializeElementFields();
				return this._ElementFields;
			}
			// The setter stores the list as given; it is synced only on the next read.
			set
			{
				this._ElementFields = value;
			}
		}

		public bool ShowGuidelines
		{
			get { return this._ShowGuidelines; }
			set { this._ShowGuidelines = value; }
		}
	
		#region Document Methods

		/// <summary>
		/// UI can use this to present a Type name for object in a user interface.
		/// </summary>
		public override string TypeName
		{
			get { return "Quaratia:Report"; }
		}

		/// <summary>
		/// Call base if overriding.  Stores the data for a document object.
		/// </summary>
		public override void CommitObjectData()
		{			
			this.AssociatedContext.SaveEntry("report-path", new Scalar(this._ReportPath, this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("design-document", new ObjectReference(this._Document, this.AssociatedContext.DocumentContext));
			// bool.ToString gives "True" or "False", and LoadObjectData compares against the exact
			// text "False".
			this.AssociatedContext.SaveEntry("show-guidelines", new Scalar(this._ShowGuidelines.ToString(), this.AssociatedContext.DocumentContext));
			this.AssociatedContext.SaveEntry("number-docs", new Scalar(this._NumberDocs, this.AssociatedContext.DocumentContext));

			// The list is registered first and then filled; each field becomes one dictionary, in
			// list order.
			OrderedList fields = new OrderedList(this.AssociatedContext.DocumentContext);
			this.AssociatedContext.SaveEntry("element-fields", fields);
			foreach(SelectObject selectObject in this._ElementFields)
			{
				KeyedDictionary dict = new KeyedDictionary(this.AssociatedContext.DocumentContext);
				fields.SaveEntry(dict);
				// A PropertyName field is stored by its PropertyNameId. Any other field object is
				// stored through its ToString text.
				if(selectObject.Object is PropertyName)
				{
					dict.SaveEntry("element-type", "PropertyNameId");
					dict.SaveEntry("property-name-id", ((PropertyName) selectObject.Object).PropertyNameId.ToString());
				}
				else
				{
					dict.SaveEntry("element-type", "String");
					dict.SaveEntry("element-string", selectObject.Object.ToString());
				}
				dict.SaveEntry("selected", selectObject.Selected.ToString());
			}

			// Each existing file is stored whole as binary data; a missing file leaves its entry
			// absent.
			if(File.Exists(_PrefaceDocPath))
			{
				FileStream fs = File.OpenRead(_PrefaceDocPath);
				byte[] prefaceBytes = new byte[fs.Length];
				fs.Read(prefaceBytes, 0, (int) fs.Length);
				MemoryStream prefaceStream = new MemoryStream();
				prefaceStream.Write(prefaceBytes, 0, prefaceBytes.Length);

				this.AssociatedContext.SaveEntry("preface", new BinaryData(prefaceStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}

			if(File.Exists(_PostscriptDocPath))
			{
				FileStream fs = File.OpenRead(_PostscriptDocPath);
				byte[] postscriptBytes = new byte[fs.Length];
				fs.Read(postscriptBytes, 0, (int) fs.Length);
				MemoryStream postscriptStream = new MemoryStream();
				postscriptStream.Write(postscriptBytes, 0, postscriptBytes.Length);

				this.AssociatedContext.SaveEntry("postscript", new BinaryData(postscriptStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}

			if(File.Exists(_TemplateDocPath))
			{
				FileStream fs = File.OpenRead(_TemplateDocPath);
				byte[] templateBytes = new byte[fs.Length];
				fs.Read(templateBytes, 0, (int) fs.Length);
				MemoryStream templateStream = new MemoryStream();
				templateStream.Write(templateBytes, 0, templateBytes.Length);

				this.AssociatedContext.SaveEntry("template", new BinaryData(templateStream, this.AssociatedContext.DocumentContext));
				fs.Close();
			}

			// The name entry is always saved as an empty string.
			this.AssociatedContext.SaveEntry("name", new Scalar("", this.AssociatedContext.DocumentContext));
		}

		/// <summary>
		/// Call base if overriding.  Reloads the data for a document object.
		/// </summary>
		public override void LoadObjectData()
		{
			this._ReportPath = (string) ((Scalar) this.AssociatedContext.GetEntry("report-path")).Value;
			this._Document = (DesignDocument)((ObjectReference) this.AssociatedContext.GetEntry("design-document")).ReferredObject;

			if(this.AssociatedContext.GetEntry("show-guidelines") != null)
			{
				// Only the exact value "False" turns guidelines off. Any other stored value, or no
				// entry at all, leaves them on.
				this._ShowGuidelines = (((Scalar) (this.AssociatedContext.GetEntry("show-guidelines"))).Value.Equals("False")) ? false : true;
			}
			else
			{
				this._ShowGuidelines = true;
			}

			OrderedList fields = (OrderedList) this.AssociatedContext.GetEntry("element-fields");
			// Each entry is cast to an ObjectReference whose referred object is a SelectObject,
			// and it is appended to _ElementFields.
			foreach(Saveable saveable in fields.Entries)
			{
				ObjectReference reference = (ObjectReference) saveable;
				this._ElementFields.Add((SelectObject) reference.ReferredObject);
			}

			if(this.AssociatedContext.GetEntry("number-docs") != null)
				this._NumberDocs = (int) ((Scalar) this.AssociatedContext.GetEntry("number-docs")).Value;
			else
				this._NumberDocs = 1;

			// A present entry overwrites the temporary file; an absent one deletes any leftover
			// file from a previously loaded document.
			if(this.AssociatedContext.GetEntry("preface") != null)
			{
				Stream prefaceStream = ((BinaryData) this.AssociatedContext.GetEntry("preface")).Data;
				FileStream fs = File.Create(_PrefaceDocPath);
				byte[] bytes = new byte[prefaceStream.Length];
				prefaceStream.Read(bytes, 0, (int) prefaceStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else if(File.Exists(_PrefaceDocPath))
			{
				File.Delete(_PrefaceDocPath);
			}

			if(this.AssociatedContext.GetEntry("postscript") != null)
			{
				Stream postscriptStream = ((BinaryData) this.AssociatedContext.GetEntry("postscript")).Data;
				FileStream fs = File.Create(_PostscriptDocPath);
				byte[] bytes = new byte[postscriptStream.Length];
				postscriptStream.Read(bytes, 0, (int) postscriptStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else if(File.Exists(_PostscriptDocPath))
			{
				File.Delete(_PostscriptDocPath);
			}

			Version v = this.AssociatedContext.DocumentContext.DocumentVersion;
			if(this.AssociatedContext.GetEntry("template") != null && !(v.Major == 3 && v.Minor == 0 && v.Build == 0 && v.Revision == 0))
			{
				Stream templateStream = ((BinaryData) this.AssociatedContext.GetEntry("template")).Data;
				FileStream fs = File.Create(_TemplateDocPath);
				byte[] bytes = new byte[templateStream.Length];
				templateStream.Read(bytes, 0, (int) templateStream.Length);
				fs.Write(bytes, 0, bytes.Length);
				fs.Close();
			}
			else
			{
				// The true argument allows the copy to overwrite an existing temporary template.
				File.Copy(Application.StartupPath+"\\QuaratiaTemplate.dot", _TemplateDocPath, true);
			}
		}

		#endregion
	
		private void InitializeElementFields()
		{
			// The special fields Label and Link always lead the wanted list, ahead of the property
			// key's names.
			DocumentPropertyKey pk = this._Document.GetPropertyKey("Quaratia::DiagramObject");

			InitializeFields(this._ElementFields, pk, new string[]{"Label", "Link"});
		}

		private void InitializeFields(ArrayList fieldsArrayList, DocumentPropertyKey propertyKey, string[] specialFields)
		{
			// Worked example: specials [Label, Link] and KeyNames [Owner] give the wanted fields
			// [Label, Link, Owner].
			int numSpecialFields = specialFields.Length;

			string[] fields = new string[propertyKey.KeyNames.Length+numSpecialFields];
			for(int i=0;i<numSpecialFields;i++)
			{
				fields[i] = specialFields[i];
			}
			for(int i=numSpecialFields; i<fields.Length; i++)
			{
				fields[i] = propertyKey.KeyNames[i-numSpecialFields];
			}

			//Add types that don't exist.
			for(int i=0; i<fields.Length; i++)
			{	
				string field = fields[i];
				bool fieldExists = false;
				foreach(SelectObject so in fieldsArrayList)
				{
					if(so.TextValue.Equals(field))
					{
						fieldExists = true;
						break;
					}
				}

				// Missing fields are appended as selected entries. Specials are stored as plain
				// strings, and key names are stored as PropertyName objects from the key. Existing
				// entries keep their order.
				if(!fieldExists)
				{
					// Indexes at or past numSpecialFields come from KeyNames.
					if(i >= numSpecialFields)
					{
						fieldsArrayList.Add(new SelectObject(this.ContainingDocument, propertyKey.GetPropertyName(field), true));
					}
					else
					{
						fieldsArrayList.Add(new SelectObject(this.ContainingDocument, field, true));
					}
				}
			}

			// Remove items that don't exist.
			int j;
			// Removal scans from the end so that RemoveAt never shifts entries not yet checked.
			// Worked example: with wanted [Label, Link] and list [Label, Old, Label], Link is
			// appended first. The pass then drops the repeated Label at index 2 and Old at index
			// 1, leaving [Label, Link], whose count of 2 ends the loop.
			do
			{
				for(j=fieldsArrayList.Count-1; j>=0; j--)
				{
					string text = ((SelectObject) fieldsArrayList[j]).TextValue;
					
					bool stillValid = false;
					foreach(string field in fields)
					{
						if(field.Equals(text))
						{
							stillValid = true;
							break;
						}
					}
					// A repeat of an earlier entry goes too, so the loop ends.
					for(int k = 0; k < j && stillValid; k++)
					{
						// Only earlier indexes are compared, so the first copy of a text is kept
						// and later copies are removed.
						stillValid = !((SelectObject) fieldsArrayList[k]).TextValue.Equals(text);
					}
				
					if(!stillValid)
					{
						fieldsArrayList.RemoveAt(j);
					}
				}
			}
			while(fields.Length < fieldsArrayList.Count);
		}
	}
}
