namespace Quaratia.Legacy.Version3_1.Collections
{
	/// <summary>
	/// Marks the sentinel node that heads a circular list.
	/// </summary>
	internal interface IListHead : IListNode
	{
	}
}
