/*
 * Checks whether a string value fits a document data type by switching on the type. Text, Date,
 * Number and SelectList all accept any value, including null. Only a type outside those four
 * returns false.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

	/// <summary>
	/// Summary description for DocumentData.
	/// </summary>
	internal class DocumentData
	{
		/// <summary>
		/// The private constructor stops instances from being created, since every member here is
		/// static.
		/// </summary>
		private DocumentData()
		{
		}

		public static bool DataIsOfType(string value, DocumentDataType type)
		{
			switch (type)
			{
				case DocumentDataType.Text:
					return DataIsText(value);
				case DocumentDataType.Date:
					return DataIsDate(value);
                case DocumentDataType.Number:
					return DataIsNumber(value);
                case DocumentDataType.SelectList:
                    return true;
			}
			return false;
		}

		public static bool DataIsText(string value)
		{
			return true;
		}

		public static bool DataIsDate(string value)
		{
			return true;
		}

		public static bool DataIsNumber(string value)
		{
			return true;
		}


	}
}
