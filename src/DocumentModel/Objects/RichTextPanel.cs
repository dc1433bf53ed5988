/*
 * Text panel that always autosizes, always has a transparent fill, and keeps its text area inside
 * its borders. For HTML it writes a positioned DIV containing generated markup. When the context
 * asks for rich text as an image, it instead renders itself alone into a bitmap, saves it as a PNG
 * under the resource path, and writes markup that displays that file. GetBaseStyles builds the
 * positioning, size, border, background and alignment CSS used by both forms.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.Editors;
using Color = System.Drawing.Color;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal class RichTextPanel : RichTextObject
    {
        /// <summary>
        /// Shared box used only to obtain a Graphics for measuring in GetBaseStyles.
        /// </summary>
        private static RichTextBox _RICH_TEXT_EDITOR = new RichTextBox();

        public RichTextPanel(PersistableDocument doc)
            : base(doc)
        {
        }

        public RichTextPanel(PersistableDocument doc, Guid id)
            : base(doc, id)
        {
        }

        /// <summary>
        /// Shrinks the moved rectangle by one border width on each side without moving it. Example:
        /// 100 by 50 with borders 2 by 1 gives 96 by 48.
        /// </summary>
        public override DualRectangle GetTextRectangle(Graphics gfx)
        {
            DualRectangle txt = MovedRectangle;
            DualSize borders = GetWorldBorderSize(gfx);

            txt.Width -= 2.0F * borders.Width;
            txt.Height -= 2.0F * borders.Height;

            return txt;
        }

        public override void Render(DiagramRenderingContext ctx)
        {
            if (ctx.Type == DiagramRenderType.Graphics)
            {
                Render((Graphics)ctx.Context);
            }
            else if (ctx.Type == DiagramRenderType.Html)
            {
                Render((HtmlRenderingContext)ctx.Context);
            }

            base.Render(ctx);
        }

        private void Render(HtmlRenderingContext hrc)
        {
            // Unit suffix appended to every size written into the markup.
            string htmlUnits = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);

            if (!hrc.RichTextAsImage)
            {
                hrc.Html.AppendFormat(
@"
<DIV id={0} style=""{1}; font-family:Arial;"">
{2}
</DIV>
",
                hrc.CurrentScriptObjectId,
                GetBaseStyles(hrc.ContainingReference),
                GenerateRichTextHtml());
            }
            else
            {
                // A throwaway box supplies a Graphics for measuring the image's display size and
                // is disposed right away.
                RichTextBox editor = new RichTextBox();
                Graphics gfx = editor.CreateGraphics();
                DualRectangle rct = GetTextEditorRectangle(gfx);
                gfx.Dispose();
                editor.Dispose();

                StringBuilder sb = hrc.Html;
                // The URL joins with "/" and the saved file path with "\\", but both end in the
                // script object id plus ".png", so the markup names the written file.
                sb.AppendFormat(
@"
<span id={0} style=""{1}"">
<span style=""position:absolute;left:0px;top:0px;width:{2};height:{3};
filter:progid:DXImageTransform.Microsoft.AlphaImageLoader(src='{4}',sizingMethod='scale');
""><img style=""filter:progid:DXImageTransform.Microsoft.Alpha(opacity=0);"" 
src=""{4}"" border=""0"" alt=""""></span>
</span>
",
                    hrc.CurrentScriptObjectId,
                    GetBaseStyles(hrc.ContainingReference),
                    rct.Width.ToString(DiagramObject._BaseCulture) + htmlUnits, rct.Height.ToString(DiagramObject._BaseCulture) + htmlUnits,
                    hrc.ResourcePath + "/" + hrc.CurrentScriptObjectId + ".png"
                );

                // A temporary diagram holding only this panel produces the bitmap, so no other
                // objects appear in the image.
                Diagram d = new Diagram(false, ContainingDocument,
                    new DiagramObjectCollection(this));
                Image txt = d.RenderBitmap(true, false);

                // Save failures are swallowed, so the markup is still emitted even when no file
                // was written.
                try
                {
                    txt.Save(hrc.FullResourcePath + "\\" + hrc.CurrentScriptObjectId + ".png",
                        ImageFormat.Png);
                }
                catch
                { } // ignore
            }
        }

        public override string GetBaseStyles(ReferenceDiagramObject containingReference)
        {
            string htmlUnits = UnitFunctions.HtmlUnits(ContainingDocument.MeasurementUnits);

            // Measures the editor rectangle in the shared box's graphics, then disposes it.
            Graphics gfx = _RICH_TEXT_EDITOR.CreateGraphics();
            DualRectangle editorRct = GetTextEditorRectangle(gfx);
            gfx.Dispose();

            DualRectangle referenceOffset = GetContainingReferenceOffset(containingReference);
            DualRectangle myOffset = GetParentOffsetRectangle();

            string format = "position:absolute; left:{0}" + htmlUnits +
                "; top:{1}" + htmlUnits + "; width:{2}" + htmlUnits + "; height:{3}" + htmlUnits +
                "; {4}; {5}; {6} ";

            // Left and top add the panel's parent offset, plus the reference's offset when a
            // containing reference is given, and are rounded. Width and height are written
            // unrounded. Because FillColor here always returns Transparent, the background part
            // comes out empty.
            return string.Format(
                DiagramObject._BaseCulture,
                format,
                (containingReference == null ?
                RoundSingle(editorRct.Left + myOffset.Left) :
                RoundSingle(editorRct.Left + myOffset.Left +
                referenceOffset.Left)), // dump any remaining digits
                (containingReference == null ?
                RoundSingle(editorRct.Top + myOffset.Top) :
                RoundSingle(editorRct.Top + myOffset.Top +
                referenceOffset.Top)), // dump any remaining digits   
                editorRct.Width,
                editorRct.Height,
                (BorderWidth >= 0 ? GetBorderStyles() : ""),
                (FillColor != Color.Transparent ?
                GetBackgroundStyles() : ""),
                GetTextAlignment());
        }

        private string GenerateRichTextHtml()
        {
            throw new Exception("Cannot use legacy library to generate rich text html.");
        }

        public override void RenderMove(DiagramRenderingContext ctx)
        {
            if (ctx.Type == DiagramRenderType.Graphics)
            {
                RenderMove((Graphics)ctx.Context);
            }
        }

        /// <summary>
        /// Specifies wether the DiagramObject autosizes itself to adapt to changes in
        /// the content of it's text.
        /// </summary>
        public override bool AutoSize
        {
            get
            {
                return true;
            }
        }

        public override Color FillColor
        {
            // Any assigned colour is discarded; Transparent is stored in the base instead.
            get
            {
                return Color.Transparent;
            }
            set
            {
                base.FillColor = Color.Transparent;
            }
        }

        private void Render(Graphics gfx)
        {
            // Resting position; RenderMove draws the same way at MovedRectangle.
            Render(gfx, (RectangleF)Rectangle);
        }

        private void RenderMove(Graphics gfx)
        {
            Render(gfx, (RectangleF)MovedRectangle);
        }

        private void Render(Graphics gfx, RectangleF rect)
        {
        }

        public override string TypeName
        {
            get
            {
                // Fixed type identifier string for this object type.
                return "Quaratia:DiagramObject:RichTextPanel";
            }
        }
    }
}
