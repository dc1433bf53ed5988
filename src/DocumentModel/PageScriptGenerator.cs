/*
 * Builds a page's script by concatenating CDATA fragments from a template XmlDocument, picked by
 * element tag name, with placeholders filled from the design document. GeneratePageScript sets
 * static context fields (document, page, annotation, element id, link target, key name) before
 * each AppendToSpec call, and PopulateData reads those fields to decide which placeholders to
 * replace. Output runs in a fixed order: page fragments, one field fragment per non-empty page
 * property, the page preview, and then, for each collected diagram element, its init, annotation
 * and hyperlink fragments. The context lives in static fields, so every call shares it.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    /// <summary>
    /// Builds the script for a prototype page from the CDATA fragments of a template document.
    /// </summary>
    internal class PageScriptGenerator
    {
        private const float WFTOPOFFSET = 20f;
        private const float WFLEFTOFFSET = -25f;

        #region Private Fields

        /// <summary>
        /// Context read by PopulateData; GeneratePageScript assigns these before each fragment is
        /// appended, and PopulateData fills only the placeholder groups whose context is non-null.
        /// </summary>
        private static DesignDocument _Document = null;
        private static Page _Page = null;
        private static Annotation _Annotation = null;
        private static string _DiagramObjectID = "";
        private static Target _Target = null;
        /// <summary>
        /// Property key for the current field fragment; an empty string means no Field or
        /// FieldValue substitution happens.
        /// </summary>
        private static string KeyName = "";

        #endregion

        #region Private Methods

        /// <summary>
        /// Casts the element's first child to a CDATA section, so a non-CDATA first child throws
        /// InvalidCastException and an empty element throws NullReferenceException when Value is
        /// read.
        /// </summary>
        private static string GetCData(XmlElement x)
        {
            XmlCDataSection cdata = (XmlCDataSection)x.FirstChild;
            return cdata.Value;
        }

        /// <summary>
        /// Makes a value fit inside a double-quoted script string. Backslashes are doubled first so
        /// the backslashes added by later replacements are not doubled again; for example, a"b
        /// becomes a\"b. "&lt;/" becomes "&lt;\/" so a value such as &lt;/script&gt; cannot close
        /// an enclosing HTML script block.
        /// </summary>
        private static string EscapeForScriptString(string value)
        {
            return value.Replace("\\", "\\\\")
                .Replace("\"", "\\\"")
                .Replace("\r", "\\r")
                .Replace("\n", "\\n")
                .Replace("\u2028", "\\u2028")
                .Replace("\u2029", "\\u2029")
                .Replace("</", "<\\/");
        }

        /// <summary>
        /// Fills the Field and FieldValue placeholders for objType ("Page" gives
        /// {Ubiquity:Page.Field}). A null or empty value blanks both placeholders; otherwise CRLF
        /// pairs become &lt;BR&gt; before escaping, and any lone CR or LF is escaped as \r or \n.
        /// </summary>
        private static string ReplaceFields(string s, Annotation ann, string keyName, string objType)
        {
            string value = ann.GetPropertyValue(keyName);
            if (value != null && value.Length > 0)
            {
                s = s.Replace("{Ubiquity:" + objType + ".Field}", keyName)
                    .Replace("{Ubiquity:" + objType + ".FieldValue}", EscapeForScriptString(value.Replace("\r\n", "<BR>")));
            }
            else
            {
                s = s.Replace("{Ubiquity:" + objType + ".Field}", "")
                    .Replace("{Ubiquity:" + objType + ".FieldValue}", "");
            }
            return s;
        }

        /// <summary>
        /// Applies substitutions in nested stages: nothing is replaced without a document, and
        /// page, element and link placeholders need a page as well.
        /// </summary>
        private static string PopulateData(string s)
        {
            if (_Document != null)
            {
                s = s.Replace("{Ubiquity:DesignDocument.ID}", _Document.Name);
                if (_Page != null)
                {
                    // Spaces are removed from the page id ("Home Page" gives "HomePage"), while
                    // IDNoSpace turns spaces into underscores ("Main Button" gives "Main_Button").
                    s = s.Replace("{Ubiquity:Page:ID}", _Page.Name.Replace(" ", ""))
                        .Replace("{Ubiquity:SiteMap:Path}", _Document.Name + ".html")
                        .Replace("{Ubiquity:Element:ID}", _DiagramObjectID)
                        .Replace("{Ubiquity:Element:IDNoSpace}", _DiagramObjectID.Replace(" ", "_"));

                    // A page field fragment, emitted while no element annotation is set, takes the
                    // page's own annotation values.
                    if (_Annotation == null && KeyName.Length > 0)
                        s = ReplaceFields(s, _Document.GetAnnotation(_Page), KeyName, "Page");

                    if (_Annotation != null)
                    {
                        // The annotated object is cast to DiagramObject, so any other kind of
                        // object throws; an empty name is shown as "?".
                        string label = EscapeForScriptString(((DiagramObject)_Annotation.AnnotatedObject).Name);
                        if (label.Length == 0)
                            label = "?";
                        s = s.Replace("{Ubiquity:Description.Width}", "300")
                            .Replace("{Ubiquity:Description.Height}", "300")
                            .Replace("{Ubiquity:Element:Label}", label);
                        // Element field values come from the element's annotation, not the page's.
                        if (KeyName.Length > 0)
                            s = ReplaceFields(s, _Annotation, KeyName, "Element");
                    }

                    // PopupCenter is lowercased to give the script literals true or false, while
                    // the popup features use 1 and 0.
                    if (_Target != null)
                    {
                        string hyperlink = _Target.HyperlinkDisplay;
                        s = s.Replace("{Ubiquity:Link:TargetHyperLink}", EscapeForScriptString(hyperlink))
                            .Replace("{Ubiquity:Link:TargetText}", EscapeForScriptString(_Target.Text))
                            .Replace("{Ubiquity:Link:Target:PopupFeatures}", GetPopupFeatures(_Target))
                            .Replace("{Ubiquity:Link:Target:PopupCenter}", _Target.PopupCenterWindow.ToString().ToLower())
                            .Replace("{Ubiquity:Link:Target:PopupWidth}", _Target.PopupWidth.ToString())
                            .Replace("{Ubiquity:Link:Target:PopupHeight}", _Target.PopupHeight.ToString());
                    }
                }
            }
            return s;
        }

        private static string BooleanToString(bool val)
        {
            if (!val)
                return "0";
            return "1";
        }

        /// <summary>
        /// Builds a window-features string only for targets that open a new window; otherwise it
        /// returns an empty string. Example: a 400x300 popup, not centred, at left 10 and top 20
        /// with every option off gives "directories=0, height=300, location=0, menubar=0,
        /// resizable=0, scrollbars=0, status=0, toolbar=0, width=400, left=10, top=20". A centred
        /// popup leaves out left and top.
        /// </summary>
        private static string GetPopupFeatures(Target target)
        {
            string features = "";
            if (target.NewWindow)
            {
                features = "directories=" + BooleanToString(target.PopupShowDirectories)
                    + ", height=" + target.PopupHeight.ToString()
                    + ", location=" + BooleanToString(target.PopupShowLocation)
                    + ", menubar=" + BooleanToString(target.PopupShowMenubar)
                    + ", resizable=" + BooleanToString(target.PopupIsResizable)
                    + ", scrollbars=" + BooleanToString(target.PopupShowScrollbars)
                    + ", status=" + BooleanToString(target.PopupShowStatus)
                    + ", toolbar=" + BooleanToString(target.PopupShowToolbar)
                    + ", width=" + target.PopupWidth.ToString();
                if (!target.PopupCenterWindow)
                    features = features + ", left=" + target.PopupLeft + ", top=" + target.PopupTop;
            }
            return features;
        }

        /// <summary>
        /// Writes every element with this tag name, anywhere in the template and in document order,
        /// each filled from the current static context; a missing tag writes nothing.
        /// </summary>
        private static void AppendToSpec(XmlDocument tdoc, StringWriter s, string tagName)
        {
            foreach (XmlElement element in tdoc.GetElementsByTagName(tagName))
            {
                s.Write(PopulateData(GetCData(element)));
            }
        }

        /// <summary>
        /// Collects script id to object pairs recursively. Reference objects are not added
        /// themselves; their contents are, with the reference passed along so hrc can build ids for
        /// them. Template contents are walked with a null containing reference. Hashtable.Add
        /// throws ArgumentException if two objects produce the same script id.
        /// </summary>
        private static void AppendToElementHash(DiagramObject dObj, Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject containingReference, Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.HtmlRenderingContext hrc, Hashtable elementHash)
        {
            if (typeof(Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject).IsInstanceOfType(dObj))
            {
                Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject reference = (Quaratia.Legacy.Version3_1.DocumentModel.Objects.ReferenceDiagramObject)dObj;
                foreach (DiagramObject child in reference.ContainedReference.Diagram.DiagramObjects)
                {
                    AppendToElementHash(child, reference, hrc, elementHash);
                }
            }
            else if (typeof(Quaratia.Legacy.Version3_1.DocumentModel.Objects.TemplateDiagramObject).IsInstanceOfType(dObj))
            {
                Quaratia.Legacy.Version3_1.DocumentModel.Objects.TemplateDiagramObject template = (Quaratia.Legacy.Version3_1.DocumentModel.Objects.TemplateDiagramObject)dObj;
                foreach (DiagramObject child in template.ContainedReference.Diagram.DiagramObjects)
                {
                    AppendToElementHash(child, null, hrc, elementHash);
                }
            }
            else
            {
                string scriptId = hrc.GetScriptObjectId(containingReference, dObj);
                if (scriptId != null)
                    elementHash.Add(scriptId, dObj);

                // Containers are registered and then descended, keeping the same containing
                // reference.
                if (typeof(IDiagramObjectContainer).IsInstanceOfType(dObj))
                {
                    IDiagramObjectContainer container = dObj as IDiagramObjectContainer;
                    foreach (DiagramObject child in container.DiagramObjects)
                    {
                        AppendToElementHash(child, containingReference, hrc, elementHash);
                    }
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Drives the whole generation, setting the static context before each group of fragments
        /// is appended.
        /// </summary>
        public static string GeneratePageScript(DesignDocument udoc, Page p, XmlDocument tdoc, string FilePath, bool showAnnotations, bool useLabels, ArrayList elementFields, PrototypeLinkStyle linkStyle, Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.HtmlRenderingContext hrc)
        {
            _Document = udoc;
            _Page = p;
            StringWriter sw = new StringWriter();

            AppendToSpec(tdoc, sw, "Page_Each");
            // One Page_Field_Each pass for each page property key with a non-empty value;
            // PopulateData reads the key from KeyName.
            foreach (string keyName in _Document.GetPropertyKey(p.PropertyIdentifier).KeyNames)
            {
                KeyName = keyName;
                string value = udoc.GetAnnotation(p).GetPropertyValue(keyName);
                if (value != null && value.Length > 0)
                    AppendToSpec(tdoc, sw, "Page_Field_Each");
            }
            // Cleared so later fragments get no page field substitution.
            KeyName = "";
            AppendToSpec(tdoc, sw, "Page_Preview");

            Hashtable elementHash = new Hashtable();
            // Active template objects are collected before the page's own objects.
            if (p.Diagram.ActiveTemplate != null)
            {
                foreach (DiagramObject dObj in p.Diagram.ActiveTemplate.Diagram.DiagramObjects)
                {
                    AppendToElementHash(dObj, null, hrc, elementHash);
                }
            }
            foreach (DiagramObject dObj in p.Diagram.DiagramObjects)
            {
                AppendToElementHash(dObj, null, hrc, elementHash);
            }

            // Hashtable enumeration order is unspecified, so elements need not appear in diagram
            // order.
            foreach (string elementId in elementHash.Keys)
            {
                DiagramObject dObj = (DiagramObject)elementHash[elementId];
                // May be null, in which case the annotation fragments are skipped and PopulateData
                // leaves element placeholders unfilled.
                _Annotation = _Document.GetAnnotation(dObj);
                _DiagramObjectID = elementId;
                AppendToSpec(tdoc, sw, "Element_Init");

                if (_Annotation != null && showAnnotations)
                {
                    if (useLabels)
                        AppendToSpec(tdoc, sw, "Element_UseLabels");
                    else
                        AppendToSpec(tdoc, sw, "Element_NoLabels");
                    AppendToSpec(tdoc, sw, "Element_Each");
                    AppendToSpec(tdoc, sw, "Element_Preview");
                    // Only selected fields whose values are non-empty on this element produce a
                    // field fragment.
                    foreach (SelectObject field in elementFields)
                    {
                        if (field.Selected)
                        {
                            KeyName = field.TextValue;
                            string value = _Annotation.GetPropertyValue(KeyName);
                            if (value != null && value.Length > 0)
                                AppendToSpec(tdoc, sw, "Element_Field_Each");
                        }
                    }
                    KeyName = "";
                }

                if (dObj.HasLinks(true))
                {
                    Link link = dObj.GetEditingLink();
                    // && binds tighter than ||, so a single-target link under
                    // DisplayMultipleTargetsOnly, or any link under NeverDisplayTargets, goes
                    // straight to its first target without a target list.
                    if (linkStyle == PrototypeLinkStyle.DisplayMultipleTargetsOnly && link.Targets.Length < 2
                        || linkStyle == PrototypeLinkStyle.NeverDisplayTargets)
                    {
                        _Target = link.Targets[0];
                        // CloseWindow is checked before NewWindow, so a target with both flags set
                        // uses the close-window fragment.
                        if (_Target.CloseWindow)
                            AppendToSpec(tdoc, sw, "Element_Hyperlink_Target_NoDisplay_CloseWindow");
                        else if (_Target.NewWindow)
                            AppendToSpec(tdoc, sw, "Element_Hyperlink_Target_NoDisplay_NewWindow");
                        else
                            AppendToSpec(tdoc, sw, "Element_Hyperlink_Target_NoDisplay");
                        // Reset so fragments written for later elements do not fill link
                        // placeholders from this target.
                        _Target = null;
                    }
                    else
                    {
                        AppendToSpec(tdoc, sw, "Element_Hyperlink");
                        foreach (Target target in link.Targets)
                        {
                            _Target = target;
                            if (_Target.CloseWindow)
                                AppendToSpec(tdoc, sw, "Element_Hyperlink_Target_CloseWindow");
                            else if (_Target.NewWindow)
                                AppendToSpec(tdoc, sw, "Element_Hyperlink_Target_NewWindow");
                            else
                                AppendToSpec(tdoc, sw, "Element_Hyperlink_Target");
                        }
                        _Target = null;
                    }
                }
            }

            // Cleared so that page field fragments in a later call read the page annotation rather
            // than the last element's annotation.
            _Annotation = null;
            return sw.ToString();
        }

        #endregion
    }
}
