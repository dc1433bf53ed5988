/*
 * Represents a hyperlinked range inside a rich-text object. It stores a character start and length
 * plus one rectangle per text line, held relative to the parent RichTextObject and shifted by the
 * parent's location when read through Rectangle and LineRectangles. Hit-testing uses only the
 * first line's rectangle, and point tests never match. In HTML output it becomes a transparent
 * image positioned by the base styles; Graphics and move rendering draw nothing. Saving and
 * loading cover the start, length and line rectangles, but not the edit-time index, length or
 * rectangles.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects {
  using System;
  using System.Drawing;
  using System.Drawing.Drawing2D;
  using System.Windows.Forms;


  using Quaratia.Legacy.Version3_1.Drawing;

  
	internal class RichTextHyperlink : DiagramObject {

		/// <summary>
		/// The parent is fixed here. The Guid constructor leaves _Parent null until
		/// SetParentRichTextObject, and reading Rectangle or LineRectangles with at least one line
		/// then needs a parent.
		/// </summary>
		public RichTextHyperlink(PersistableDocument doc, RichTextObject parent) : base(doc) {
			_Parent = parent;
		}

    public RichTextObject ParentRichTextObject {
      get {return _Parent;}
    }

    public void SetParentRichTextObject(RichTextObject parent) {
      _Parent = parent;
    }
    
    public RichTextHyperlink(PersistableDocument doc, Guid id) : base(doc,id) {}

	#region Public Properties

    public int StartCharacterIndex {
      get {return _StartCharacterIndex;}
      set {_StartCharacterIndex = value;}
    }

    public int CharacterLength {
      get {return _CharacterLength;}
      set {_CharacterLength = value;}
    }

    /// <summary>
    /// Edit-time counterparts of the start and length. They are kept separate and are not
    /// persisted.
    /// </summary>
    public int EditStartCharacterIndex {
      get { return _EditStartCharacterIndex; }
      set { _EditStartCharacterIndex = value; }
    }

    public int EditCharacterLength {
      get { return _EditCharacterLength; }
      set { _EditCharacterLength = value; }
    }

		public override bool IsDependent {
			get { return true; }
		}

    /// <summary>
    /// Moving draws nothing, so the moved rectangle is simply the current one.
    /// </summary>
    public override DualRectangle MovedRectangle {
      get { return Rectangle; }
    }

    /// <summary>
    /// Returns the first line's rectangle shifted by the parent's location. For example, a line at
    /// (5,10) with the parent at (100,200) gives (105,210). With no lines the result is
    /// DualRectangle.Empty, and the parent is not touched.
    /// </summary>
    public override DualRectangle Rectangle {
      get { 
        if (_LineRectangles.Length == 0) {
          return DualRectangle.Empty;
        }
        
        DualRectangle result = _LineRectangles[0];
        result.Location+=_Parent.Location;
        return result;
      }
    }

    /// <summary>
    /// Unlike Rectangle, this bounding box is built from the stored line rectangles without adding
    /// the parent's location.
    /// </summary>
    public override DualRectangle BoundingRectangle {
      get { return DrawingFunctions.GetBoundingRectangle(_LineRectangles);}
    }

    /// <summary>
    /// Overlap test against the first-line rectangle only. Edges that merely touch count as inside:
    /// r spanning x 10-20 and rect spanning x 20-30 passes the horizontal check.
    /// </summary>
    public override bool IsInsideRectangle(RectangleF rect) {
      RectangleF r = Rectangle;

      if (r.Right < rect.Left || r.Left > rect.Right)
        return false;

      if (r.Bottom < rect.Top || r.Top > rect.Bottom)
        return false;

      return true;
    }

    /// <summary>
    /// Point hit-testing never selects the hyperlink, so it can be picked only by rectangle.
    /// </summary>
    public override bool IsAtPoint(PointF point) {
      return false;
    }

    public override void Render(DiagramEditor.DiagramRenderingContext ctx) {
      if (ctx.Type == DiagramEditor.DiagramRenderType.Html)
        Render((DiagramEditor.HtmlRenderingContext)ctx.Context);
    }

    /// <summary>
    /// Writes a transparent placeholder image with the current script object id, sized and placed
    /// by the base styles.
    /// </summary>
    private void Render(DiagramEditor.HtmlRenderingContext hrc) {
      hrc.Html.AppendFormat(String.Format("\r\n<IMG id={0} src=\"Resources/transparent.gif\" style=\"{1}\">\r\n",hrc.CurrentScriptObjectId,GetBaseStyles(hrc.ContainingReference)));
    }

    public override void RenderMove(DiagramEditor.DiagramRenderingContext context) {
    }


		public override string TypeName {
			get { return "Quaratia:DiagramObject:RichTextHyperlink"; }
		}

    /// <summary>
    /// Returns a copy with each line shifted by the parent's location, so callers cannot change the
    /// stored relative rectangles. The setter stores a copy of the given array as is, removing no
    /// offset, and throws on null.
    /// </summary>
    public DualRectangle[] LineRectangles {
      get {
        DualRectangle[] rs = (DualRectangle[])_LineRectangles.Clone();
        for (int i = 0; i < rs.Length; i++)
          rs[i].Location += _Parent.Location;
        return rs;
      }
      set { _LineRectangles = (DualRectangle[])value.Clone(); }
    }

    /// <summary>
    /// Edit rectangles are copied in both directions and, unlike LineRectangles, are never shifted
    /// by the parent.
    /// </summary>
    public DualRectangle[] EditLineRectangles {
      get { return (DualRectangle[])_EditLineRectangles.Clone(); }
      set { _EditLineRectangles = (DualRectangle[])value.Clone(); }
    }

		public void Associate(Quaratia.Legacy.Version3_1.Editors.EnhancedRichTextBox rtb, IDiagramEditor ed) {
			_AssociatedRichTextBox = rtb;
			_Editor = ed;
		}

		/// <summary>
		/// Only the editor reference is cleared. The rich text box reference stays.
		/// </summary>
		public void ClearAssociation() {
			_Editor = null;
		}

    private RichTextObject _Parent = null;
		private Quaratia.Legacy.Version3_1.Editors.EnhancedRichTextBox _AssociatedRichTextBox;
		private IDiagramEditor _Editor;
    private int _StartCharacterIndex;
    private int _CharacterLength;
    private int _EditStartCharacterIndex;
    private int _EditCharacterLength;
    /// <summary>
    /// Parent-relative line rectangles in line order. The first one defines Rectangle and
    /// hit-testing.
    /// </summary>
    DualRectangle[] _LineRectangles = _EmptyDRArray;
    DualRectangle[] _EditLineRectangles = _EmptyDRArray;
    /// <summary>
    /// Shared initial value so an unloaded hyperlink has zero lines. It is never written into,
    /// because the setters and LoadObjectData replace the field with a new array.
    /// </summary>
    public static DualRectangle[] _EmptyDRArray = new DualRectangle[0];
	#endregion
	#region Private Methods

	private void AssociatedEditRegion_StartChanged(object sender, System.EventArgs e) {
	}

		private void AssociatedEditRegion_LengthChanged(object sender, System.EventArgs e) {
		}

		private void AssociatedEditRegion_Removed(object sender, System.EventArgs e) {
		}

	#endregion

    /// <summary>
    /// The list is registered with the context first, then filled. Each line becomes a dictionary
    /// of x, y, width and height in its stored parent-relative form.
    /// </summary>
    public override void CommitObjectData() {
      base.CommitObjectData();

      AssociatedContext.SaveEntry("start-character-index", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(StartCharacterIndex,AssociatedContext.DocumentContext));
      AssociatedContext.SaveEntry("character-length", new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(CharacterLength,AssociatedContext.DocumentContext));

      Quaratia.Legacy.Version3_1.DocumentModel.Saving.OrderedList l = new Quaratia.Legacy.Version3_1.DocumentModel.Saving.OrderedList(AssociatedContext.DocumentContext);
      AssociatedContext.SaveEntry("line-rectangles",l);
      foreach (DualRectangle r in _LineRectangles) {
        Quaratia.Legacy.Version3_1.DocumentModel.Saving.KeyedDictionary ld = new Quaratia.Legacy.Version3_1.DocumentModel.Saving.KeyedDictionary(AssociatedContext.DocumentContext);
        l.SaveEntry(ld);

        ld.SaveEntry("x",new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(r.X,AssociatedContext.DocumentContext));
        ld.SaveEntry("y",new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(r.Y,AssociatedContext.DocumentContext));
        ld.SaveEntry("width",new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(r.Width,AssociatedContext.DocumentContext));
        ld.SaveEntry("height",new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar(r.Height,AssociatedContext.DocumentContext));
      }
    }

    public override void LoadObjectData() {
      base.LoadObjectData();

      // The unboxing casts need the exact stored types: int for start and length, and float for
      // each rectangle field.
      StartCharacterIndex = (int)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)AssociatedContext.GetEntry("start-character-index")).Value;
      CharacterLength = (int)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)AssociatedContext.GetEntry("character-length")).Value;
      
      Quaratia.Legacy.Version3_1.DocumentModel.Saving.OrderedList l = (Quaratia.Legacy.Version3_1.DocumentModel.Saving.OrderedList)AssociatedContext.GetEntry("line-rectangles");
      Quaratia.Legacy.Version3_1.DocumentModel.Saving.Saveable[] rs = l.Entries;
      // A new array sized to the saved list replaces the field. An empty list gives zero lines and
      // an Empty Rectangle.
      _LineRectangles = new DualRectangle[rs.Length];
      for (int i = 0; i < rs.Length; i++) {
        Quaratia.Legacy.Version3_1.DocumentModel.Saving.KeyedDictionary r = (Quaratia.Legacy.Version3_1.DocumentModel.Saving.KeyedDictionary)rs[i];
        _LineRectangles[i].X = (float)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)r.GetEntry("x")).Value;
        _LineRectangles[i].Y = (float)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)r.GetEntry("y")).Value;
        _LineRectangles[i].Width = (float)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)r.GetEntry("width")).Value;
        _LineRectangles[i].Height = (float)((Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar)r.GetEntry("height")).Value;
      }
    }
  }
}
