/*
 * Keeps a table that maps each node of a tree to a page, and raises events when pages are added,
 * removed or swapped. When the tree root or an already mapped node reports a new child,
 * Node_ChildAdded creates a fresh Page for it, records it, and hooks the child's own ChildAdded
 * and Removed events, so the table grows with the tree. Removing a node only raises PageRemoved;
 * its table entry stays, so name checks and saving filter against the tree's AllArrayList. Saving
 * writes the live node-to-page pairs and the tree as references, and loading rebuilds the table
 * and hooks the same handlers again.
 */
using System;
using System.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

namespace Quaratia.Legacy.Version3_1.DocumentModel 
{
	internal class Sitemap : PersistableObject
	{
		/// <summary>
		/// Stays null in the identifier constructor until LoadObjectData restores it.
		/// </summary>
		private Tree _Tree = null;
		/// <summary>
		/// Keys are Node and values are Page; entries stay in the table after their node leaves the
		/// tree.
		/// </summary>
		private Hashtable _NodeTable = new Hashtable();

		#region Tree events
		public event PageEventHandler PageRemoved;
		public event PageEventHandler PageAdded;
		public event PageChangedEventHandler PageChanged;

		public void OnPageRemoved(PageEventArgs e)
		{
			if (PageRemoved != null)
				PageRemoved(this, e);
		}

		public void OnPageAdded(PageEventArgs e)
		{
			if (PageAdded != null)
				PageAdded(this, e);
		}

		public void OnPageChanged(PageChangedEventArgs e)
		{
			if (PageChanged != null)
				PageChanged(this, e);
		}
		#endregion

		public Sitemap(PersistableDocument doc) : base(doc)
		{
			_Tree = new Tree(doc);

			// Only the root is hooked here; each descendant is hooked in Node_ChildAdded when it
			// first appears.
			_Tree.ChildAdded += new NodeEventHandler(Node_ChildAdded);
		}

		public Sitemap(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		public Tree Tree
		{
			get { return _Tree; }
		}

		private void Node_ChildAdded(object sender, NodeEventArgs e)
		{
			Node n = e.Node;
			// The check skips an already mapped node, so a repeated event neither replaces its
			// page nor hooks the handlers a second time.
			if (_NodeTable[n] == null)
			{
				Page p = new Page(base.ContainingDocument);

				_NodeTable[n] = p;

				n.ChildAdded += new NodeEventHandler(Node_ChildAdded);
				n.Removed += new NodeEventHandler(Node_Removed);

				this.OnPageAdded(new PageEventArgs(p));
			}
		}

		private void Node_Removed(object sender, NodeEventArgs e)
		{
			Node n = e.Node;
			// The entry is not removed, so GetPage and GetNode still find the page of a removed
			// node.
			if (_NodeTable.ContainsKey(n))
			{
				this.OnPageRemoved(new PageEventArgs((Page) _NodeTable[n]));
			}
		}

		public void SetPage(Node n, Page p)
		{
			// Throws when n has no page; otherwise it replaces the page and reports both the old
			// page and the new one.
			Page old = (Page) _NodeTable[n];
			if (old == null)
				throw new Exception("No such node in tree.");

			_NodeTable[n] = p;

			this.OnPageChanged(new PageChangedEventArgs(old, p));
		}

		public Page RootPage
		{
			get
			{
				// Expects the tree to have at least one child; the first child's page is the root
				// page.
				return this.GetPage(this.Tree.Children[0]);
			}
		}

		public Node GetNode(Page p)
		{
			Node n = null;
			// This is a linear search over every key, including removed nodes; if several nodes
			// share a page, the one found first in Hashtable order wins.
			foreach (Node n1 in _NodeTable.Keys)
			{
				if (p == (Page) _NodeTable[n1])
				{
					n = n1;
					break;
				}
			}
			if (n == null)
				throw new Exception("Page not found!");

			return n;
		}

		public Page GetPage(Node n)
		{
			return (Page) _NodeTable[n];
		}

		public Page GetPageByUniqueIdentifier(Guid id)
		{
			// Returns null instead of throwing when nothing matches, unlike GetNode; pages of
			// removed nodes are searched too.
			foreach (Page p in _NodeTable.Values)
			{
				if (p.UniqueIdentifier.Equals(id))
					return p;
			}
			
			return null;
		}
		
		public Page GetPageByPageFragmentIdentifier(Guid id)
		{
			foreach (Page p in _NodeTable.Values)
			{
				if (p.PageFragmentIdentifier.Equals(id))
					return p;
			}

			return null;
		}
		
		#region Some helper functions for generating unique names
		/// <summary>
		/// Returns a name of the form [Page n] where n is a number. For all practical purposes, the
		/// returned name is unique.
		/// </summary>
		public string GetUniquePageName()
		{
			string name = "";

			// Tries "Page 1" through "Page 9999"; if every one is taken, the loop ends and "Page
			// 9999" is returned anyway.
			for (int i = 1; i < 10000; i++)
			{
				name = "Page " + i.ToString();
				if (!PageExists(name)) 
					return name;
			}
			return name;
		}
		
		/// <summary>
		/// Returns the [format] with {0} replaced with an integer. The integer is the lowest value starting from 1 that
		/// gives a unique (and unused) variation of [format].
		/// </summary>
		public string GetUniqueUnusedName(string format)
		{
			// There is no upper bound. With "Copy {0}" and "Copy 1" taken, the result is "Copy 2";
			// format must contain {0}, or every candidate is the same string.
			int i = 1;
			while (true)
			{
				string name = String.Format(format, i);
				if (!PageExists(name))
					return name;
				i++;
			}
		}
		
		/// <summary>
		/// Returns True if a page with Name = [name] exists within this Sitemap.
		/// </summary>
		public bool PageExists(string name)
		{
			foreach (Node n in _NodeTable.Keys)
			{
				// Nodes no longer in the tree are skipped, so removed pages don't block a name;
				// ToUpper makes the match ignore case, so "page 1" matches "Page 1".
				if (_Tree.AllArrayList.Contains(n))
				{
					Page p = (Page) _NodeTable[n];
					if (p.Name.ToUpper().Equals(name.ToUpper()))
						return true;
				}
			}
			return false;
		}
#endregion

		public bool HasPages
		{
			get { return (!_Tree.IsLeafNode); }
		}


		public override void CommitObjectData()
		{
			// The table is registered under "node-table" before it is filled.
			Saving.KeyedDictionary table = new Saving.KeyedDictionary(this.AssociatedContext.DocumentContext);
			this.AssociatedContext.SaveEntry("node-table", table);

			foreach (Node n in _NodeTable.Keys)
			{
				ArrayList allnodes = _Tree.AllArrayList;
				// Only nodes still in the tree are written, so the pages of removed nodes are
				// dropped when the document is saved.
				if (allnodes.Contains(n))
					table.SaveEntry(
						new ObjectReference(n, this.AssociatedContext.DocumentContext), 
						new ObjectReference((Page) _NodeTable[n], this.AssociatedContext.DocumentContext)
						);
			}

			this.AssociatedContext.SaveEntry("tree", new ObjectReference(_Tree, this.AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			Saving.KeyedDictionary table = (Saving.KeyedDictionary) this.AssociatedContext.GetEntry("node-table");
			

			foreach (Saving.Keyable k in table.Keys)
			{
				// Both lines store the same pair; the second casts to Node and Page, so a wrongly
				// typed saved entry throws here.
				_NodeTable[((ObjectReference)k).ReferredObject] = ((ObjectReference)table.GetEntry(k)).ReferredObject;
				Node n = (Node) ((ObjectReference)k).ReferredObject;
				_NodeTable[n] = (Page) ((ObjectReference)table.GetEntry(k)).ReferredObject;

				// Each restored node is hooked again so that later additions and removals below it
				// keep updating the table.
				n.ChildAdded += new NodeEventHandler(Node_ChildAdded);
				n.Removed += new NodeEventHandler(Node_Removed);
			}

			this._Tree = (Tree) ((ObjectReference) this.AssociatedContext.GetEntry("tree")).ReferredObject;
			// The root is hooked last, matching what the first constructor does.
			_Tree.ChildAdded += new NodeEventHandler(Node_ChildAdded);
		}

		public override string TypeName
		{
			get
			{
				return "Quaratia:Sitemap";
			}
		}
	}
}
