/*
 * Converts between GridStyle values and their exact, case-sensitive names "Dots", "Lines" and
 * "None". The private constructor leaves only static use. Any other string or enum value throws a
 * plain Exception.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class GridStyleFunctions
	{
		private GridStyleFunctions()
		{
		}

		#region String Utilities

		public static GridStyle GetGridStyle(string s)
		{
			switch (s)
			{
				case "Dots":
					return GridStyle.Dots;
				case "Lines":
					return GridStyle.Lines;
				case "None":
					return GridStyle.None;
			}
			throw new Exception("Invalid enum value.");
		}

		public static string GetString(GridStyle g)
		{
			switch (g)
			{
				case GridStyle.Dots:
					return "Dots";
				case GridStyle.Lines:
					return "Lines";
				case GridStyle.None:
					return "None";
			}
			throw new Exception("Invalid enum value.");
		}
		#endregion
	}
}
