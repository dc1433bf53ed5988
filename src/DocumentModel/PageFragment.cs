/*
 * Holds a named page part: a diagram, notes, an annotation and a Guid identifier that survives
 * copying. It saves these through the associated persistence context, raises events when the name
 * or diagram changes, and renders thumbnails. Page adds an annotation that the first read of Name
 * consumes. AddPageToDocument uses the identifier to decide whether a page already exists in
 * another document's sitemap, and then copies it, overwrites it or reuses it.
 */
using System;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for PageFragment.
	/// </summary>
    [QuaratiaSaveable("Quaratia:PageFragment")]
    internal abstract class PageFragment : PersistableObject, INamedObject
    {

        #region NameChanged and DiagramChanged events
        public event System.EventHandler NameChanged;
        public event System.EventHandler DiagramChanged;
        protected virtual void OnNameChanged(EventArgs e)
        {
            if (NameChanged != null) NameChanged(this, e);
        }
        protected virtual void OnDiagramChanged(EventArgs e)
        {
            if (DiagramChanged != null) DiagramChanged(this, e);
        }
        #endregion

        protected abstract PageFragmentType FragmentType
        {
            get;
        }
        /// <summary>
        /// Used for new fragments: it creates a fresh diagram and a new identifier, while the other
        /// constructor leaves both to LoadObjectData.
        /// </summary>
        public PageFragment(bool allowTemplates, PersistableDocument doc)
            : base(doc)
        {
            _Diagram = new Diagram(allowTemplates, doc);
            _AllowTemplates = allowTemplates;
            _PageFragmentIdentifier = Guid.NewGuid();
        }
        public PageFragment(PersistableDocument doc, Guid id)
            : base(doc, id)
        {
        }

        #region Saving
        public override void CommitObjectData()
        {
            AssociatedContext.SaveEntry("diagram", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference(_Diagram, AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("name", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(_Name, AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("notes", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(_Notes, AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("pagefragment-identifier", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(_PageFragmentIdentifier.ToString(), AssociatedContext.DocumentContext));
            AssociatedContext.SaveEntry("annotation", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference(_Annotation, AssociatedContext.DocumentContext));
        }

        public override void LoadObjectData()
        {
            _Diagram = (Diagram)((Saving.ObjectReference)AssociatedContext.GetEntry("diagram")).ReferredObject;
            _AllowTemplates = (((Saving.Scalar)AssociatedContext.GetEntry("allow-templates")).Value.Equals("False") ? false : true);
            _Name = (string)((Saving.Scalar)AssociatedContext.GetEntry("name")).Value;
            Saving.Scalar sNotes = (Saving.Scalar)AssociatedContext.GetEntry("notes");
            // A missing notes entry loads as an empty string.
            _Notes = (sNotes != null ? sNotes.Value.ToString() : "");
            Saving.Scalar sPageFragmentId = (Saving.Scalar)AssociatedContext.GetEntry("pagefragment-identifier");
            // A fresh identifier is made when none was saved, or when the context asks for id
            // resets and the document is named "Untitled"; otherwise the saved string is parsed
            // back into the Guid.
            _PageFragmentIdentifier
                = sPageFragmentId == null || AssociatedContext.DocumentContext.ResetIds && AssociatedContext.DocumentContext.Document.Name.Equals("Untitled")
                ? Guid.NewGuid()
                : new Guid((string)sPageFragmentId.Value);
        }
        #endregion

        private bool _AllowTemplates;
        private Diagram _Diagram;
        private string _Name;
        private Annotation _Annotation;
        private Guid _PageFragmentIdentifier;
        #region Annotation property
        public Annotation Annotation
        {
            get
            {
                return _Annotation;
            }
            set
            {
                _Annotation = value;
            }
        }
        #endregion

        #region GetThumbnail
        public Bitmap GetThumbnail(int width, int height)
        {
            // This routine creates a thumbnail when the diagram has no widgets:
            if (Diagram == null || Diagram.DiagramObjects.Count == 0)
            {
                Bitmap bmp = new Bitmap(width, height);
                Graphics g = System.Drawing.Graphics.FromImage(bmp);
                // The fill covers one pixel past each edge so the whole bitmap is white; the
                // Graphics object is disposed before the bitmap is returned.
                g.FillRectangle(Brushes.White, 0, 0, width + 1, height + 1);
                g.Dispose();
                return bmp;
            }
            else
            {
                return Diagram.RenderThumbnail(true, new Size(width, height));
            }
        }

        public Bitmap GetThumbnail(Size thumbSize)
        {
            return GetThumbnail(thumbSize.Width, thumbSize.Height);
        }
        #endregion

        #region DiagramProperty
        public Diagram Diagram
        {
            get
            {
                return _Diagram;
            }
            set
            {
                // Setting the property always raises DiagramChanged, even when the same diagram is
                // assigned again.
                _Diagram = value;
                OnDiagramChanged(EventArgs.Empty);
            }
        }
        #endregion Diagram

        #region Name
        public virtual string Name
        {
            get
            {
                return _Name.Trim();
            }
            set
            {
                // The name changes only when the new value differs from the stored one. It is
                // trimmed before it is stored and NameChanged fires, so setting "Home " over
                // "Home" stores "Home" and raises the event.
                if (_Name == null && value != null || _Name != null && !_Name.Equals(value))
                {
                    _Name = value.Trim();
                    OnNameChanged(EventArgs.Empty);
                }
            }
        }
        #endregion Name

        #region Notes
        private string _Notes = "";
        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
            }
        }
        #endregion
        #region PageFragmentIdentifier
        public Guid PageFragmentIdentifier
        {
            get
            {
                return _PageFragmentIdentifier;
            }
        }

        protected void SetPageFragmentIdentifier(Guid id)
        {
            _PageFragmentIdentifier = id;
        }
        #endregion

        #region Copy methods
        public virtual PageFragment Copy(PersistableDocument doc)
        {
            // CopyToDocument creates the instance in the target document, and the diagram is
            // copied into that document. The identifier is kept so the copy can later be matched
            // to its source.
            PageFragment result = (PageFragment)CopyToDocument(doc);
            result._Name = _Name;
            result._AllowTemplates = _AllowTemplates;
            result._Diagram = _Diagram.Copy(doc);
            result._PageFragmentIdentifier = _PageFragmentIdentifier;
            return result;
        }

        public virtual void CopyFrom(PageFragment pf)
        {
            Name = pf.Name;
            _AllowTemplates = pf._AllowTemplates;
            // The diagram field is set directly, so DiagramChanged is raised by hand on the next
            // line; the Name setter used above raises NameChanged if the name differs.
            _Diagram = pf.Diagram.Copy(ContainingDocument);
            OnDiagramChanged(EventArgs.Empty);
            _PageFragmentIdentifier = pf.PageFragmentIdentifier;
            Notes = pf.Notes;
        }
        #endregion
    }

	/// <summary>
	/// Summary description for Page.
	/// </summary>
    [QuaratiaSaveable("Quaratia:Page")]
    internal class Page : PageFragment
    {
        public Page(PersistableDocument doc)
            : base(true, doc)
        {
            // Marks the new page in the document's annotations; the first read of Name consumes
            // this mark.
            doc.Annotate(this);
        }

        public Page(PersistableDocument doc, Guid id)
            : base(doc, id)
        {
		}

		protected override PageFragmentType FragmentType 
		{
			get
			{
				return PageFragmentType.Page;
			}
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:Page";
			}
		}

		public override string Name
		{
			get
			{
				// While the page is annotated, reading the name copies the annotation's old name
				// into the page, or "#" when no annotation object comes back. It then removes the
				// annotation so this happens only once.
				if (ContainingDocument.IsAnnotated(this))
				{
					Annotation annot = ContainingDocument.GetAnnotation(this);
					if (annot != null)
					{
						base.Name = annot.NameOld;
					} 
					else 
					{
						base.Name = "#"; // something got wrong
					}
					ContainingDocument.RemoveAnnotation(this);
				}
				return base.Name;
			}
			set
			{
				base.Name = value;
			}
		}

		public Page AddPageToDocument(DesignDocument newDesignDoc, bool overwrite)
		{
			// Pages are matched across documents by fragment identifier, not by name.
			Page newPage = newDesignDoc.Sitemap.GetPageByPageFragmentIdentifier(PageFragmentIdentifier);
			if (newPage == null)
			{
				// The name check runs before the copy is added, so a clash with an existing page
				// renames the copy through the " {0}" pattern passed to GetUniqueUnusedName.
				bool exists = newDesignDoc.Sitemap.PageExists(this.Name);
				Page newPageCopy = (Page) this.Copy(newDesignDoc);
				// The new page's node is appended under the first child of the sitemap's root.
				Node newNode = newDesignDoc.Sitemap.Tree.Children[0].AddChild();
				if (exists)
				{
					newPageCopy.Name = newDesignDoc.Sitemap.GetUniqueUnusedName(newPageCopy.Name + " {0}");
				}
				newDesignDoc.Sitemap.SetPage(newNode, newPageCopy);
				return newPageCopy;
			} 
			else
			{
				if (overwrite)
				{
					Page p = newDesignDoc.Sitemap.GetPageByPageFragmentIdentifier(PageFragmentIdentifier);
					// Overwriting takes the content from this page but keeps the target page's own
					// name.
					string origName = p.Name;
					p.CopyFrom(this);
					p.Name = origName;
					return p;
				}
				else
					return newPage;
			}
		}
	}
}
