/*
 * Declares a node of a doubly linked list whose stored value can be read and replaced.
 */
namespace Quaratia.Legacy.Version3_1.Collections
{
	internal interface IListNode
	{
		IListNode Next{get;}
		IListNode Previous{get;}

		object Value{set; get;}
	}
}
