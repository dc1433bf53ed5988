/*
 * Declares an object with a read-only name and an event raised when it changes.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal interface INamedObject
	{
		event EventHandler NameChanged;
		string Name{get;}
	}
}
