/*
 * Bit flags for the directions a resize box may move; values combine with bitwise OR, so LeftRight
 * | UpDown gives 3, and None is 0.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    [Flags()]
    internal enum ResizeBoxMovementFreedom
    {
        LeftRight = 1 << 0,
        UpDown = 1 << 1,
        /// <summary>
        /// Bits 2 and 3 are left unset; the diagonal flags start at bit 4.
        /// </summary>
        UpRight = 1 << 4,
        DownLeft = 1 << 5,
        UpLeft = 1 << 6,
        DownRight = 1 << 7,
        None = 0,
    }
}
