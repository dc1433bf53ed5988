/*
 * Exception type for the document property code, with the three usual constructors: no arguments,
 * a message, or a message with an inner exception.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for DocumentPropertyException.
	/// </summary>
	internal class DocumentPropertyException : Exception
	{
		public DocumentPropertyException(string message) : base(message)
		{
		}

		public DocumentPropertyException()
		{}
		public DocumentPropertyException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
