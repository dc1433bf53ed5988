/*
 * Adds nothing to ListNode except the IListHead interface.
 */
using System;

namespace Quaratia.Legacy.Version3_1.Collections
{
	[Serializable()]
	internal class ListHead : ListNode, IListHead
	{
		public ListHead()
		{
		}
	}
}
