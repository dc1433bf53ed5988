/*
 * Names the style properties that can change: border and fill colours, border width, both
 * alignments, font name and size, bold, italic, underline and fore colour.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal enum StyleProperty
    {
        BorderColor,
        FillColor,
        BorderWidth,
        VerticalAlignment,
        HorizontalAlignment,
        FontName,
        FontSize,
        Bold,
        Italic,
        Underline,
        ForeColor,
    }
}
