namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Pairs a tree node with the object mapped to it.
	/// </summary>
	internal class TreeMapNodeEventArgs
	{
		private Node _TreeMapNode;
		private object _TreeMapObject;

		public TreeMapNodeEventArgs(Node n, object obj)
		{
			_TreeMapNode = n;
			_TreeMapObject = obj;
		}

		public Node TreeMapNode
		{ get { return _TreeMapNode; } }

		public object TreeMapObject
		{ get { return _TreeMapObject; } }
	}
}
