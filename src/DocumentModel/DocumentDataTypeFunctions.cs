/*
 * Converts DocumentDataType values to their name strings and back using two matching switch
 * statements, so a new enum member needs a case in both. Both methods throw a plain Exception for
 * anything they do not map.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel {
	using System;

	internal class DocumentDataTypeFunctions {
		//Force no object instantiation
		private DocumentDataTypeFunctions() {}

		/// <summary>
		/// An enum value outside the six listed members, such as an integer cast to
		/// DocumentDataType, reaches default and throws.
		/// </summary>
		public static string GetString( DocumentDataType d ) {
			switch(d) {
				case DocumentDataType.Text:
					return "Text";
				case DocumentDataType.Number:
					return "Number";
				case DocumentDataType.Date:
					return "Date";
				case DocumentDataType.SelectList:
					return "SelectList";
				case DocumentDataType.Hyperlink:
					return "Hyperlink";
				case DocumentDataType.Workflow:
					return "Workflow";
				default:
					throw new Exception("Should never get here.");
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive. "text", an empty string or null matches no case,
		/// falls out of the switch and throws.
		/// </summary>
		public static DocumentDataType GetDocumentDataType( string s ) {
			switch(s) {
				case "Text":
					return DocumentDataType.Text;
				case "Number":
					return DocumentDataType.Number;
				case "Date":
					return DocumentDataType.Date;
				case "SelectList":
					return DocumentDataType.SelectList;
				case "Hyperlink":
					return DocumentDataType.Hyperlink;
				case "Workflow":
					return DocumentDataType.Workflow;
			}

			throw new Exception("Should never get here.");
		}
	}
}
