using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Summary description for Tree.
	/// </summary>
    // There is no SaveableMap for Trees... they should only be Maps...
    internal sealed class Tree : Node
	{
        public Tree(PersistableDocument doc) : base(doc)
        {
		}
        public Tree(PersistableDocument doc, Guid id)
            : base(doc, id)
        {
		}

		/// <summary>
		/// The copy lives in the same document but gets a new identity. Children are copied by the
		/// shared node helper.
		/// </summary>
		public override Node DeepCopy()
		{
			Tree copy = new Tree(ContainingDocument);
			Node.DeepCopyNodeHelper(this, copy);
			return copy;
		}
		public override string TypeName
		{
			get
			{
				return "Quaratia:Tree";
			}
		}
	}
}
