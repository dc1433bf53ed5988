/*
 * Converts diagram measurements between centimeters, inches and pixels by first converting to
 * inches. Pixels are tied to the screen's horizontal DPI. The point, size and rectangle overloads
 * apply the float conversion to each component. Further helpers map units to and from HTML
 * suffixes and set a Graphics object's page units to match.
 */
using System;
using System.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel;

namespace Quaratia.Legacy.Version3_1.Drawing {
	
	internal class UnitFunctions {
		private UnitFunctions() {}

		/// <summary>
		/// Example: 5.08 cm becomes 2 inches, which at a ScreenDpiX of 96 gives 192 pixels. A
		/// source unit with no case leaves the value at 0, and a destination unit with no case
		/// throws.
		/// </summary>
		public static float Convert(DiagramUnits dest, DiagramUnits src, float measurement) {
			if (dest == src) return measurement;
            float iuMeasurement = 0;

			switch(src) {
				case DiagramUnits.Centimeters:
					iuMeasurement = measurement/2.54f;
					break;
				case DiagramUnits.Inches:
					iuMeasurement = measurement;
					break;
				case DiagramUnits.Pixels:
					iuMeasurement = measurement/DrawingFunctions.ScreenDpiX;
					break;
			}

			//iuMeasurement now represents measurement in inches, convert to dest
			switch(dest) {
				case DiagramUnits.Inches:
					return iuMeasurement;
				case DiagramUnits.Pixels:
					return iuMeasurement*DrawingFunctions.ScreenDpiX;
				case DiagramUnits.Centimeters:
					return iuMeasurement*2.54f;
			}

			throw new System.Exception("Invalid Destination Units Specified.");
		}

		/// <summary>
		/// Both coordinates use ScreenDpiX when pixels are involved, including Y.
		/// </summary>
		public static DualPoint Convert(DiagramUnits dest, DiagramUnits src, DualPoint p) {
			return new DualPoint(Convert(dest, src, p.X), Convert(dest, src, p.Y));
		}

        public static DualSize Convert(DiagramUnits dest, DiagramUnits src, DualSize s) {
            return new DualSize(Convert(dest, src, s.Width), Convert(dest, src, s.Height));
        }

        public static DualRectangle Convert( DiagramUnits dest, DiagramUnits src, DualRectangle r ) {
            return new DualRectangle( (PointF)new DualPoint( Convert( dest, src, r.X ), Convert( dest, src, r.Y ) ), (SizeF)new DualSize( Convert( dest, src, r.Width ), Convert( dest, src, r.Height ) ) );
        }

		/// <summary>
		/// Any unit without a case falls back to "px".
		/// </summary>
		public static string HtmlUnits(DiagramUnits du) {
			if (du.Equals(DiagramUnits.Pixels))
				return "px";
			if (du.Equals(DiagramUnits.Inches))
				return "in";
			if (du.Equals(DiagramUnits.Centimeters))
				return "cm";
			
			return "px";
		}

		/// <summary>
		/// The comparison is case-sensitive; "PX" or any unknown text maps to Pixels.
		/// </summary>
		public static DiagramUnits DiagramUnitsFromHtmlUnits(string s) {
			if (s.Equals("px"))
				return DiagramUnits.Pixels;
			if (s.Equals("in"))
				return DiagramUnits.Inches;
			if (s.Equals("cm"))
				return DiagramUnits.Centimeters;

			return DiagramUnits.Pixels;
		}

		public static void SetMeasurementPageUnits(Graphics gfx, DiagramUnits units) {
			switch(units) {
				case DiagramUnits.Inches:
					gfx.PageUnit = GraphicsUnit.Inch;
					break;
				case DiagramUnits.Pixels:
					gfx.PageUnit = GraphicsUnit.Pixel;
					break;
				case DiagramUnits.Centimeters:
					// GraphicsUnit has no centimeter unit, so millimeters with the scale
					// multiplied by 10 make one page unit one centimeter. The multiplication
					// builds on whatever scale is already set.
					gfx.PageUnit = GraphicsUnit.Millimeter;
					gfx.PageScale *= 10;
					break;
			}
		}
		
	}
}
