/*
 * A table cell that sits inside a parent Table and holds one diagram object as its content. It
 * reports minimum sizes from that content plus padding and paints only its opaque fill on screen.
 * For HTML it writes an absolutely positioned DIV with position, border, background and alignment
 * styles, then renders its children. Last comes a transparent image over the same area that
 * carries the script object id. Every cell draws its top and left borders, and only the last row
 * and column add bottom and right.
 */
using System;
using System.Drawing;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
    internal class TableCell : TextRectangleBase
    {
        public TableCell(PersistableDocument doc) : base(doc)
        {
            // Only this constructor locks moving and resizing; the id constructor leaves those
            // settings as the base class sets them.
            AllowMove = false;
            foreach (ResizeBox rb in ResizeBoxes)
                rb.AllowUserMove = false;
        }

        public TableCell(PersistableDocument doc, Guid id) : base(doc, id)
        {
        }

        public override string TypeName
        {
            get { return "Quaratia:DiagramObject:TableCell"; }
        }

        public override TextEditCapabilities TextEditCapabilities
        {
            get
            {
                return 
                    TextEditCapabilities.FontFamily
                    | TextEditCapabilities.FontSize
                    | TextEditCapabilities.Bold
                    | TextEditCapabilities.Italic
                    | TextEditCapabilities.Underline
                    | TextEditCapabilities.FontColor
                    | TextEditCapabilities.FillColor
                    | TextEditCapabilities.HorizontalAlignLeft
                    | TextEditCapabilities.HorizontalAlignCenter
                    | TextEditCapabilities.HorizontalAlignRight
                    | TextEditCapabilities.VerticalAlignTop
                    | TextEditCapabilities.VerticalAlignMiddle
                    | TextEditCapabilities.VerticalAlignBottom
                    | TextEditCapabilities.StyleName;
            }
        }

        public override bool AllowTransparentFillColor
        {
            // Cells always report that a transparent fill is not allowed.
            get { return false; }
        }

        private float ConvertedPadding
        {
            get
            {
                // The padding and minimum width are constants passed through UnitFunctions.Convert
                // with the document's measurement units and Pixels, so they follow the document's
                // unit setting.
                return UnitFunctions.Convert(this.ContainingDocument.MeasurementUnits, DiagramUnits.Pixels, _PADDING);
            }
        }

        public float GetMinCellWidth()
        {
            // A RichTextPanel yields the fixed minimum width. Any other content yields its own
            // width plus padding on both sides, so a 30-wide object with padding p gives 30 + 2p.
            // A cell with no content object throws on the index.
            DiagramObject d = this.DiagramObjects[0]; // exactly one DO is expected
            if (d is RichTextPanel)
                return UnitFunctions.Convert(this.ContainingDocument.MeasurementUnits, DiagramUnits.Pixels, _MIN_WIDTH);
            else
                return d.Size.Width + ConvertedPadding * 2;
        }

        public float GetMinCellHeight()
        {
            // A cell with no parent or with zero width reports a height of 0; otherwise its
            // content's height plus padding top and bottom.
            if (this.Parent !=  null)
            {
                if (this.Size.Width > 0) // it is visible
                {
                    DiagramObject d = this.DiagramObjects[0];
                    return d.Size.Height + ConvertedPadding * 2; 
                }
            }
            return 0;
        }

        public override FootnoteLocation FootnoteLocation
        {
            get { return FootnoteLocation.InsideCorner; }
        }

        public override void Render(DiagramRenderingContext context)
        {
            // Any Graphics context is painted directly, and this is checked before the render
            // type. HTML is the only other case handled, and any other context draws nothing.
            if (context.Context is Graphics)
            {
                this.Render((Graphics)context.Context);
                return;
            }
            if (context.Type == DiagramRenderType.Html)
            {
                this.Render((HtmlRenderingContext)context.Context);
                return;
            }
        }

        public void Render(Graphics gfx)
        {
            DualRectangle rect = this.Rectangle;
            Color cellfillcolor = this.FillColor;
            //necessary to remove Alpha-channel as it interfers with rendering polygons.
            cellfillcolor = Color.FromArgb(cellfillcolor.R, cellfillcolor.G, cellfillcolor.B);
            
            Brush CellBackBrush = new SolidBrush(cellfillcolor);
            gfx.FillRectangle(CellBackBrush, rect.X, rect.Y, rect.Width, rect.Height);

            CellBackBrush.Dispose();
        }

        private void Render(HtmlRenderingContext hrc)
        {
            string cellFormat = GetCellBaseStyles(hrc.ContainingReference);
            // The already formatted string goes through AppendFormat again with no arguments, so
            // the style text must not contain braces.
            hrc.Html.AppendFormat(string.Format(
                        "\r\n<DIV style=\"{0};\">\r\n</DIV>\r\n", 
                        cellFormat + "; " + GetCellBorderStyles() + "; " + GetCellBackgroundStyles()
                        + "; " + GetTextAlignment()), 
                    new object[0]);
            foreach (DiagramObject currDO in this.DiagramObjects)
            {
                // Each child renders with CurrentObject set to itself. Afterwards CurrentObject is
                // set back to the cell, so the trailing image uses the cell's script id.
                hrc.CurrentObject = currDO;
                currDO.Render(new DiagramRenderingContext(hrc, DiagramRenderType.Html));
            }
            hrc.CurrentObject = this;
            hrc.Html.AppendFormat(String.Format(
                    "\r\n<IMG id={0} src=\"Resources/transparent.gif\" style=\"{1}\">\r\n", 
                    hrc.CurrentScriptObjectId, cellFormat), new object[0]);
        }

        public string GetCellBaseStyles(ReferenceDiagramObject containingReference)
        {
            string units = UnitFunctions.HtmlUnits(this.ContainingDocument.MeasurementUnits);
            DualRectangle refoffset = this.GetContainingReferenceOffset(containingReference);
            DualRectangle parentOffsetRect = this.GetParentOffsetRectangle();
            // Culture-fixed formatting keeps decimal points stable in CSS. A containing reference
            // adds its offset to left and top, while width and height come from BoundingRectangle,
            // each rounded by RoundSingle.
            return string.Format(
                    DiagramObject._BaseCulture,
                    "position:absolute; left:{0}" + units
                    + "; top:{1}" + units
                    + "; width:{2}" + units
                    + "; height:{3}" + units,
                    containingReference == null ? RoundSingle(this.Rectangle.Left + parentOffsetRect.Left) : RoundSingle((this.Rectangle.Left + parentOffsetRect.Left + refoffset.Left)),
                    containingReference == null ? RoundSingle(this.Rectangle.Top + parentOffsetRect.Top) : RoundSingle((this.Rectangle.Top + parentOffsetRect.Top + refoffset.Top)),
                    RoundSingle(this.BoundingRectangle.Width),
                    RoundSingle(this.BoundingRectangle.Height)
                );
            }

        private string GetCellBorderStyles()
        {
            int currentRow, currentColumn;
            Table parentTable = ((Table)this.Parent);
            parentTable.GetPosition(this, out currentRow, out currentColumn);
            // A border width of 0 is written as 1px, so the HTML always shows a border; a width of
            // 2 gives "BORDER-TOP: 2px solid" followed by the hex color.
            string borderStr = string.Format("BORDER-TOP: {0} " + "solid {1};" +
                    " BORDER-LEFT: {0} " + "solid {1};", (parentTable.BorderWidth == 0 ? "1px" : parentTable.BorderWidth.ToString(DiagramObject._BaseCulture) + "px"), GetHexRgbValue(parentTable.BorderColor));
            int rows = ((Table)this.Parent).Rows;
            int columns = ((Table)this.Parent).Columns;
            // Interior edges are drawn by the neighbouring cell's top or left border, so only the
            // outermost row and column add bottom and right.
            if (currentRow == rows - 1)
                borderStr += string.Format(" BORDER-BOTTOM: {0} " + "solid {1};", (parentTable.BorderWidth == 0 ? "1px" : parentTable.BorderWidth.ToString(DiagramObject._BaseCulture) + "px"), GetHexRgbValue(parentTable.BorderColor));
            if (currentColumn == columns - 1)
                borderStr += string.Format(" BORDER-RIGHT: {0} " + "solid {1};", (parentTable.BorderWidth == 0 ? "1px" : parentTable.BorderWidth.ToString(DiagramObject._BaseCulture) + "px"), GetHexRgbValue(parentTable.BorderColor));
            return borderStr;
        }

        private string GetCellBackgroundStyles()
        {
            // A transparent fill is written as white, #FFFFFF, and any other fill uses its hex RGB
            // value.
            if (this.FillColor != Color.Transparent)
                return string.Format("background-color:{0}", GetHexRgbValue(FillColor));
            else // RP's  tables are always white
                return string.Format("background-color:{0}", "#FFFFFF");
        }

        public override void RenderMove(DiagramRenderingContext context)
        {
            // Nothing is drawn for a cell while a drag is being shown.
            return; 
        }
        // Private members

        private const float _PADDING = 2f;
        private const float _MIN_WIDTH = 20f;
    }
}
