/*
 * A serializable node for a doubly linked ring, holding links to its neighbours and an untyped
 * value. Next and Previous expose the links only through IListNode.
 */
using System;

namespace Quaratia.Legacy.Version3_1.Collections
{
	[Serializable()]
	internal class ListNode : IListNode
	{
		public ListNode next;
		public ListNode previous;
		public object value;

		public ListNode()
		{
			// Pointing both links at itself makes a lone node a closed ring of one.
			this.previous = this.next = this;
		}

		/// <summary>
		/// The copy takes the source's neighbours, but those neighbours still link to the source,
		/// not to the copy.
		/// </summary>
		public ListNode(ListNode source)
		{
			this.next = source.next;
			this.previous = source.previous;
			this.value = source.Value;
		}

		public ListNode(ListNode next, ListNode previous, object value)
		{
			this.next = next;
			this.previous = previous;
			this.value = value;
		}

		#region IListNode Members

		public IListNode Next
		{
			get
			{
				return this.next;
			}
		}

		public IListNode Previous
		{
			get
			{
				return this.previous;
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		#endregion

	}
}
