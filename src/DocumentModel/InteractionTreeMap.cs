/*
 * Maps a tree of interaction objects to nodes. The root's children hold events, an event's
 * children hold cases, and a case's children hold actions. Each query looks up a node and scans
 * only its direct children. When the tree is saved, each node's data is wrapped as an
 * ObjectReference, and loading unwraps it again. So every stored object must be a
 * PersistableObject. The UI overrides choose names, whether a node can be renamed, and icons by
 * the kind of object a node holds.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{

	using System;
	using System.Collections;

	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using Quaratia.Legacy.Version3_1.DocumentModel.Interaction;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for InteractionTreeMap.
	/// </summary>
	internal class InteractionTreeMap : TreeMap
	{
		
		public InteractionTreeMap(PersistableDocument doc) : base(doc)
		{
		}

		public InteractionTreeMap(PersistableDocument doc, Guid id) : base(doc, id)
		{
		}

		/// <summary>
		/// Returns false when the case has no node or its node has no children. TypeName is
		/// compared with string.Equals, which is exact and case-sensitive.
		/// </summary>
		public bool CaseContainsActionType(InteractionCase icase, string actionType)
		{
			Node node = GetNodeFromObject(icase);
			if(node != null && !node.IsLeafNode)
			{
				foreach(Node childNode in node.Children)
				{
					object obj = GetObjectFromNode(childNode);
					if(obj is InteractionAction)
					{
						InteractionAction act = (InteractionAction)obj;
						if(act.TypeName.Equals(actionType))
							return true;
					}
				}

			}
			return false;
		}

		/// <summary>
		/// Returns the first direct child action of the case whose TypeName matches, or null if
		/// none matches.
		/// </summary>
		public InteractionAction GetAction(InteractionCase icase, string actionType)
		{
			Node node = GetNodeFromObject(icase);
			if(node != null && !node.IsLeafNode)
			{
				foreach(Node childNode in node.Children)
				{
					object obj = GetObjectFromNode(childNode);
					InteractionAction act = obj as InteractionAction;
					if(act != null && act.TypeName.Equals(actionType))
						return act;
				}

			}
			return null;
		}

		/// <summary>
		/// Each direct child of the root is cast to InteractionEvent, so a root child holding any
		/// other type throws InvalidCastException. A leaf root gives an empty array, not null.
		/// </summary>
		public InteractionEvent[] GetEvents()
		{
			ArrayList list = new ArrayList();
			if(!Tree.IsLeafNode)
			{
				foreach(Node node in Tree.Children)
				{
					InteractionEvent obj = (InteractionEvent) GetObjectFromNode(node);
					list.Add(obj);
				}
			}
			return (InteractionEvent[])list.ToArray(typeof(InteractionEvent));
		}

		/// <summary>
		/// Returns the first event with the given type, so any later event with the same type is
		/// never reached.
		/// </summary>
		public InteractionEvent GetEvent(InteractionEventType eventType)
		{
			if(Tree.IsLeafNode) return null;

			foreach(Node node in Tree.Children)
			{
				InteractionEvent thisEvent = (InteractionEvent)GetObjectFromNode(node);
				if(thisEvent.EventType == eventType)
					return thisEvent;
			}
			return null;
		}

		/// <summary>
		/// Children that are not InteractionCase are skipped. An unknown event type gives an empty
		/// list rather than null.
		/// </summary>
		public ArrayList GetCases(InteractionEventType eventType)
		{
			ArrayList list = new ArrayList();
			Node node = GetEventNode(eventType);
			if(node != null && !node.IsLeafNode)
			{
				foreach(Node caseNode in node.Children)
				{
					object obj = GetObjectFromNode(caseNode);
					InteractionCase icase = obj as InteractionCase;
					if(icase != null)
					{
						list.Add(icase);
					}
				}

			}
			return list;
		}

		public ArrayList GetActions(InteractionCase icase)
		{
			ArrayList list = new ArrayList();
			Node node = GetNodeFromObject(icase);
			if(node != null && !node.IsLeafNode)
			{
				foreach(Node actionNode in node.Children)
				{
					object obj = GetObjectFromNode(actionNode);
					InteractionAction action = obj as InteractionAction;
					if(action != null)
					{
						list.Add(action);
					}
				}

			}
			return list;
		}

		/// <summary>
		/// This scan matches GetEvent's but returns the node itself, so GetCases can walk that
		/// event's children.
		/// </summary>
		public Node GetEventNode(InteractionEventType eventType)
		{
			if(Tree.IsLeafNode) return null;

			foreach(Node node in Tree.Children)
			{
				InteractionEvent thisEvent = (InteractionEvent)GetObjectFromNode(node);
				if(thisEvent.EventType == eventType)
					return node;
			}
			return null;
		}

		/// <summary>
		/// The cast requires every node's data to be a PersistableObject. LoadSaveable below undoes
		/// this by returning ReferredObject.
		/// </summary>
		protected override Saveable GetSaveable(object data, DocumentPersistenceContext docCtx)
		{
			return new ObjectReference((PersistableObject) data, docCtx);
		}

		protected override object LoadSaveable(Saveable savedData)
		{
			return ((ObjectReference)savedData).ReferredObject;
		}


		/// <summary>
		/// A new event node is named after its event type, and a new case is named "Default Case".
		/// Every other object falls back to the base name.
		/// </summary>
		public override string GetNewName(Node node, object obj)
		{
			if(obj is InteractionEvent)
			{
				return InteractionEventTypeFunctions.GetString(((InteractionEvent) obj).EventType);
			}
			if(obj is InteractionCase)
			{
				return "Default Case";
			}

			return base.GetNewName (node, obj);
		}

		/// <summary>
		/// Only case nodes can be renamed, so event names stay tied to their type.
		/// </summary>
		public override bool CanRename(Node node)
		{
			object obj = GetObjectFromNode(node);
			if(obj is InteractionCase)
			{
				return true;
			}
			return false;
		}




		/// <summary>
		/// Events use image 3, cases use 4 and actions use 5. GetExpandedImageIndex returns the
		/// same numbers, so a node's icon does not change when it is expanded.
		/// </summary>
		public override int GetCollapsedImageIndex(Node node)
		{
			object obj = GetObjectFromNode(node);
			if(obj is InteractionEvent) return 3;
			if(obj is InteractionCase) return 4;
			if(obj is InteractionAction) return 5;
			return base.GetCollapsedImageIndex (node);
		}

		public override int GetExpandedImageIndex(Node node)
		{
			object obj = GetObjectFromNode(node);
			if(obj is InteractionEvent) return 3;
			if(obj is InteractionCase) return 4;
			if(obj is InteractionAction) return 5;
			return base.GetExpandedImageIndex (node);
		}

		


		public override string TypeName
		{
			get
			{
				return "Quaratia:InteractionTreeMap";
			}
		}
	}
}
