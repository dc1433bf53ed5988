/*
 * A diagram object that shows another page fragment's diagram inside its own rectangle instead of
 * content of its own. It holds that fragment, cannot be resized by the user, and when copied asks
 * the target document for its own reference to the fragment. Drawing clips to the rectangle,
 * shifts the inner diagram so its bounding box lands at the rectangle's corner, and renders it
 * with footnotes hidden. It can also outline the rectangle with a dotted gray border. For HTML
 * output it writes nothing itself.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal class ReferenceDiagramObject : RectangularDiagramObject, IEditableObject
    {
        // Construction and initialization

        public ReferenceDiagramObject(PageFragment rf, PersistableDocument doc) : base(doc)
        {
            SetContainedReference(rf);
            // Each resize handle is locked so the user cannot change the object's size.
            DisallowResizing();
        }
        
        public ReferenceDiagramObject(PageFragment rf, PersistableDocument doc, Guid id) : base(doc, id)
        {
            SetContainedReference(rf);
            DisallowResizing();
        }
        
        /// <summary>
        /// This constructor leaves the contained fragment null until LoadObjectData sets it.
        /// </summary>
        public ReferenceDiagramObject(PersistableDocument doc, Guid id) : base(doc, id) {}

        private void DisallowResizing() 
        {
            foreach (ResizeBox rb in ResizeBoxes)
                rb.AllowUserMove = false;
        }
        
        // Public members

        public PageFragment ContainedReference { get { return _ContainedReference; } }

        public bool IsBackground {get{return _IsBackground;} set{ _IsBackground = value;}}

        static public void UpdateSizes(Reference rf)
        {
        }

        public void SetContainedReference(PageFragment rf)
        {
            _ContainedReference = rf;
        }

        // Protected members

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged (e);
        }
        
        // IEditableObject implementations

        public virtual bool  CanEdit { get { return true; } }

        /// <summary>
        /// Editing happens in the diagram editor itself, so the editor passed in is returned
        /// unchanged.
        /// </summary>
        public virtual object GetEditor (IDiagramEditor diagEd, out EditMode mode)
        {
            mode = EditMode.DiagramEditor;
            return diagEd;
        }
        
        // RectangularDiagramObject implementations
        public override string TypeName
        {
            get { return "Quaratia:DiagramObject:Reference"; }
        }

        public override DiagramObject Copy(PersistableDocument newDoc)
        {
            ReferenceDiagramObject copiedRef = (ReferenceDiagramObject)base.Copy(newDoc);
            PageFragment oldPF = this._ContainedReference;
            DesignDocument doc = ((DesignDocument)newDoc);
            // We need to check the reference first in order to 
            // avoid duplicate references in the target document
            PageFragment newPF = ((Reference)oldPF).AddReferenceToDocument(doc, false);
            copiedRef._ContainedReference = null;
            copiedRef.SetContainedReference(newPF);
            return copiedRef;
        }
        
        public override void CommitObjectData()
        {
            base.CommitObjectData ();
            this.AssociatedContext.SaveEntry("referred-master", 
                    new ObjectReference(this.ContainedReference, this.AssociatedContext.DocumentContext));
            // The flag is stored as bool.ToString text, "True" or "False".
            this.AssociatedContext.SaveEntry("is-background", this._IsBackground.ToString());
            this.AssociatedContext.SaveEntry("legacy-skip-check", "True");
        }
        
        public override void LoadObjectData()
        {
            base.LoadObjectData();
            this.SetContainedReference(
                    (Reference)((ObjectReference)this.AssociatedContext.GetEntry("contained-reference")).ReferredObject);
        }
        
        public override void Render(DiagramRenderingContext ctx)
        {
            // ReferenceMode is set only while this object renders and is cleared afterwards, for
            // both graphics and HTML.
            ctx.ReferenceMode = true;
            if (ctx.Type == DiagramRenderType.Graphics)
            {
                Render(ctx, this.Rectangle);
            }
            else if (ctx.Type == DiagramRenderType.Html)
            {
                Render((HtmlRenderingContext)ctx.Context);
            }
            ctx.ReferenceMode = false;
        }

        private void Render(HtmlRenderingContext hrc)
        {
            // Reference's should never render, only their content
        }

        public override void RenderMove(DiagramRenderingContext ctx)
        {
            if (ctx.Type == DiagramRenderType.Graphics)
                Render(ctx, this.MovedRectangle);
        }
        
        private void Render(DiagramRenderingContext ctx, DualRectangle rect)
        {
            Graphics gfx = (Graphics)ctx.Context;
            DualRectangle diagramRect 
                = (DualRectangle)this.ContainedReference.Diagram.DiagramObjects.BoundingRectangle;
            GraphicsState orig = gfx.Save();
            
            // We expand the clip rectangle by 1 device pixel in all directions so that boundary lines
            // drawn just after the clip rectangle is set do not erase things outside the 
            // diagram rectangle and thus cause artifacts

            DualSize devicePixel = DrawingFunctions.TransformSize(CoordinateSpace.World, CoordinateSpace.Device, new DualSize(1,1), gfx);
            // Adding one device pixel, converted to world size, to the width and height gives the
            // expanded clip described above.
            DualRectangle pixisedRect = new DualRectangle(rect.Location, rect.Size + devicePixel);
            gfx.SetClip(pixisedRect, CombineMode.Intersect);
            // The translation is the offset between this rectangle and the diagram's bounding box.
            // With the rectangle at (100,50) and the bounds at (10,5), drawing shifts by (90,45),
            // so the diagram's top-left content appears at this object's top-left.
            gfx.TranslateTransform(rect.X - diagramRect.X, rect.Y - diagramRect.Y);
            // Footnotes are switched off only for the nested render, and the previous setting is
            // put back afterwards.
            bool original = this._ContainedReference.Diagram.ShowFootnotes;
            this._ContainedReference.Diagram.ShowFootnotes = false;
            this._ContainedReference.Diagram.Render(ctx);
            this._ContainedReference.Diagram.ShowFootnotes = original;
            // Restoring the saved state undoes both the clip and the translation before the mask
            // is drawn.
            gfx.Restore(orig);
            
            if (ctx.MaskReferenceObjects)
            {
                DualRectangle maskRect = DrawingFunctions.TransformRectangle(CoordinateSpace.Device, CoordinateSpace.World, rect, gfx);

                // Masking the Reference's boundaries
                orig = gfx.Save();
                // With the transform reset and display units at scale 1, the mask rectangle is
                // drawn without the world transform, and a zero-width pen gives a one-pixel line.
                gfx.ResetTransform();
                gfx.PageUnit = GraphicsUnit.Display;
                gfx.PageScale = 1;
                Pen p = new Pen(_BORDER_PEN_COLOR, 0);
                p.DashStyle = DashStyle.Dot;
                gfx.DrawRectangle(p, (Rectangle)maskRect);
                gfx.Restore(orig);
            }
        }

        // Private members

        private static readonly Color _BORDER_PEN_COLOR = Color.Gray;

        private PageFragment _ContainedReference = null;
        private bool         _IsBackground       = false;      // helps render Masters in the correct order
        private static Hashtable _ReferenceTable = new Hashtable();
    }
}
