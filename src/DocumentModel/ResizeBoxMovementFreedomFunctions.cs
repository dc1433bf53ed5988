/*
 * Converts a ResizeBoxMovementFreedom flag set to and from a comma-separated string of flag names;
 * the class has only static methods and a private constructor.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for ResizeBoxMovementFreedomFunctions.
	/// </summary>
	internal class ResizeBoxMovementFreedomFunctions
	{
		private ResizeBoxMovementFreedomFunctions()
		{
		}

		public static string GetString(ResizeBoxMovementFreedom f)
		{
			// Starting from "None" and removing "None," afterwards gives "None" for an empty set.
			// For LeftRight with UpDown, it turns "None,LeftRight,UpDown" into "LeftRight,UpDown".
			string result = "None";
			if ((f & ResizeBoxMovementFreedom.LeftRight) > 0) result += ",LeftRight";
			if ((f & ResizeBoxMovementFreedom.UpDown) > 0) result += ",UpDown";
			if ((f & ResizeBoxMovementFreedom.UpRight) > 0) result += ",UpRight";
			if ((f & ResizeBoxMovementFreedom.DownLeft) > 0) result += ",DownLeft";
			if ((f & ResizeBoxMovementFreedom.UpLeft) > 0) result += ",UpLeft";
			if ((f & ResizeBoxMovementFreedom.DownRight) > 0) result += ",DownRight";
			result = result.Replace("None,", "");
			return result;
		}

		public static ResizeBoxMovementFreedom GetResizeBoxMovementFreedom(string s)
		{
			ResizeBoxMovementFreedom result = ResizeBoxMovementFreedom.None;
			// Each flag is set when its name appears anywhere in the string, so order and
			// separators do not matter and "None" yields no flags.
			if (s.IndexOf("LeftRight") >= 0) result |= ResizeBoxMovementFreedom.LeftRight;
			if (s.IndexOf("UpDown") >= 0) result |= ResizeBoxMovementFreedom.UpDown;
			if (s.IndexOf("UpRight") >= 0) result |= ResizeBoxMovementFreedom.UpRight;
			if (s.IndexOf("DownLeft") >= 0) result |= ResizeBoxMovementFreedom.DownLeft;
			if (s.IndexOf("UpLeft") >= 0) result |= ResizeBoxMovementFreedom.UpLeft;
			if (s.IndexOf("DownRight") >= 0) result |= ResizeBoxMovementFreedom.DownRight;
			return result;
		}
	}
}
