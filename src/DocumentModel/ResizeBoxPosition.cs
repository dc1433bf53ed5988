/*
 * Places a resize box at one of eight edge or corner positions, or leaves it Free.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal enum ResizeBoxPosition
    {
        Free,
        TopLeft,
        Top,
        TopRight,
        Left,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }
}
