/*
 * Records one change to the node tree (delete, add, move or rename of a node), applies it in
 * Commit and undoes it in RollBack. Commit dispatches on the edit type to a private method. That
 * method saves what undoing needs in a hashtable and then changes the tree. RollBack dispatches to
 * the matching restore method, which reads that saved state, so it must follow Commit on the same
 * instance. Both finish by calling the base class. TargetNode may be set only on moves and NewNode
 * only on adds.
 */
using System;
using System.Collections;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit
{
	internal class TreeEdit : DocumentEdit
	{
        private TreeEditType _Type;
        private Node _EditNode;
        private Node _TargetNode;
        private Node _NewNode;
        private int _InsertIndex;
        private Node _OldParentNode;
        private int _OldIndexInParent;
        private string _NewName;

        /// <summary>
        /// Keyed store of state captured during Commit under "OldName", "ParentNode",
        /// "IndexInParent", "Page" and "Annotation"; the RollBack methods read it back.
        /// </summary>
        private Hashtable _RollBackInfo = new Hashtable();

        public TreeEdit(TreeEditType type, Node editNode)
        {
            _Type = type;
            _EditNode = editNode;
        }
        
        public TreeEditType Type
        {
            get { return _Type; }
        }
		public string NewName
		{
			get { return _NewName; }
			set { _NewName = value; }
		}
		/// <summary>
		/// Null until a rename has committed, because only CommitRename stores this key.
		/// </summary>
		public string OldName
		{
			get { return (string)_RollBackInfo["OldName"]; }
		}
        public Node EditNode
        {
            get { return _EditNode; }
        }
        public Node TargetNode
        {
            get { return _TargetNode; }
            set
            {
                if(_Type != TreeEditType.MoveNode)
                    throw new InvalidOperationException("Only moves have a target node");
                _TargetNode = value;
            }
        }
        public Node NewNode
        {
            get { return _NewNode; }
            set
            {
                if(_Type != TreeEditType.AddNode)
                    throw new InvalidOperationException("Only adds have new node");
                _NewNode = value;
            }
        }
        /// <summary>
        /// Child position used by add and move edits, passed unchanged to InsertChild or MoveNode.
        /// </summary>
        public int InsertIndex
        {
            get { return _InsertIndex; }
            set { _InsertIndex = value; }
        }
        /// <summary>
        /// Set by move and delete commits to the same values kept for rollback, so callers can see
        /// where the node was.
        /// </summary>
        public Node OldParentNode
        {
            get { return _OldParentNode; }
            set { _OldParentNode = value; }
        }
        public int OldIndexInParent
        {
            get { return _OldIndexInParent; }
            set { _OldIndexInParent = value; }
        }

        /// <summary>
        /// A type that matches no case makes no tree change, but base.Commit still runs.
        /// </summary>
        public override void Commit()
        {
            switch(Type)
            {
                case TreeEditType.DeleteNode:
                    CommitDelete();
                    break;
                case TreeEditType.AddNode:
                    CommitAdd();
                    break;
                case TreeEditType.MoveNode:
                    CommitMove();
                    break;
				case TreeEditType.RenameNode:
					CommitRename();
					break;
            }

            base.Commit ();
        }

		/// <summary>
		/// Renames the sitemap page mapped to the edited node, storing the prior name first so
		/// RollBackRename can put it back.
		/// </summary>
		private void CommitRename()
		{
			Page p =((DesignDocument)(EditNode.ContainingDocument)).Sitemap.GetPage(EditNode);
			this._RollBackInfo["OldName"] = p.Name;
			p.Name = this.NewName;
			
		}

		private void RollBackRename()
		{
			Page p =((DesignDocument)(EditNode.ContainingDocument)).Sitemap.GetPage(EditNode);
			p.Name = (string)this._RollBackInfo["OldName"];
		}
		/// <summary>
		/// Parent and index are read before MoveNode runs, because afterward they would describe
		/// the new position.
		/// </summary>
		private void CommitMove()
        {
            _RollBackInfo["ParentNode"] = EditNode.ParentNode;
            _RollBackInfo["IndexInParent"] = EditNode.IndexInParent;

            this.OldParentNode = EditNode.ParentNode;
            this.OldIndexInParent = EditNode.IndexInParent;

            EditNode.MoveNode(TargetNode, InsertIndex);
        }

        private void RollBackMove()
        {
            Node parentNode = (Node)_RollBackInfo["ParentNode"];
            int indexInParent = (int)_RollBackInfo["IndexInParent"];

            EditNode.MoveNode(parentNode, indexInParent);
        }

        /// <summary>
        /// When no NewNode was preset, InsertChild creates the child and the result is stored in
        /// NewNode, which RollBackAdd later prunes. A preset node is inserted as given.
        /// </summary>
        private void CommitAdd()
        {
            if(NewNode == null)
            {
                NewNode = EditNode.InsertChild(InsertIndex);
            }
            else
            {
                EditNode.InsertChild(NewNode, InsertIndex);
            }
        }

        private void RollBackAdd()
        {
            NewNode.PruneNode();
        }

        /// <summary>
        /// Captures parent, index, page and that page's annotation before anything changes. Then it
        /// removes the annotation from the document and only afterwards prunes the node.
        /// </summary>
        private void CommitDelete()
        {
            _RollBackInfo["ParentNode"] = EditNode.ParentNode;
            _RollBackInfo["IndexInParent"] = EditNode.IndexInParent;

            Page p = ((DesignDocument)EditNode.ContainingDocument).Sitemap.GetPage(EditNode);
            _RollBackInfo["Page"] = p;
            _RollBackInfo["Annotation"] = ((DesignDocument)EditNode.ContainingDocument).GetAnnotation(p);

            this.OldParentNode = EditNode.ParentNode;
            this.OldIndexInParent = EditNode.IndexInParent;

            ((DesignDocument)EditNode.ContainingDocument).RemoveAnnotation(p);
            EditNode.PruneNode();
        }

        private void RollBackDelete()
        {
            Node parentNode = (Node)_RollBackInfo["ParentNode"];
            int indexInParent = (int)_RollBackInfo["IndexInParent"];

            Page p = (Page)_RollBackInfo["Page"];

            // The node goes back in its old place, and the annotation removed on delete with it.
            parentNode.InsertChild(EditNode, indexInParent);
            // Skipped when no annotation was stored at delete time, leaving only the node
            // restored.
            if (_RollBackInfo["Annotation"] != null)
                ((DesignDocument)EditNode.ContainingDocument).AddAnnotation(p, (Annotation)_RollBackInfo["Annotation"]);
        }

        /// <summary>
        /// Dispatches on the same edit types as Commit, then lets the base class roll back.
        /// </summary>
        public override void RollBack()
        {
            switch(Type)
            {
                case TreeEditType.DeleteNode:
                    RollBackDelete();
                    break;
                case TreeEditType.AddNode:
                    RollBackAdd();
                    break;
                case TreeEditType.MoveNode:
                    RollBackMove();
                    break;
				case TreeEditType.RenameNode:
					RollBackRename();
					break;
			}

            base.RollBack();
        }
    }
}
