/*
 * Maps DiagramUnits values to their English names and back again. The two switches are inverses,
 * and any other enum value or string throws.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	class DiagramUnitsFunctions
	{
		private DiagramUnitsFunctions()
		{
		}

		public static string GetString(DiagramUnits d)
		{
            switch(d)
            {
                case DiagramUnits.Inches:
                    return "Inches";
                case DiagramUnits.Pixels:
                    return "Pixels";
                case DiagramUnits.Centimeters:
                    return "Centimeters";
                default:
                    throw new Exception("Should never get here.");
            }
		}

		public static DiagramUnits GetDiagramUnits(string s)
		{
			// Matching is exact and case-sensitive, so "inches" is rejected.
			switch(s)
            {
                case "Inches":
                    return DiagramUnits.Inches;
                case "Pixels":
                    return DiagramUnits.Pixels;
                case "Centimeters":
                    return DiagramUnits.Centimeters;
                default:
                    throw new Exception("Should never get here.");
			}
		}
	}
}
