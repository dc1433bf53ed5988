/*
 * Maps each of the three PrototypeLinkStyle values to its member name and back with matching
 * switch statements. Any value or string not listed throws, so a new enum member needs a case in
 * both methods.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel {
	using System;

	/// <summary>
	/// Converts PrototypeLinkStyle enums to strings
	/// </summary>
	internal class PrototypeLinkStyleFunctions {
		//Force no object instantiation
		private PrototypeLinkStyleFunctions() {}

		public static string GetString(PrototypeLinkStyle p) {
			switch(p) {
				case PrototypeLinkStyle.AlwaysDisplayTargets:
					return "AlwaysDisplayTargets";
				case PrototypeLinkStyle.DisplayMultipleTargetsOnly:
					return "DisplayMultipleTargetsOnly";
				case PrototypeLinkStyle.NeverDisplayTargets:
					return "NeverDisplayTargets";
			}

			throw new Exception("Invalid enum value");
		}

		/// <summary>
		/// Matching is exact and case-sensitive. A lowercase name, an empty string or null matches
		/// no case and throws "Invalid enum value".
		/// </summary>
		public static PrototypeLinkStyle GetPrototypeLinkStyle(string s) {
			switch(s) {
				case "AlwaysDisplayTargets":
					return PrototypeLinkStyle.AlwaysDisplayTargets;
				case "DisplayMultipleTargetsOnly":
					return PrototypeLinkStyle.DisplayMultipleTargetsOnly;
				case "NeverDisplayTargets":
					return PrototypeLinkStyle.NeverDisplayTargets;
			}

			throw new Exception("Invalid enum value");
		}
	}
}
