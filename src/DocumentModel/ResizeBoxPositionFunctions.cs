/*
 * Converts ResizeBoxPosition values to their exact names and back, so a position can be stored as
 * text and read again; any other value or string throws.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal class ResizeBoxPositionFunctions
    {
        /// <summary>
        /// Private constructor: the class offers only static methods.
        /// </summary>
        private ResizeBoxPositionFunctions(){}
        /// <summary>
        /// Each named member maps to the same text that GetResizeBoxPosition accepts, so the two
        /// round-trip.
        /// </summary>
        public static string GetString(ResizeBoxPosition r)
        {
            switch(r)
            {
                case ResizeBoxPosition.Free: return "Free";
                case ResizeBoxPosition.TopLeft: return "TopLeft";
                case ResizeBoxPosition.Top: return "Top";
                case ResizeBoxPosition.TopRight: return "TopRight";
                case ResizeBoxPosition.Left: return "Left";
                case ResizeBoxPosition.Right: return "Right";
                case ResizeBoxPosition.BottomLeft: return "BottomLeft";
                case ResizeBoxPosition.Bottom: return "Bottom";
                case ResizeBoxPosition.BottomRight: return "BottomRight";
            }
            throw new Exception("Invlaid Enum value");
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so "topleft" throws rather than mapping to
        /// TopLeft; a null string matches no case and also throws.
        /// </summary>
        public static ResizeBoxPosition GetResizeBoxPosition(string s)
        {
            switch(s)
            {
                case "Free": return ResizeBoxPosition.Free;
                case "TopLeft": return ResizeBoxPosition.TopLeft;
                case "Top": return ResizeBoxPosition.Top;
                case "TopRight": return ResizeBoxPosition.TopRight;
                case "Left": return ResizeBoxPosition.Left;
                case "Right": return ResizeBoxPosition.Right;
                case "BottomLeft": return ResizeBoxPosition.BottomLeft;
                case "Bottom": return ResizeBoxPosition.Bottom;
                case "BottomRight": return ResizeBoxPosition.BottomRight;
            }
            throw new Exception("Invlaid Enum value");
        }

    }
}
