using System;
using System.Drawing;
using System.Collections;

using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	/// <summary>
	/// Maps tree nodes to the objects they represent and raises events as nodes are added or
	/// removed.
	/// </summary>
	internal abstract class TreeMap : PersistableObject
	{
		public event TreeMapNodeEventHandler TreeMapNodeAdded;
		public event TreeMapNodeEventHandler TreeMapNodeRemoved;
		public event PageChangedEventHandler PageChanged;

		private Tree _Tree;

		//For rapid bidirectional referral between node/page
		private Hashtable _NodeTable = new Hashtable();

		protected abstract Saveable GetSaveable(object data, DocumentPersistenceContext docCtx);
		protected abstract object LoadSaveable(Saveable savedData);


		public TreeMap(PersistableDocument doc)
			: base(doc)
		{
			this._Tree = new Tree(doc);
		}

		public TreeMap(PersistableDocument doc, Guid id)
			: base(doc, id)
		{
			// no other initialization
		}

		public Tree Tree
		{
			get
			{
				return this._Tree;
			}
		}

		public void AssignObjectToNode(Node node, object obj)
		{
			// The first assignment wins; a second call for the same node is ignored.
			if(this._NodeTable[node] == null)
			{
				this._NodeTable[node] = obj;
			}
		}

		public object GetObjectFromNode(Node node)
		{
			return this._NodeTable[node];
		}

		/// <summary>
		/// Linear search compared by reference, so a boxed Guid equal in value will not match.
		/// </summary>
		public Node GetNodeFromObject(object obj)
		{
			foreach(Node n in this._NodeTable.Keys)
			{
				if(this._NodeTable[n] == obj)
					return n;
			}
			return null;
		}

		#region Insertion & Removal

		/// <summary>
		/// This is not negotiable.
		/// For rapid bi-directional.
		/// Can be subclassed to increase functionality.
		/// </summary>
		/// <param name="newNode">Just-created node or null if none exists.</param>
		/// <param name="parentNode">Parent node for new node.</param>
		/// <param name="index">Index for new node.</param>
		/// <param name="obj">Object to be referenced.</param>
		/// <returns>Newly added node in tree. Will create new node if <code>newNode</code> is null.</returns>
		public Node AddNode(Node newNode, Node parentNode, int index, object obj)
		{
			// With no node given, a new child is created at the index; otherwise the given node is
			// inserted there.
			if(newNode == null)
			{
				newNode = parentNode.InsertChild(index);
			}
			else
			{
				parentNode.InsertChild(newNode, index);
			}

			this.AssignObjectToNode(newNode, obj);
			this.OnTreeMapNodeAdded(new TreeMapNodeEventArgs(newNode, obj));

			return newNode;
		}

		/// <summary>
		/// This is not negotiable.
		/// For rapid bi-directional.
		/// Can be subclassed to increase functionality.
		/// </summary>
		/// <param name="node">This node will be Pruned (made a child of non-existence).</param>
		public void RemoveNode(Node node)
		{
			// The table entry is kept after pruning; saving skips it because the node is no longer
			// in the tree.
			Object obj = this._NodeTable[node];
			node.PruneNode();
			this.OnTreeMapNodeRemoved(new TreeMapNodeEventArgs(node, obj));
		}

		#endregion

		public void OnTreeMapNodeRemoved(TreeMapNodeEventArgs e)
		{
			if(TreeMapNodeRemoved != null)
			{
				TreeMapNodeRemoved(this, e);
			}
		}

		public void OnTreeMapNodeAdded(TreeMapNodeEventArgs e)
		{
			if(TreeMapNodeAdded != null)
			{
				TreeMapNodeAdded(this, e);
			}
		}

		public void OnPageChanged(PageChangedEventArgs e)
		{
			if(PageChanged != null)
				PageChanged(this, e);
		}

		/// <summary>
		/// Defines rule-set for nodes.
		/// </summary>
		/// <param name="node">Node being attached to.</param>
		/// <returns>Name for node to be displayed on screen.</returns>
		public string GetNewFolderName(Node node)
		{
			return "New Folder";
		}

		/// <summary>
		/// Guids stand for pages and strings for folders.
		/// </summary>
		public virtual string GetNewName(Node node, object obj)
		{
			if(obj is Guid)
				return "New Page";
			else if(obj is string)
				return GetNewFolderName(node);
			else
				return "New";
		}


		/// <summary>
		/// Defines rule-set for nodes.
		/// </summary>
		/// <param name="node">Node being attached to.</param>
		/// /// <returns>Index from image in ImageList that should be shown when node is collapsed.</returns>
		public virtual int GetCollapsedImageIndex(Node node)
		{
			if(this._NodeTable[node] is Guid)
			{
				return 0;
			}
			else if(this._NodeTable[node] is string)
			{
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Defines rule-set for nodes.
		/// </summary>
		/// <param name="node">Node being attached to.</param>
		/// /// <returns>Index from image in ImageList that should be shown when node is expanded.</returns>
		public virtual int GetExpandedImageIndex(Node node)
		{
			if(this._NodeTable[node] is Guid)
			{
				return 0;
			}
			else if(this._NodeTable[node] is string)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Can the drag node be dropped on drop node?
		/// </summary>
		/// <param name="dragNode">Node being dragged</param>
		/// <param name="dropNode">Node to drop on</param>
		/// <returns></returns>
		public virtual bool CanDrop(Node dragNode, Node dropNode)
		{
			// Refuses a drop onto the dragged node itself or any of its descendants.
			return(!IsChildOf(dropNode, dragNode));
		}

		/// <summary>
		/// Can the node be renamed?
		/// </summary>
		/// <param name="node">Node being renamed.</param>
		/// <returns>True if node can be renamed.</returns>
		public virtual bool CanRename(Node node)
		{
			return true;
		}

		/// <summary>
		/// Get new parent for node being dropped.
		/// </summary>
		/// <param name="dropNode">Node underneath of dragged node.</param>
		/// <param name="parentNode">new parent node to add into.</param>
		/// <param name="index">Index for new items.</param>
		public virtual void GetDropParams(Node dropNode, out Node parentNode, out int index)
		{
			parentNode = dropNode;
			index = 0;
		}

		/// <summary>
		/// Get new parent for object being adding to the tree.
		/// </summary>
		/// <param name="obj">The object being added.</param>
		/// <param name="targetNode">The node that is selected.</param>
		/// <param name="parentNode">new parent node to add into.</param>
		/// <param name="index">Index for new items.</param>
		public virtual void GetAddParams(object obj, Node targetNode, out Node parentNode, out int index)
		{
			parentNode = targetNode;

			if(targetNode != null)
			{
				index = targetNode.NumberChildren;
			}
			else
			{
				index = this.Tree.NumberChildren;
			}
		}

		/// <summary>
		/// Creates a preview image for a particular node.
		/// </summary>
		/// <param name="node">Node to preview.</param>
		/// <returns>New image, or null if no image available.</returns>
		public virtual Image GetPreviewImage(Node node)
		{
			return null;
		}

		/// <summary>
		/// Is this node a child of the parent?
		/// Most of the work for the previous CanMove and CanDrop functions.
		/// </summary>
		/// <param name="child">Child node.</param>
		/// <param name="parent">Potential parent node.</param>
		/// <returns>True if node is a descendant of other node.</returns>
		public bool IsChildOf(Node child, Node parent)
		{
			// A node counts as a child of itself.
			if(child.Equals(parent))
			{
				return true;
			}
			for(Node n = child.ParentNode; n != null; n = n.ParentNode)
			{
				if(n.Equals(parent))
				{
					return true;
				}
				// Stops at the root, so a parent above the root is never matched.
				if(n.IsRootNode)
				{
					return false;
				}
			}

			return false; // most likely a node wasn't properly attached (everything should be related to root node)
		}

		public Guid RootPagePackageId
		{
			get
			{
				// Assumes the tree has at least one child holding a Guid; an empty tree fails
				// here.
				return this.GetPagePackageId(this._Tree.Children[0]);
			}
		}

		public Node GetNode(Page p)
		{
			foreach(Node n in this._NodeTable.Keys)
			{
				// The cast throws if a node maps to a non-Page value such as a Guid.
				if(p == (Page) this._NodeTable[n])
					return n;
			}

			throw new System.Exception("Page not found!");
		}

		public Guid GetPagePackageId(Node n)
		{
			return (Guid) this._NodeTable[n];
		}

		public Page GetPageByUniqueIdentifier(Guid id)
		{
			foreach(Page p in this._NodeTable.Values)
			{
				if(p.UniqueIdentifier.Equals(id))
				{
					return p;
				}
			}

			return null;
		}

		public bool PageExists(Page page)
		{
			foreach(Node n in this._NodeTable.Keys)
			{
				// Pruned nodes stay in the table, so membership in the live tree is checked first.
				if(this._Tree.AllArrayList.Contains(n))
				{
					Page p = (Page) this._NodeTable[n];
					if(p == page)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool HasPages
		{
			get
			{
				return !this._Tree.IsLeafNode;
			}
		}

		public override void CommitObjectData()
		{
			ArrayList treeArray = this._Tree.AllArrayList;

			KeyedDictionary nodes = new KeyedDictionary(this.AssociatedContext.DocumentContext);
			// The dictionary is registered before it is filled; entries added afterwards still
			// belong to it.
			this.AssociatedContext.SaveEntry("node-table", nodes);


			foreach(Node currentKey in this._NodeTable.Keys)
			{
				if(treeArray.Contains(currentKey)) //Do not save nodes which have been pruned. 
				{
					Object currentValue = this._NodeTable[currentKey];
					Saveable value = GetSaveable(currentValue, this.AssociatedContext.DocumentContext);
					nodes.SaveEntry(new ObjectReference(currentKey, this.AssociatedContext.DocumentContext), value);
				}
			}

			this.AssociatedContext.SaveEntry("tree", new ObjectReference(this._Tree, this.AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			KeyedDictionary nodes = (KeyedDictionary) this.AssociatedContext.GetEntry("node-table");

			foreach(Keyable currentKey in nodes.Keys)
			{
				Node node = (Node) ((ObjectReference) currentKey).ReferredObject;
				Saveable savedData = nodes.GetEntry(currentKey);
				Object result = LoadSaveable(savedData);
				// Node objects come back by reference, so they must already be resolvable when
				// this runs.
				this._NodeTable[node] = result;
			}

			this._Tree = (Tree) ((ObjectReference) this.AssociatedContext.GetEntry("tree")).ReferredObject;
		}
	}
}
