/*
 * Arranges masters in a tree whose folder nodes hold strings and whose other nodes hold
 * persistable objects. Drops and additions are placed by climbing to the nearest folder or the
 * root. Strings are saved as scalars and objects as references, and both are loaded back the same
 * way.
 */
using System;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	[QuaratiaSaveable("Quaratia:MasterTreeMap")]
	internal class MasterTreeMap : TreeMap
	{
        public MasterTreeMap(PersistableDocument doc) : base(doc)
        {
		}
		public MasterTreeMap(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public override string GetNewName(Node node, object obj)
		{
			// A Guid object gets the fixed default name "New Master"; every other object gets the
			// base map's name.
			if(obj is Guid)
			{
				return "New Master";
			}
			else
			{
				return base.GetNewName(node, obj);
			}

		}


		protected override Saving.Saveable GetSaveable(object data, Saving.DocumentPersistenceContext docCtx)
		{
			if(data is string)
			{
				return new Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar((string) data, docCtx);
			}
			else if(data is PersistableObject)
			{
				return new Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference((PersistableObject) data, docCtx);
			}
			else
			{
				throw new Exception("Master Maps should only contain strings and persistable objects");
			}
		}

		protected override object LoadSaveable(Quaratia.Legacy.Version3_1.DocumentModel.Saving.Saveable savedData)
		{
			if(savedData is Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference)
			{
				return ((Quaratia.Legacy.Version3_1.DocumentModel.Saving.ObjectReference) savedData).ReferredObject;
			}
			// Anything that is not an object reference is treated as a scalar; any other Saveable
			// type makes this cast throw.
			Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar s = (Quaratia.Legacy.Version3_1.DocumentModel.Saving.Scalar) savedData;
			return s.Value;
		}

		public override void GetDropParams(Node dropNode, out Node parentNode, out int index)
		{
			// Find out if dropNode is the tree or a folder
			parentNode = GetParentFolder(dropNode);

			// Dropping on a folder inserts at its top; dropping on an item inserts right after it,
			// so dropping on the third child gives index 3.
			if(IsFolder(dropNode))
			{
				index = 0;
			}
			else
			{
				index = dropNode.IndexInParent +1;
			}

		}


		public override void GetAddParams(object obj, Node targetNode, out Node parentNode, out int index)
		{
			// With no target the object goes to the end of the root, for example index 5 when the
			// root has five children.
			if(targetNode == null)
			{
				parentNode = Tree;
				index = Tree.NumberChildren;
			}
			else if(IsFolder(targetNode))
			{
				parentNode = targetNode;
				index = parentNode.NumberChildren;
			}
			else
			{
				parentNode = GetParentFolder(targetNode);
				index = targetNode.IndexInParent + 1;
			}
		}

		private Node GetParentFolder(Node node)
		{
			// Climbs parent links until a folder or the root is reached; it returns null only if
			// the chain ends before reaching either.
			if(IsFolder(node) || node == Tree)
			{
				return node;
			}
			else
			{
				node = node.ParentNode;
				if(node != null)
				{
					return GetParentFolder(node);
				}
				else
				{
					return null;
				}
			}
		}

		public override System.Drawing.Image GetPreviewImage(Node node)
		{
			if(!IsFolder(node))
			{
				return new System.Drawing.Bitmap(64,64);
			}
			else
			{
				return null;
			}
		}

		private bool IsFolder(Node node)
		{
			return GetObjectFromNode(node) is string;
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:MasterTreeMap";
			}
		}

	}
}
