using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel;
using Quaratia.Legacy.Version3_1.DocumentModel.Generators;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	#region NodeEventArgs
	/// <summary>
	/// EventArgs for events which deal with nodes.
	/// </summary>
	internal class NodeEventArgs : EventArgs
	{
		private Node _node;

		public NodeEventArgs(Node newNode)
		{
			_node = newNode;
		}

		/// <summary>
		/// Gets the node which the event referred to.
		/// </summary>
		public Node Node
		{
			get
			{
				return _node;
			}
		}
	}
	#endregion

	/// <summary>
	///		Manages a general tree structure.
	/// </summary>
	/// <remarks>
	///		<para>This implementation does not really support the concept of
	///		multiple independent trees. That is, creating a node without a parent will
	///		not have any functional result on the other trees.</para>
	///		
	///		<para>This class has two main parts. The first part deals managing the
	///		nodes themselves. The second part allows for easier layout as well as
	///		miscellaneous operations.</para>
	///		
	///		<para>Click the <b>Events</b> button to view the events that you can
	///		subscribe to.</para>
	/// </remarks>
	internal class Node : PersistableObject
	{
		#region Constructors
			#region Principal Constructor
			/// <summary>
			///		Initializes a new node as the root of a tree in doc.
			/// </summary>
			protected internal Node(PersistableDocument doc) : this( doc, null){}
			#endregion
			#region Id Constructors
			#region None
			/// <summary>
			///		The children of this node.
			/// </summary>
			private ArrayList _ChildrenArrayList = new ArrayList();
			public Node(PersistableDocument doc,Guid id) : base(doc,id)
			{
			}
			#endregion
			#endregion
			#region Multiple Node Constructors
			/// <summary>
			/// Initializes this node as a child of the given node.
			/// </summary>
			private Node(PersistableDocument doc, Node parentNode) : this ( doc, parentNode, parentNode == null ? 0 : parentNode.NumberChildren ){}
			/// <summary>
			/// Initializes this node as a child of the given node at the given index.
			/// </summary>
			private Node(PersistableDocument doc, Node parentNode, int index) : base ( doc )
			{
				if( parentNode != null)
				{
					_Tree = parentNode.Tree;
					// The tree is set before InsertChild because InsertChild rejects a node whose
					// Tree differs from the parent's.
					parentNode.InsertChild( this, index);
				}
				else
				{
					// We need to an independent Tree object that can be easily determined from
					// anywhere in the tree and doesn't take up a lot of memory and doesn't require
					// and independent tree class.
					_Tree = (Tree) this;
					parentNode = null;
				}
			}
			#endregion
		#endregion

		#region Events
			#region ChildAdded
			public event NodeEventHandler ChildAdded;
			/// <summary>
			///		Fires the ChildAdded event.
			/// </summary>
			public void OnChildAdded( NodeEventArgs e)
			{
				if( this.ChildAdded != null)
				{
					this.ChildAdded(this, e);
				}
			}
			#endregion
			#region Removed
			public event NodeEventHandler Removed;
			/// <summary>
			///		Fires the Removed avent.
			/// </summary>
			public void OnRemoved( NodeEventArgs e)
			{
				if( this.Removed != null)
				{
					this.Removed(this, e);
				}
			}
			#endregion
		#endregion
		#region Properties
			#region ParentNode
			/// <summary>
			/// The node which is directly above this one.
			/// </summary>
			private Node _ParentNode = null;
			/// <summary>
			/// The node which is directly above this one.
			/// </summary>
			/// <exception cref="InvalidOperationException">
			///		<c><paramref>IsRootNode</paramref></c> is <c>true</c>.
			/// </exception>
			public Node ParentNode
			{
				get
				{
					if( !IsRootNode)
					{
						return _ParentNode;
					}
					else
					{
						// Calling this on a root throws rather than returning null, so callers
						// walking upwards must test IsRootNode first.
						throw new InvalidOperationException("No parent node exists for this node.");
					}
				}
			}
			#endregion
			#region Children
			/// <summary>
			/// The Nodes which are directly below this one.
			/// </summary>
			public Node[] Children
			{
				get
				{
					// Returns a fresh array each time, so changing it never changes the children.
					return( (Node[]) _ChildrenArrayList.ToArray( typeof( Node)));
				}
			}
			#endregion
			/// <summary>
			///		Returns <c>true</c> if there is no parent for this <c>Node</c>.
			/// </summary>
			public bool IsRootNode
			{
				get
				{
					return( _ParentNode == null);
				}
			}
			/// <summary>
			///		Returns <c>true</c> if this node has no children.
			/// </summary>
			public bool IsLeafNode
			{
				get
				{
					return( _ChildrenArrayList.Count == 0);
				}
			}
			/// <summary>
			///		Returns the index of a child node.
			/// </summary>
			/// <returns>
			///		Zero based index if the node exists, <c>-1</c> if the
			///		node does not exist.
			/// </returns>
			public int IndexOf( Node child)
			{
				return( _ChildrenArrayList.IndexOf( child));
			}
			/// <summary>
			///		Returns the index of this node in the parent.
			/// </summary>
			/// <returns>
			///		0 if the parent of this node is null.
			/// </returns>
			public int IndexInParent
			{
				get
				{
					if( _ParentNode != null)
					{
						return( _ParentNode.IndexOf( this));
					}
					else
					{
						return 0;
					}
				}
			}
			/// <summary>
			///		Returns the depth of the node.
			/// </summary>
			public int Depth
			{
				get
				{
					if( _ParentNode != null)
					{
						return( _ParentNode.Depth + 1);
					}
					else
					{
						return 0;
					}
				}
			}
			/// <summary>
			///		Returns the maximum depth of a child node below this node.
			/// </summary>
			public int MaxChildDepth
			{
				get
				{
					// A leaf reports its own absolute depth, so the result is always an absolute
					// depth and never a count relative to this node.
					if( IsLeafNode)
						return Depth;

					// Starting at zero is enough because every child returns at least its own
					// depth, which is greater than zero.
					int maxChildDepth = 0;
					
					foreach( Node childNode in _ChildrenArrayList)
					{
						maxChildDepth = Math.Max( maxChildDepth, childNode.MaxChildDepth);
					}

					return maxChildDepth;
				}
			}
			/// <summary>
			///		Returns the number of child nodes which are at the lowest
			///		level. If the Node is a leaf node then <c>1</c> is returned.
			/// </summary>
			public int NumberLeaves
			{
				get
				{
					if( IsLeafNode)
					{
						// A leaf counts as one leaf, so the grid in BuildQuadrant always gets at
						// least two columns.
						return 1;
					}
					
					// Not a leaf node. Need to add all of the child counts together.
					int numLeaves = 0;
					foreach( Node childNode in _ChildrenArrayList)
					{
						numLeaves += childNode.NumberLeaves;
					}
					return numLeaves;
				}
			}
			/// <summary>
			/// The tree which this node belongs to. Note that right now there is the
			/// hack of having it be the root of the node.
			/// </summary>
			private Tree _Tree = null;
			/// <summary>
			/// The tree which this node belongs to. Note that right now there is the
			/// hack of having it be the root of the node.
			/// </summary>
			public Tree Tree
			{
				get
				{
					return _Tree;
				}
			}
			private void AddLeavesToListHelper( ArrayList leavesList)
			{
				if( IsLeafNode)
				{
					leavesList.Add( this);
				}
				else
				{
					foreach( Node childNode in _ChildrenArrayList)
					{
						childNode.AddLeavesToListHelper(leavesList);
					}
				}
			}
			/// <summary>
			///		Returns an array of the child nodes which are leaf nodes
			/// </summary>
			public Node[] Leaves
			{
				get
				{
					ArrayList leavesList = new ArrayList();
					AddLeavesToListHelper( leavesList);
					return( (Node[]) leavesList.ToArray(typeof(Node)));
				}
			}
			public int NumberChildren
			{
				get
				{
					return( _ChildrenArrayList.Count);
				}
			}
			/// <summary>
			///		Returns true if <c>node</c> is <c>this</c> or
			///		an ancestor of <c>this</c>.
			/// </summary>
			public bool IsAncestorNode( Node node)
			{
				Node nodeToTest = this;
				// The walk stops at the root, so the final check covers the root itself, which the
				// loop never compares.
				while( !nodeToTest.IsRootNode)
				{
					if( ReferenceEquals( nodeToTest, node))
						return true;
					nodeToTest = nodeToTest.ParentNode;
				}
				return ReferenceEquals( nodeToTest, node);
			}
		#endregion
		#region Add Child Methods
			/// <summary>
			///		Adds a child to the current node.
			/// </summary>
			/// <returns>
			///		Returns the node which was added.
			/// </returns>
			public Node AddChild()
			{
				// This doesn't create a leak because .NET doesn't use reference counting
				// to determine if that the object should be destructed.
				return new Node( ContainingDocument, this);
			}
			/// <summary>
			///		This shouldn't be called. See <see cref="CopyAsChild(Node)"/>
			///		for an explanation.
			/// </summary>
			private Node AddChildCopy( Node nodeToCopy)
			{
				// Make a copy of the node.
				return new Node( ContainingDocument, this);
			}

			public void AddChild( Node node)
			{
				InsertChild( node, NumberChildren);
			}
		#endregion
		#region Insert Child Methods
			/// <summary>
			///		This inserts a child node at position <c>index</c>.
			/// </summary>
			public Node InsertChild( int index)
			{
				return new Node( ContainingDocument, this, index);
			}
			public void InsertChild( Node node, int index)
			{
				// Nodes from another tree are refused, so moving between trees needs a copy rather
				// than InsertChild.
				if( node.Tree != this.Tree)
				{
					throw new InvalidOperationException("This child never belonged to the same tree.");
				}
				// The index must lie between 0 and NumberChildren; ArrayList.Insert throws
				// otherwise. No check for duplicates or for an existing parent is made.
				_ChildrenArrayList.Insert( index, node);
				node._ParentNode = this;
				OnChildAdded( new NodeEventArgs( node));
			}
			/// <summary>
			/// This Node is added as a sibling of the parent node; this call returns the added node
			/// </summary>
			/// <returns></returns>
			public Node InsertSiblingBefore()
			{
				// Inserting at this node's own index shifts this node one place right, so the new
				// node sits before it. A root throws here through ParentNode.
				return ParentNode.InsertChild( IndexInParent);

			}
			/// <summary>
			/// This Node is added as a sibling of the parent node; this call returns the added node
			/// </summary>
			/// <returns></returns>
			public Node InsertSiblingAfter()
			{
				return ParentNode.InsertChild( IndexInParent + 1);
			}


		#endregion
		#region Copy As Child Methods
			/// <summary>
			///		Makes a copy of <c>nodeToCopy</c>, adds it as a child
			///		of <c>this</c>, and returns the new node.
			/// </summary>
			public Node CopyAsChild( Node nodeToCopy)
			{
				// Copying an ancestor, or the node itself, under this node is refused because the
				// copy would recurse into the copy it is building.
				if( IsAncestorNode( nodeToCopy))
				{
					throw new InvalidOperationException("You cannot insert a copy or move a node to a child of itself");
				}
				Node result = new Node( ContainingDocument, this);
				DeepCopyNodeHelper( nodeToCopy, result);				
				return result;
			}

			/// <summary>
			///		Makes a copy of <c>nodeToCopy</c>, adds it as a child
			///		of <c>this</c> at the specified index, and returns the new node.
			/// </summary>
			public Node CopyAsChild( int index, Node nodeToCopy)
			{
				if( IsAncestorNode( nodeToCopy))
				{
					throw new InvalidOperationException("You cannot insert a copy or move a node to a child of itself");
				}
				Node result = new Node( ContainingDocument, this, index);
				DeepCopyNodeHelper( nodeToCopy, result);				
				return result;
			}
			/// <summary>
			///		Copies node into a new parent node and inserts it before this node.
			/// </summary>
			public Node CopyAsSiblingBefore( Node node)
			{
				return ParentNode.CopyAsChild( IndexInParent, node);
			}
			/// <summary>
			///		Copies node into a new parent node and inserts it after this node.
			/// </summary>
			public Node CopyAsSiblingAfter( Node node)
			{
				return ParentNode.CopyAsChild( IndexInParent + 1, node);
			}
		#endregion
		#region Deep Copy Helpers
			/// <summary>
			///		Helps do the recursion on children nodes.
			/// </summary>
			protected static void DeepCopyNodeHelper( Node sourceNode, Node targetNode)
			{
				
				// A copy into another document takes the source's identifier; a copy in the same
				// document keeps its own, so no two nodes of one document share an identifier.
				if( sourceNode.ContainingDocument != targetNode.ContainingDocument)
					targetNode.SetUniqueIdentifier( sourceNode.UniqueIdentifier);

				if( !sourceNode.IsLeafNode)
				{
					Node copiedChild;
					foreach( Node childNode in sourceNode._ChildrenArrayList)
					{
						// AddChildCopy ignores its argument and only creates an empty child, and
						// the recursive call then fills in that child's identifier and children.
						copiedChild = targetNode.AddChildCopy(childNode);
						DeepCopyNodeHelper( childNode, copiedChild);
					}
				}
			}

			/// <summary>
			///		Creates a copy of this node and all of it's children.
			/// </summary>
			public virtual Node DeepCopy()
			{
				// The copy is a new root, a Tree of its own.
				Node copiedNode = new Tree(ContainingDocument);
				DeepCopyNodeHelper( this, copiedNode);
				return copiedNode;
			}
		#endregion
		#region Node Pruning Helper
			/// <summary>
			///		Removes the current element from the tree.
			/// </summary>
			public void PruneNode()
			{
				Node parent = this._ParentNode;
				ArrayList siblings = parent._ChildrenArrayList;
				// With one sibling, Clear and RemoveAt give the same result; either way the
				// removed node then drops its parent and becomes a root.
				if( siblings.Count == 1)
				{
					parent._ChildrenArrayList.Clear();
				}
				else
				{
					// IndexInParent must be read before removal, which holds because it is
					// evaluated as the argument.
					siblings.RemoveAt( IndexInParent);
				}
				this._ParentNode = null;
				OnRemoved( new NodeEventArgs( this));
			}
		#endregion
		#region Shaping
			/// <summary>
			///		Builds the quadrant.
			/// </summary>
			/// <param name="quadrant">
			///		The internal two dimensional array of nodesl
			///		where the new node is added.
			/// </param>
			/// <param name="nodePositions">
			///		The hashtable to hold the relationship between
			///		the key and the position in the table.
			/// </param>
			/// <remarks>
			///		The options for generating a table using the
			///		quadsocetry approach.
			///
			///		The table is built starting from the leaf nodes and
			///		works backwards till it hits the root. The depth
			///		of the table is defind from the maximum depth the
			///		currentNode can descend
			///
			///		The width of the table is defined in two steps:
			///		<list>
			///			<listheader>1. Seeding the quad location x values. The
			///				quad location is determined by the location
			///				of the child nodes</listheader>
			///			<item>Iterate through the leaf nodes</item>
			///			<item>Take the column axis and multiply by 2</item>
			///			<listheader>2. The iteration from the (depth-1) over
			///				the table</listheader>
			///			<item>Set the quadrant location to be (left column + right 
			///				column) /2</item>
			/// </list>
			/// Finally the table is traversed for drawing. Because the layout of the
			/// table is consistent in the depth position across the table the depth
			/// is used as an axis for the traversal of nodes.
			/// </remarks>
			public void BuildQuadrant( out Node[,] quadrant, out Hashtable nodePositions)
			{
				// Create the positions table.
				nodePositions = new Hashtable();

				// Calculate the width and height of the table.
				short width = (short) (MaxChildDepth - this.Depth + 1);
				// Two columns per leaf leave a gap between leaves, so a parent can be centred on a
				// column of its own; for example, children at columns 0 and 4 put the parent at
				// column 2.
				short height = (short) (NumberLeaves * 2);
				quadrant = new Node[ width, height];

				// Traverse the leaves of the node area adding in the minimum size.
				Node[] leaves = this.Leaves;
				for( short iter = 0; iter < leaves.Length; iter++)
				{
					Node leaf = leaves[iter];
					short currentColumn = (short) (iter * 2);
					// Rows are depths relative to this node, so this node is row 0 and the deepest
					// leaf is row width minus 1.
					short currentDepth = (short) (leaf.Depth - this.Depth);
					quadrant[(int) currentDepth, (int) currentColumn] = leaf;
					nodePositions.Add( leaf, new Position( currentDepth, currentColumn));
				}

				// Traverse the table from the bottom rightward and upwards. Starting on the
				// second row up and then backwards.
				for( int depth = width - 1; depth > 0; depth--)
				{
					for( int column = 0; column < height; column++)
					{
						Node nodeToConsider = quadrant[depth, column];
						if(	( nodeToConsider != null) &&
							!nodeToConsider.IsRootNode)
						{
							Node parent = nodeToConsider.ParentNode;
							if( !nodePositions.ContainsKey( parent))
							{
								Position firstChildPosition = (Position) nodePositions[parent._ChildrenArrayList[0]];
								Position lastChildPosition = (Position) nodePositions[parent._ChildrenArrayList[parent._ChildrenArrayList.Count - 1]];
								// Integer division rounds toward zero; for example, columns 0 and
								// 2 give column 1.
								short parentColumn = (short) ((firstChildPosition.ColumnPosition + lastChildPosition.ColumnPosition) / 2);
								short parentDepth = (short) (parent.Depth - this.Depth);
								quadrant[ parentDepth, parentColumn] = parent;
								nodePositions.Add( parent, new Position( parentDepth, parentColumn));
							}
						}
					}
				}
			}

			/// <summary>
			/// This function prints out the quad
			/// </summary>
			public void ShowQuadrant()
			{
				Hashtable hash;
				Node[,] quad;
				this.BuildQuadrant( out quad, out hash);
				System.Text.StringBuilder stringBuffer = new System.Text.StringBuilder();
				// The text is built and then dropped, so this method only exercises BuildQuadrant.
				for( int depth = 0; depth < quad.GetLength( 0); depth++)
				{
					for( int column = 0; column < quad.GetLength( 1); column++)
					{
						stringBuffer.AppendFormat( "|{0}", quad[ depth, column] != null ? "X" : "_");
					}
					stringBuffer.Append("|\n");
				}
			}
			/// <summary>
			///		Holds information about the layout cell
			///		in which nodes are to be layed out.
			/// </summary>
			private struct Position
			{
				public short RowPosition;
				public short ColumnPosition;

				public Position( short rowPos, short colPos)
				{
					this.RowPosition = rowPos;
					this.ColumnPosition = colPos;
				}
			}
		#endregion

		#region Overridden Methods
			public override void CommitObjectData()
			{
				OrderedList children = new OrderedList( AssociatedContext.DocumentContext);
				// The list is saved before it is filled, so SaveEntry must keep the reference and
				// not a snapshot for the children to be written.
				this.AssociatedContext.SaveEntry( "children", children);
				foreach( Node childNode in _ChildrenArrayList)
				{
					children.SaveEntry( new ObjectReference( childNode, this.AssociatedContext.DocumentContext));
				}
				if( _ParentNode != null)
				{
					AssociatedContext.SaveEntry( "parent-node", new ObjectReference( _ParentNode, this.AssociatedContext.DocumentContext));
				}
				if( _Tree != null)
				{
					AssociatedContext.SaveEntry( "tree", new ObjectReference( _Tree, this.AssociatedContext.DocumentContext));
				}
			}
			public override void LoadObjectData()
			{
				OrderedList children = (OrderedList)AssociatedContext.GetEntry( "children");
				foreach( Saveable childNode_ in children.Entries)
				{
					ObjectReference childNode = (ObjectReference) childNode_;
					// Children are restored in saved order, which keeps the indexes used by
					// IndexInParent and InsertChild.
					this._ChildrenArrayList.Add( (Node) childNode.ReferredObject);
				}

				Saveable parentNode_ = AssociatedContext.GetEntry( "parent-node");
				// A missing parent entry leaves _ParentNode null, which makes the node load as a
				// root.
				if( parentNode_ != null)
				{
					_ParentNode = (Node)( ((ObjectReference) parentNode_).ReferredObject);
				}
				Saveable tree_ = AssociatedContext.GetEntry( "tree");
				if( tree_ != null)
					_Tree = (Tree)( ((ObjectReference) tree_).ReferredObject);
			}
			public override string TypeName
			{
				get{return "Quaratia:Node";}
			}
		#endregion
		#region Tree Properties
		public Tree ParentTree
		{
			get
			{
				try
				{
					Node nodeToConsider = this;
					while( !nodeToConsider.IsRootNode)
					{
						nodeToConsider = nodeToConsider.ParentNode;
					}
					// This cast throws if the root is not a Tree; rethrowing with throw e resets
					// the stack trace to this line.
					return (Tree) nodeToConsider;
				}
				catch( Exception e)
				{
					throw e;
				}
			}
		}
		private void DepthFirstNodeCopyHelper( ArrayList list)
		{
			// Pre-order: each node comes before its children, and this node is included, unlike
			// All.
			list.Add( this);

			if( !IsLeafNode)
			{
				foreach( Node childNode in _ChildrenArrayList)
				{
					childNode.DepthFirstNodeCopyHelper( list);
				}
			}
		}
		public Node[] DepthFirstNodeList
		{
			get
			{
				ArrayList result = new ArrayList();
				DepthFirstNodeCopyHelper( result);
				return (Node[] ) result.ToArray( typeof( Node));
				
			}
		}

		public Node[] All
		{
			get
			{
				ArrayList all = new ArrayList();
				// Descendants only, in pre-order; this node itself is not included.
				foreach( Node child in this.Children)
				{
					all.Add( child);
					if( !child.IsLeafNode)
						all.AddRange( child.All);
				}
				return (Node[]) all.ToArray( typeof( Node));
			}
		}
		public ArrayList AllArrayList
		{
			get
			{
				ArrayList all = new ArrayList();
				foreach( Node child in this.Children)
				{
					all.Add( child);
					if( !child.IsLeafNode)
						all.AddRange( child.AllArrayList);
				}
				return all;
			}
		}
		#endregion

		#region GUI Related
		public void MoveNode( Node parent, int index)
		{
			// This node must already have a parent, because PruneNode reads the parent's child
			// list. The index is applied after removal, so it counts the remaining siblings.
			// Moving a node under itself or one of its descendants is refused.
			if( parent.IsAncestorNode( this))
			{
				throw new InvalidOperationException("You cannot insert a copy or move a node to a child of itself");
			}
			this.PruneNode();
			parent.InsertChild( this, index);
		}
		#endregion
	}
}
