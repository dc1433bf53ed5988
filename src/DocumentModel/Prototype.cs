/*
 * Holds the export settings of an HTML prototype for a design document and writes that prototype
 * to disk. CommitObjectData and LoadObjectData move the settings to and from the persistence
 * context under fixed keys. The ElementFields getter brings the stored field list in line with the
 * document's property key on every read. Render writes the frameset start page, optional
 * guidelines, site tree, notes, shared resources, and one HTML file plus one script file per
 * sitemap page into DestinationFolder, then opens the start page in the default browser. Every
 * output name comes from a page name or the document name joined to DestinationFolder, so the
 * links written between the files resolve relative to that folder.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.Settings;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Export settings object persisted with the document. _Document is read by every generator and
	/// is set either by the first constructor or by LoadObjectData.
	/// </summary>
	internal class Prototype:PersistableObject
	{
		public Prototype(DesignDocument doc):base(doc)
		{
			_Document = doc;
		}
		/// <summary>
		/// This constructor leaves _Document null until LoadObjectData assigns it, so Render and
		/// ElementFields need that load to have run first.
		/// </summary>
		public Prototype(PersistableDocument doc, Guid id):base(doc, id)
		{
		}

		/// <summary>
		/// The field defaults to false, but LoadObjectData sets it to true when the stored document
		/// has no "show-guidelines" entry.
		/// </summary>
		private bool _ShowGuidelines = false;
		private DesignDocument _Document = null;

		bool _RichTextAsImage = false;
		public bool RichTextAsImage
		{
			get { return _RichTextAsImage; }
			set { _RichTextAsImage = value; }
		}

		public bool ShowGuidelines
		{
			get { return _ShowGuidelines; }
			set { _ShowGuidelines = value; }
		}

		#region property DestinationFolder
		/// <summary>
		/// Empty by default. Every output path is this value joined with "/", and GenerateFrameSet
		/// creates its file directly in it, so the folder must exist before Render.
		/// </summary>
		string _DestinationFolder = "";
		public string DestinationFolder
		{
			get
			{
				return _DestinationFolder;
			}
			set
			{
				_DestinationFolder = value;
			}		
		}
		#endregion

		/// <summary>
		/// Templates and resources are read from fixed places under the settings folder. The frame
		/// template is treated as plain text with placeholders, while the prototype template is
		/// parsed as XML once per page.
		/// </summary>
		string _FrameTemplatePath = ApplicationFiles.SettingsPath + @"\Prototype_Files\FrameTemplate.html";
		string _PrototypeTemplatePath = ApplicationFiles.SettingsPath + @"\Prototype_Files\PrototypeTemplate.xml";
		string _ResourcesFolder = ApplicationFiles.SettingsPath + @"\Prototype_Files\Resources";

		#region property ElementFields
		/// <summary>
		/// Holds SelectObject entries. Each entry's TextValue names a field, and its Selected flag
		/// is saved with it.
		/// </summary>
		ArrayList _ElementFields = new ArrayList();
		public ArrayList ElementFields//of SelectObjects
		{
			get
			{
				// Each read reconciles the list with the document's current property key before
				// returning it, so callers see fields added or removed since the last read;
				// _Document must already be set.
				InitializeElementFields();
				return _ElementFields;
			}
		}
		#endregion

		#region property ShowAnnotations
		bool _ShowAnnotations = true;
		public bool ShowAnnotations
		{
			get
			{
				return _ShowAnnotations;
			}
			set
			{
				_ShowAnnotations = value;
			}
		}
		#endregion
        
		#region property UseLabels
		bool _UseLabels = true;
		public bool UseLabels
		{
			get
			{
				return _UseLabels;
			}
			set
			{
				_UseLabels = value;
			}
		}
		#endregion

		#region property LinkStyle
		PrototypeLinkStyle _LinkStyle = PrototypeLinkStyle.DisplayMultipleTargetsOnly;
		public PrototypeLinkStyle LinkStyle
		{
			get
			{
				return _LinkStyle;
			}
			set
			{
				_LinkStyle = value;
			}
		}
		#endregion

		public override string TypeName
		{
			get { return "Quaratia:Prototype";}
		}

		#region CommitObjectData()
		/// <summary>
		/// Writes each setting as a keyed entry of the associated context, and LoadObjectData reads
		/// the same keys back, so renaming a key here needs the same change there. Booleans are
		/// stored through bool.ToString as "True" or "False".
		/// </summary>
		public override void CommitObjectData()
		{
			// save destination folder
			Scalar destinationFolderSaveEntry = new Scalar(_DestinationFolder, AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("destination-folder", destinationFolderSaveEntry);


			// save whether to show annotations
			Scalar showAnnotationsSaveEntry = new Scalar(_ShowAnnotations.ToString(), AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("show-annotations", showAnnotationsSaveEntry);


			// save whether to show rich text as image
			Scalar richTextAsImageSaveEntry = new Scalar(_RichTextAsImage.ToString(), AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("text-as-image", richTextAsImageSaveEntry);


			// save link style
			Scalar linkStyleSaveEntry = new Scalar(PrototypeLinkStyleFunctions.GetString(_LinkStyle), AssociatedContext.DocumentContext);
			// The link style is stored as the text from PrototypeLinkStyleFunctions.GetString and
			// read back through GetPrototypeLinkStyle.
			AssociatedContext.SaveEntry("link-style", linkStyleSaveEntry);


			// save design document
			ObjectReference designDocumentReference =
				new ObjectReference(_Document, AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("design-document", designDocumentReference);


			// save whether to show guidelines
			Scalar showGuidelinesSaveEntry = new Scalar(_ShowGuidelines.ToString(), AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("show-guidelines", showGuidelinesSaveEntry);

			// save whether to use labels
			Scalar useLabelsSaveEntry = new Scalar(_UseLabels.ToString(), AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("use-labels", useLabelsSaveEntry);


			// save element fields in order
			OrderedList elementFieldsList = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("element-fields", elementFieldsList);
			// Each field becomes a dictionary appended in list order. A PropertyName is stored by
			// its id, anything else by its ToString text, and both carry the Selected flag.
			foreach (SelectObject so in _ElementFields)
			{
				KeyedDictionary elementFieldInfo = new KeyedDictionary(AssociatedContext.DocumentContext);
				elementFieldsList.SaveEntry(elementFieldInfo);
				// save property name id
				if (so.Object is PropertyName)
				{
					elementFieldInfo.SaveEntry("element-type", "PropertyNameId");
					elementFieldInfo.SaveEntry("property-name-id", ((PropertyName)so.Object).PropertyNameId.ToString());
				}
				else
				{
					elementFieldInfo.SaveEntry("element-type", "String");
					elementFieldInfo.SaveEntry("element-string", so.Object.ToString());
				}
				elementFieldInfo.SaveEntry("selected", so.Selected.ToString());
			}

			// save empty name
			Scalar nameSaveEntry = new Scalar("", AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("name", nameSaveEntry);
		}
		#endregion

		#region LoadObjectData()
		/// <summary>
		/// Reads back the keys CommitObjectData writes. The destination folder, annotations, link
		/// style, design document and element field entries are cast without a null check, so they
		/// must be present; the guideline, text-as-image and label entries are optional and fall
		/// back to defaults.
		/// </summary>
		public override void LoadObjectData()
		{
			// load destination folder
			_DestinationFolder = (string)((Scalar)AssociatedContext.GetEntry("destination-folder")).Value;


			// load whether to show annotations
			_ShowAnnotations = !((Scalar)AssociatedContext.GetEntry("show-annotations")).Value.Equals("False");

			// load whether to show guidelines
			if (AssociatedContext.GetEntry("show-guidelines") != null)
			{
				// Any stored value other than the exact text "False" counts as true, so "false" or
				// "" both give true.
				_ShowGuidelines = !((Scalar)AssociatedContext.GetEntry("show-guidelines")).Value.Equals("False");
			}
			else
			{
				// A document saved without this key shows guidelines, unlike the field's own
				// default of false.
				_ShowGuidelines = true;
			}


			// load whether to show rich text as image
			if (AssociatedContext.GetEntry("text-as-image") != null)
			{
				_RichTextAsImage = !((Scalar)AssociatedContext.GetEntry("text-as-image")).Value.Equals("False");
			}
			else
			{
				_RichTextAsImage = false;
			}


			// load link style
			_LinkStyle = PrototypeLinkStyleFunctions.GetPrototypeLinkStyle((string)((Scalar)AssociatedContext.GetEntry("link-style")).Value);

			
			// laod design document
			_Document = 
				(DesignDocument)((ObjectReference)(AssociatedContext.GetEntry("design-document"))).ReferredObject;
			

			// load element fields in order
			OrderedList elementFieldsList = (OrderedList)AssociatedContext.GetEntry("element-fields");
			foreach (ObjectReference elementFieldReference in elementFieldsList.Entries)
			{
				// Entries are appended to the existing list in stored order. Each must be an
				// ObjectReference to a SelectObject, or the cast throws.
				_ElementFields.Add((SelectObject)elementFieldReference.ReferredObject);
			}

			// load whether to use labels
			if (AssociatedContext.GetEntry("use-labels") != null)
			{
				// When the key is missing, the current value is kept, which is true on a new
				// instance.
				_UseLabels = !((Scalar)AssociatedContext.GetEntry("use-labels")).Value.Equals("False");
			}
		}
		#endregion

		/// <summary>
		/// Builds the element field list from the "Quaratia::DiagramObject" property key, with
		/// "Label" as an extra plain-text field.
		/// </summary>
		private void InitializeElementFields()
		{
			DocumentPropertyKey specialKey = _Document.GetPropertyKey("Quaratia::DiagramObject");
			InitializeFields(_ElementFields, specialKey, new string[]{"Label"});
		}
		/// <summary>
		/// Brings fieldsArrayList in line with the names in specialFields followed by
		/// propertyKey.KeyNames. Missing names are appended as selected entries, and unknown or
		/// repeated entries are removed. Surviving entries keep their order and Selected flag, and
		/// names are compared with TextValue case-sensitively.
		/// </summary>
		private void InitializeFields(ArrayList fieldsArrayList, DocumentPropertyKey propertyKey, string[] specialFields)
		{
			int specialFieldsCount = specialFields.Length;
			string[] fieldNamesInGivenPropertyKey = 
				new string[propertyKey.KeyNames.Length + specialFieldsCount];
			// Special fields take the first slots, and the index test below relies on that to tell
			// them from key names. For example, specialFields {"Label"} and KeyNames
			// {"Title","Status"} give {"Label","Title","Status"}.
			for (int i = 0; i < specialFieldsCount; i++)
			{
				fieldNamesInGivenPropertyKey[i] = specialFields[i];
			}
			for (int i = specialFieldsCount; i < fieldNamesInGivenPropertyKey.Length; i++)
			{
				fieldNamesInGivenPropertyKey[i] = propertyKey.KeyNames[i - specialFieldsCount];
			}

			for (int i = 0; i < fieldNamesInGivenPropertyKey.Length; i++)
			{
				string currentField = fieldNamesInGivenPropertyKey[i];
				bool found = false;
				foreach (SelectObject so in fieldsArrayList)
				{
					if (so.TextValue.Equals(currentField))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					// Key names are added as the PropertyName taken from the key, while special
					// fields are added as plain strings.
					if (i >= specialFieldsCount)
					{
						fieldsArrayList.Add(new SelectObject(this.ContainingDocument, 
							propertyKey.GetPropertyName(currentField), true));
					}
					else
					{
						fieldsArrayList.Add(new SelectObject(this.ContainingDocument, currentField, true));
					}
				}
			}

			// remove fields that are no longer valid
			do
			{
				// Walks from the end so that RemoveAt(i) never shifts an index still to be
				// visited. For example, the list {"Label","Old","Title","Title","Status"} checked
				// against {"Label","Title","Status"} loses the second "Title" at i=3 and "Old" at
				// i=1, leaving three entries.
				for (int i = fieldsArrayList.Count - 1; i >= 0; i--)
				{
					string currentField = ((SelectObject)fieldsArrayList[i]).TextValue;
					bool contained = false;
					foreach (string fieldName in fieldNamesInGivenPropertyKey)
					{
						if (fieldName.Equals(currentField))
						{
							contained = true;
							break;
						}
					}
					// A repeat of an earlier entry goes too, so the loop ends.
					for (int k = 0; k < i && contained; k++)
					{
						// Stops at the first earlier entry with the same text and marks this one
						// for removal, so the first occurrence of a name is the one kept.
						contained = !((SelectObject)fieldsArrayList[k]).TextValue.Equals(currentField);
					}
					if (!contained)
					{
						fieldsArrayList.RemoveAt(i);
					}
				}
			}
			while(fieldNamesInGivenPropertyKey.Length < fieldsArrayList.Count);
		}

		/// <summary>
		/// GenerateFrameSet runs first and creates the start file directly in DestinationFolder,
		/// which throws if that folder is missing; the later steps create their own subfolders as
		/// needed.
		/// </summary>
		public void Render()
		{
			GenerateFrameSet();
			GenerateGuidelines();
			GenerateSiteTree();
			GenerateNotes();
			CopyPrototypeResources();
			GeneratePages();
			 
			// This is the same string InDestinationFolder returned in GenerateFrameSet, because
			// that helper returns the plain join rather than the resolved path.
			string filepath = _DestinationFolder + "/" + _Document.Name + "_Start.html";
			try
			{
				Process.Start("file://" + filepath.Replace(@"\", @"/"));
			}
			catch
			{
				MessageBox.Show(
					"The default browser was not able to open the prototype.\n" +
					"Please open " + filepath + " to view the prototype.");
			}
		}
		
		private void GeneratePages()
		{
			// Covers every node in Tree.All. Each page gets its own HtmlRenderingContext so that
			// markup does not carry over from the previous page.
			foreach (Node node in _Document.Sitemap.Tree.All)
			{
				Page page = _Document.Sitemap.GetPage(node);
				HtmlRenderingContext hrc = new HtmlRenderingContext();
				hrc.RichTextAsImage = _RichTextAsImage;

				// The page name goes through InDestinationFolder, so a name whose ".." segments
				// lead out of the destination folder throws here before anything is written.
				string pageFolderPath = InDestinationFolder(page.Name + "_files");
				if (!Directory.Exists(pageFolderPath))
					Directory.CreateDirectory(pageFolderPath);

				// The HTML file is written first, and the script file then receives the same
				// context after the HTML rendering has filled it.
				GenerateHTMLFile(page, hrc, pageFolderPath);
				GenerateScriptFile(page, hrc, pageFolderPath);
			}
		}

		private void GenerateScriptFile(Page page, HtmlRenderingContext hrc, string pageFolderPath)
		{
			XmlDocument xd = new XmlDocument();
			// The template is loaded again for each page, so the generator gets a new XmlDocument
			// every time.
			xd.Load(_PrototypeTemplatePath);

			string filepath = pageFolderPath + "/ubiquity_script.js";

			// File.Create followed by Close creates or truncates the file, and CreateText then
			// opens it again and overwrites it.
			FileStream fs = File.Create(filepath);
			fs.Close();

			StreamWriter sw = File.CreateText(filepath);

			// Passes the _ElementFields field rather than the ElementFields property, so the list
			// is used as last loaded or last reconciled.
			sw.Write(PageScriptGenerator.GeneratePageScript(_Document, page, xd, pageFolderPath, _ShowAnnotations, _UseLabels, _ElementFields, _LinkStyle, hrc));
			sw.Close();
		}

		private void GenerateHTMLFile(Page page, HtmlRenderingContext hrc, string pageFolderPath)
		{
			string filepath = InDestinationFolder(page.Name + ".html");

			FileStream fs = File.Create(filepath);
			fs.Close();
	
			StreamWriter sw = File.CreateText(filepath);

			hrc.Html.Append("<HTML><HEAD><meta http-equiv=\"content-type\" content=\"text-html; charset=utf-8\"></HEAD><BODY>");
			
			// Template objects are rendered before the page's own objects, so their markup comes
			// first in the body.
			if (page.Diagram.ActiveTemplate != null)
			{
				foreach (DiagramObject targetObj in page.Diagram.ActiveTemplate.Diagram.DiagramObjects)
				{
					RenderDiagramObjectHTML(targetObj, null, hrc, pageFolderPath);
				}
			}
			foreach (DiagramObject targetObj in page.Diagram.DiagramObjects)
			{
				RenderDiagramObjectHTML(targetObj, null, hrc, pageFolderPath);
			}
			
			hrc.Html.Append("</BODY></HTML>");
			// Inserts the script reference before the closing body tag. The path is relative to
			// the page file and points into the "<page>_files" folder that GeneratePages created.
			hrc.Html.Replace("</BODY>", "<SCRIPT src=\"" + EscapeHtml(page.Name) +"_files/ubiquity_script.js" + "\"></SCRIPT></BODY>");
			
			sw.Write(hrc.Html.ToString());
			sw.Close();
		}

		/// <summary>
		/// Descends through reference and template objects until it reaches objects that render
		/// themselves. Children of a reference get that reference as their containing reference,
		/// and children of a template get null.
		/// </summary>
		private void RenderDiagramObjectHTML(DiagramObject dObj, ReferenceDiagramObject containingReference, HtmlRenderingContext hrc, string pageFolderPath)
		{
			//keep traversing to get to leaf nodes (since only leaf nodes can render themselves)
			if (typeof(ReferenceDiagramObject).IsInstanceOfType(dObj))
			{
				ReferenceDiagramObject refObj = (ReferenceDiagramObject)dObj;

				//render contained reference
				foreach (DiagramObject child in refObj.ContainedReference.Diagram.DiagramObjects)
				{
					RenderDiagramObjectHTML(child, refObj, hrc, pageFolderPath);
				}
			}
			else if (typeof(TemplateDiagramObject).IsInstanceOfType(dObj))
			{
				TemplateDiagramObject templateObj = (TemplateDiagramObject)dObj;

				//render contained reference
				foreach (DiagramObject child in templateObj.ContainedReference.Diagram.DiagramObjects)
				{
					RenderDiagramObjectHTML(child, null, hrc, pageFolderPath);
				}
			}
			else
			{
				hrc.ContainingReference = containingReference;
				hrc.CurrentObject = dObj;
				// ResourcePath is the text after the last "/", so "C:\out/Home_files" yields
				// "Home_files". The "/" is always there because InDestinationFolder joins with it.
				hrc.ResourcePath = pageFolderPath.Substring(pageFolderPath.LastIndexOf("/") + 1, pageFolderPath.Length - pageFolderPath.LastIndexOf("/") - 1);
				hrc.FullResourcePath = pageFolderPath;

				try
				{
					// An exception from one object is swallowed so that the rest of the page still
					// renders.
					dObj.Render(new DiagramRenderingContext(hrc, DiagramRenderType.Html));
				}
				catch (Exception)
				{
					//do nothing because this is a final version exporter (any error will be ignored)
				}
			}
		}
		
		/// <summary>
		/// Copies only the files at the top level of the settings Resources folder, overwriting
		/// copies left from an earlier render.
		/// </summary>
		private void CopyPrototypeResources()
		{
			// create Resources folder
			string resourcesFolderPath = _DestinationFolder + "\\Resources";
			if (!Directory.Exists(resourcesFolderPath))
				Directory.CreateDirectory(resourcesFolderPath);

			// put all the include files into the Resources folder
			foreach (string filePath in Directory.GetFiles(_ResourcesFolder))
			{
				// fileName keeps its leading backslash, so "...\Resources\doc.gif" gives
				// "\doc.gif". That is why it is appended to the folder path without a separator.
				string fileName = filePath.Substring(filePath.LastIndexOf(@"\"), 
					filePath.Length - filePath.LastIndexOf(@"\"));
				File.Copy(filePath, resourcesFolderPath + fileName, true);
				// Clears attributes such as read-only on the copy so that a later render can
				// overwrite it.
				File.SetAttributes(resourcesFolderPath + fileName, FileAttributes.Normal);
			}
		}

		/// <summary>
		/// Lists the root's direct children as top-level entries; the root node itself gets no
		/// entry.
		/// </summary>
		private void GenerateSiteTree()
		{
			string filepath = _DestinationFolder + "/SiteTree.html";

			FileStream fs = File.Create(filepath);
			fs.Close();

			string html = "";

			html += 
				"<HTML><HEAD><meta http-equiv=\"content-type\" content=\"text-html; charset=utf-8\"><STYLE>" +
				"a{font-family:arial;font-size:10pt;text-decoration:none;color:#000099}" +
				"</STYLE></HEAD>\r\n" +
				"<BODY style='background-color:#EEEEFF'>\r\n" +
				"<A href=# onclick='parent.CloseSitemap()' style='font-size:8pt'>Close Frames</A><br><br>\r\n";

			AddScript(ref html);

			Node[] nodeChildren = _Document.Sitemap.Tree.Children;
			foreach (Node child in nodeChildren)
			{
				AddNode(child, ref html, true);
			}

			html += "</BODY></HTML>";

			StreamWriter sw = File.CreateText(filepath);
			sw.Write(html);
			sw.Close();
		}

		private void GenerateNotes()
		{
			string filepath = _DestinationFolder + "/Notes.html";

			FileStream fs = File.Create(filepath);
			fs.Close();

			string html = "";

			html += 
				"<HTML><HEAD><meta http-equiv=\"content-type\" content=\"text-html; charset=utf-8\">\r\n";

			AddNotesScript(ref html);

			html += 
				"</HEAD>" +
				"<BODY style='font-family: arial; font-size: 12px; background-color:#EEEEFF;'></BODY></HTML>";

			StreamWriter sw = File.CreateText(filepath);
			sw.Write(html);
			sw.Close();
		}

		private void AddNotesScript(ref string html) 
		{
			html += 
				"\r\n<SCRIPT LANGUAGE=\"JavaScript\">\r\n" +
				"\r\n" +
				"function ShowNotes(id)\r\n" +
				"{\r\n" +
				"\tswitch(id) \r\n" +
				"\t{";
			
			// Visits pages depth first and skips nodes that have no page.
			Node[] depthFirstNodeList = _Document.Sitemap.Tree.DepthFirstNodeList;
			foreach (Node node in depthFirstNodeList)
			{
				Page page = _Document.Sitemap.GetPage(node);
				if (page != null)
				{
					// The "&" is replaced first, so the entities added afterwards are not escaped
					// again. The double-space replace runs twice because one pass leaves odd runs.
					// For example, three spaces become "&nbsp;  " after the first pass and
					// "&nbsp;&nbsp; " after the second.
					string htmlNotes = page.Notes.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
						.Replace("\r\n", "<BR>").Replace("\"", "&quot;")
						.Replace("  ", "&nbsp; ").Replace("  ", "&nbsp; ");
					html += 
						"\r\n" +
						"case \"" + EscapeScriptString(page.Name.Replace(" ", "")) + "\":\r\n" + 
						"document.body.innerHTML = \"" + EscapeScriptString("<B>" + EscapeHtml(page.Name) + "</B><BR><BR>" + htmlNotes) + "\";\r\n" +
						"break;";
				}
			}

			html +=
				"\r\n" +
				"default:\r\n" +
				"document.body.innerHTML = \"\"\r\n" +
				"\t}\r\n" +
				"}\r\n" +
				"</SCRIPT>";
		}

		/// <summary>
		/// Writes one table per node. A branch gets a toggle link and its children nested inside
		/// its DIV, while a leaf gets only its page link. isRoot suppresses the indent cell, so
		/// only non-root leaves get the 30-pixel cell and non-root branches the 13-pixel one.
		/// </summary>
		private void AddNode(Node pageNode, ref string html, bool isRoot)
		{
			string pageName = _Document.Sitemap.GetPage(pageNode).Name;
			string pageId = pageName.Replace(" ", "");

			html += 
				"\r\n" +
				"<TABLE BORDER=\"0\" cellspacing=\"0\" cellpadding=\"0\">\r\n" +
				"\t<TR>";
			
			if (pageNode.IsLeafNode)
			{
				if (!isRoot)
				{
					  html += 
						"\r\n" +
						"\t\t<TD WIDTH=\"30\" nowrap>&nbsp;</TD>";
				}

				html += 
					"\r\n" +
					"\t\t<TD nowrap><A href=\"" + EscapeHtml(pageName) + ".html\" target=\"mainFrame\">" +
					"<IMG SRC=\"Resources/doc.gif\" align=absMiddle border=0>" +
					"<SPAN id=\"" + EscapeHtml(pageId) + "\">" + EscapeHtml(pageName) + "</SPAN></A>" + 
					"<DIV id=\"" + pageNode.UniqueIdentifierForScript + "\">";
			}
			else
			{
				if (!isRoot)
				{
					  html += 
						"\r\n" +
						"\t\t<TD WIDTH=\"13\" nowrap>&nbsp;</TD>";
				}

				html +=
					"\r\n" +
					"\t\t<TD nowrap>" +
					"<A onClick=\"ToggleDiv(this, '" + pageNode.UniqueIdentifierForScript + "')\">" +
					"<IMG SRC=\"Resources/minus.gif\"></A>&nbsp;&nbsp;" +
					"<A href=\"" + EscapeHtml(pageName) + ".html\" target=\"mainFrame\">" +
					"<IMG SRC=\"Resources/doc.gif\" align=absMiddle border=0>" +
					"<SPAN id=\"" + EscapeHtml(pageId) + "\">" + EscapeHtml(pageName) + "</SPAN></A>" + 
					"<DIV id=\"" + pageNode.UniqueIdentifierForScript + "\">";

				Node[] nodeChildren = pageNode.Children;
				foreach (Node child in nodeChildren)
				{
					AddNode(child, ref html, false);
				}
			}

			html += 
				"\r\n" +
				"\t\t\t</DIV>\r\n" +
				"\t\t</TD>\r\n" +
				"\t</TR>\r\n" +
				"</TABLE>";
		}

		/// <summary>
		/// image1 preloads plus.gif before the first collapse. highlight keeps the last highlighted
		/// element in currentPage and resets its style before styling the new one, looking elements
		/// up by id, such as the SPAN ids AddNode writes.
		/// </summary>
		private void AddScript(ref string html)
		{
			html += 
				"\r\n" +
				"<SCRIPT LANGUAGE=\"JavaScript\">\r\n" +
				"image1 = new Image();\r\n" +
				"image1.src = 'Resources/plus.gif';\r\n" +
				"\r\n" +
				"function CloseSitemap()\r\n" +
				"{\r\n" +
				"\tparent.URL = parent.mainFrame.URL\r\n" +
				"}\r\n" +
				"\r\n" +
				"function ToggleDiv(node, id)\r\n" +
				"{\r\n" +
				"\tsibling = document.getElementById(id);\r\n" +
				"\tif (sibling.style.display == 'none')\r\n" +
				"\t{\r\n" +
				"\t\tif (node.children.length > 0)\r\n" +
				"\t\t{\r\n" +
				"\t\t\tif (node.children.item(0).tagName == \"IMG\")\r\n" +
				"\t\t\t{\r\n" +
				"\t\t\t\tnode.children.item(0).src = \"Resources/minus.gif\";\r\n" +
				"\t\t\t}\r\n" +
				"\t\t}\r\n" +
				"\r\n" +
				"\t\tsibling.style.display = '';\r\n" +
				"\t}\r\n" +
				"\telse\r\n" +
				"\t{\r\n" +
				"\t\tif (node.children.length > 0)\r\n" +
				"\t\t{\r\n" +
				"\t\t\tif (node.children.item(0).tagName == \"IMG\")\r\n" +
				"\t\t\t{\r\n" +
				"\t\t\t\tnode.children.item(0).src = \"Resources/plus.gif\";\r\n" +
				"\t\t\t}\r\n" +
				"\t\t}\r\n" +
				"\t\tsibling.style.display = 'none';\r\n" +
				"\t}\r\n" +
				"}\r\n" +
				"\r\n" +
				"var currentPage = null;\r\n" +
				"\r\n" +
				"function highlight(id)\r\n" +
				"{\r\n" +
				"\tif (currentPage != null)\r\n" +
				"\t{\r\n" +
				"\t\tcurrentPage.style.backgroundColor = '#EEEEFF';\r\n" +
				"\t\tcurrentPage.style.paddingLeft = '0px';\r\n" +
				"\t\tcurrentPage.style.paddingRight = '0px';\r\n" +
				"\t\tcurrentPage.style.border = '0px solid #666666';\r\n" +
				"\t}\r\n" +
				"\t\r\n" +
				"\tcurrentPage = document.getElementById(id);\r\n" +
				"\tcurrentPage.style.backgroundColor = '#DDDDDD';\r\n" +
				"\tcurrentPage.style.paddingLeft = '3px';\r\n" +
				"\tcurrentPage.style.paddingRight = '3px';\r\n" +
				"\tcurrentPage.style.border = '1px solid #666666';\r\n" +
				"}\r\n" +
				"\r\n" +
				"</SCRIPT>";
		}

		/// <summary>
		/// Guidelines.html is written only when ShowGuidelines is set, and GenerateFrameSet links
		/// it under the same condition.
		/// </summary>
		private void GenerateGuidelines()
		{
			if(ShowGuidelines)
			{
				string filepath = _DestinationFolder + "/Guidelines.html";

				FileStream fs = File.Create(filepath);
				fs.Close();

				string html = "";
				html += 
					"<HTML><BODY style=\"background-color:#EEEEFF;\"><HEAD><STYLE>a{font-family:arial;font-size:10pt;text-decoration:underline;color:#000099}</STYLE></HEAD>\r\n" +
					"<span style=\"font-family:arial;font-size:10pt;font-weight:bold\">Design Checklists</span><br>\r\n";
				AddGuidelines(ref html);
				html += "</BODY></HTML>";

				StreamWriter sw = File.CreateText(filepath);
				sw.Write(html);
				sw.Close();
			}
		}

		private void AddGuidelines(ref string html) 
		{
			XmlDocument xDoc = new XmlDocument();

			// Reads GUIguidePrototype.xml from the application's startup folder, not from the
			// settings folder.
			string dataSourcePath = Application.StartupPath + "\\GUIguidePrototype.xml";
			xDoc.Load(dataSourcePath);

			XmlElement root = (XmlElement)xDoc.GetElementsByTagName("Help")[0];
			XmlNodeList categories = root.GetElementsByTagName("Category");

			foreach (XmlElement category in categories)
			{
				string categoryName = category.GetAttribute("Name");

				html += 
					"\r\n<div style=\"font-family:arial;font-weight:bold;font-size:9pt;padding-left:4px;line-height:20pt\">" +
					categoryName + "</div>\r\n";

				// GetElementsByTagName searches all descendants of the category, not only its
				// direct children.
				XmlNodeList responses = category.GetElementsByTagName("Response");
				foreach (XmlElement response in responses)
				{
					XmlElement target = (XmlElement)response.GetElementsByTagName("Target")[0];
					XmlElement message = (XmlElement)response.GetElementsByTagName("Message")[0];
					
					// The URL goes through ProcessStencil with the ClassicSettings values before
					// it is written into the link.
					string targetUrl = ClassicFunctions.ProcessStencil(target.GetAttribute("Url"), ClassicSettings.CompanySpecific, ClassicSettings.Location, ClassicSettings.UserId);
					string targetLabel = target.InnerText;
					// InnerXml keeps the message's own markup, so it is inserted into the page as
					// HTML without escaping.
					string messageText = message.InnerXml;

					html += 
						"\r\n<div style=\"font-family:arial;font-size:9pt;padding-left:7px;padding-bottom:9px\">";

					// Empty parts are left out, but a response with neither a message nor a label
					// still produces an empty div.
					if (messageText.Length > 0)
					{
						html += messageText + "<BR>";
					}
					if (targetLabel.Length > 0)
					{
						html += "<a target=_blank href=\"" + targetUrl + "\">" + targetLabel + "</a>";
					}
					
					html += "</div>\r\n";
				}
			}
		}

		/// <summary>
		/// Resolves both the folder and the joined path to full paths and compares the prefix
		/// case-insensitively. The trailing separator on the folder keeps a sibling path such as
		/// "C:\out2\x" from matching "C:\out\". Returns the plain join rather than the full path.
		/// </summary>
		private string InDestinationFolder(string relativePath)
		{
			string basePath = Path.GetFullPath(_DestinationFolder + "/");
			string fullPath = Path.GetFullPath(_DestinationFolder + "/" + relativePath);
			if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new IOException("The name " + relativePath + " leads outside the destination folder.");
			return _DestinationFolder + "/" + relativePath;
		}

		private static string EscapeHtml(string text)
		{
			return System.Net.WebUtility.HtmlEncode(text);
		}

		private static string EscapeScriptString(string text)
		{
			StringBuilder sb = new StringBuilder(text.Length);
			foreach (char c in text)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
					sb.Append(c);
				else
					sb.Append("\\u").Append(((int)c).ToString("x4"));
			}
			return sb.ToString();
		}

		private void GenerateFrameSet()
		{
			string filepath = InDestinationFolder(_Document.Name + "_Start.html");

			FileStream fs = File.Create(filepath);
			fs.Close();

			StreamReader sr = File.OpenText(_FrameTemplatePath);
			string template = sr.ReadToEnd();
			sr.Close();

			// The first-page link is filled only when the root has children; otherwise the
			// placeholder stays in the output as written.
			if (!_Document.Sitemap.Tree.IsLeafNode)
			{
				// Points at the root's first child, which is also the first entry in
				// SiteTree.html.
				template = template.Replace("{Ubiquity:FirstPage.Path}", 
					EscapeHtml(_Document.Sitemap.GetPage(_Document.Sitemap.Tree.Children[0]).Name + ".html")); 
			}
			// With guidelines shown, the left frame is split 50/50 between the site tree and the
			// guidelines; otherwise it holds the site tree alone.
			if (_ShowGuidelines)
			{
				template = template.Replace("{Ubiquity:LeftFrame.HTML}", 
					"<frameset rows=\"50%,50%\" frameborder=\"YES\" border=\"0\" framespacing=\"0\">" +
					"\r\n\t\t\t<frame name=\"topFrame\" src=\"SiteTree.html\">" +
					"\r\n\t\t\t<frame name=\"bottomFrame\" src=\"Guidelines.html\">" +
					"\r\n\t\t</frameset>");
			}
			else
			{
				template = template.Replace("{Ubiquity:LeftFrame.HTML}", 
					"<frame name=\"topFrame\" src=\"SiteTree.html\">");
			}
			
			StreamWriter sw = File.CreateText(filepath);
			sw.Write(template);
			sw.Close();
		}
	}
}
