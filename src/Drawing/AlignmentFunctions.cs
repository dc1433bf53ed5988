/*
 * Converts between WinForms horizontal and content alignments, GDI+ StringAlignment and the text
 * names Near, Center and Far using static switch methods. Every method throws for a value outside
 * its listed cases.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.Drawing
{
	// misc alignment functions for Quaratia enumerated alignment types
	// which don't correlate to GDI+ text alignment types or
	// CSS2 text alignment types
	internal class AlignmentFunctions
	{
		/// <summary>
		/// The private constructor blocks instances; every member is static.
		/// </summary>
		private AlignmentFunctions(){}

		public static StringAlignment GetStringAlignment(HorizontalAlignment h)
		{
			switch(h)
			{
				case HorizontalAlignment.Left:
					return StringAlignment.Near;
				case HorizontalAlignment.Center:
					return StringAlignment.Center;
				case HorizontalAlignment.Right:
					return StringAlignment.Far;
				default:
					// Reached only when an integer cast to HorizontalAlignment is none of Left,
					// Center or Right.
					throw new InvalidOperationException("never will get here");
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive, so "center" or null falls to the default and
		/// throws; the method reads back exactly what GetString writes.
		/// </summary>
		public static StringAlignment GetStringAlignment(string s)
		{
            switch (s)
            {
                case "Center":
                    return StringAlignment.Center;
                case "Far":
                    return StringAlignment.Far;
                case "Near":
                    return StringAlignment.Near;
                default:
                    throw new Exception("Should never get here.");
            }
		}

		public static string GetString(StringAlignment s)
		{
            switch (s)
            {
                case StringAlignment.Center:
                    return "Center";
                case StringAlignment.Far:
                    return "Far";
                case StringAlignment.Near:
                    return "Near";
                default:
                    throw new Exception("Should never get here.");
            }
		}

		/// <summary>
		/// Reverses GetStringAlignment(HorizontalAlignment): Near maps back to Left and Far maps
		/// back to Right.
		/// </summary>
		public static HorizontalAlignment GetHorizontalAlignment(StringAlignment a)
		{
			switch(a)
			{
				case StringAlignment.Center:
					return HorizontalAlignment.Center;
				case StringAlignment.Near:
					return HorizontalAlignment.Left;
				case StringAlignment.Far:
					return HorizontalAlignment.Right;
				default:
					throw new InvalidOperationException("We will never get here");
			}
		}

		/// <summary>
		/// Reads only the row of the content alignment: Top gives Near, Middle gives Center and
		/// Bottom gives Far. For example, BottomLeft gives Far here and Near from
		/// GetHorizontalStringAlignment.
		/// </summary>
		public static StringAlignment GetVerticalStringAlignment(ContentAlignment a)
		{
			switch(a)
			{
				case ContentAlignment.TopLeft:
				case ContentAlignment.TopCenter:
				case ContentAlignment.TopRight:
					return StringAlignment.Near;

				case ContentAlignment.MiddleLeft:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.MiddleRight:
					return StringAlignment.Center;

				case ContentAlignment.BottomLeft:
				case ContentAlignment.BottomCenter:
				case ContentAlignment.BottomRight:
					return StringAlignment.Far;
			}
			// Reached by any value that is not a single named member, such as two alignment flags
			// combined.
			throw new InvalidOperationException("We will never get here");

		}

		/// <summary>
		/// Reads only the column of the content alignment: Left gives Near, Center gives Center and
		/// Right gives Far.
		/// </summary>
		public static StringAlignment GetHorizontalStringAlignment(ContentAlignment a)
		{
			switch(a)
			{
				case ContentAlignment.TopRight:
				case ContentAlignment.MiddleRight:
				case ContentAlignment.BottomRight:
					return StringAlignment.Far;
				case ContentAlignment.TopCenter:
				case ContentAlignment.MiddleCenter:
				case ContentAlignment.BottomCenter:
					return StringAlignment.Center;
				case ContentAlignment.TopLeft:
				case ContentAlignment.MiddleLeft:
				case ContentAlignment.BottomLeft:
					return StringAlignment.Near;
			}
			throw new InvalidOperationException("We will never get here");
		}
	}
}
