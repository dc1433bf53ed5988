/*
 * Keeps an ordered set of child diagram objects inside a rectangular object and keeps each child's
 * Parent pointing at its container. The collection's Inserted and Removed events set and clear
 * Parent, so every Add, including the re-adds during Copy and LoadObjectData, wires the child up.
 * Children are saved as an ordered list of object references. Drawing code applies coordinate
 * translations from the outermost container inward.
 */
using System;
using System.Drawing;
using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	internal abstract class RectangularDiagramContainer : RectangularDiagramObject, IDiagramObjectContainer
	{
		public RectangularDiagramContainer(PersistableDocument doc) : base(doc)
		{
			AttachCollectionEvents();
		}

		public RectangularDiagramContainer(PersistableDocument doc, Guid id) : base(doc, id)
		{
			AttachCollectionEvents();
		}

		private void AttachCollectionEvents()
		{
			_DiagramObjects.Inserted += new CollectionChangedEventHandler(DiagramObjects_Inserted);
			_DiagramObjects.Removed += new CollectionChangedEventHandler(DiagramObjects_Removed);
		}

		public override DiagramObject Copy(PersistableDocument newDoc)
		{
			RectangularDiagramContainer newObject = (RectangularDiagramContainer)(base.Copy(newDoc));

			// The copy gets a new, empty collection with its handlers attached, so it never shares
			// children with the source. Each Add below then sets the copied child's Parent to the
			// new container.
			newObject._DiagramObjects = new DiagramObjectCollection();
			newObject.AttachCollectionEvents();
			foreach(DiagramObject obj in this._DiagramObjects)
			{
				newObject._DiagramObjects.Add(obj.Copy(newDoc));
			}

			return newObject;
		}

		public void ApplyCurrentTransform(Graphics gfx)
		{
			//First do the parent transforms
			IDiagramObjectContainer parent = this.Parent;
			// The recursion applies the outermost offset first. With a parent at (10,5) and this
			// object at (3,4), drawing ends up translated by (13,9).
			if(parent != null)
				parent.ApplyCurrentTransform(gfx);

			//Then do my transform
			DualPoint location = this.Location;
			gfx.TranslateTransform(location.X, location.Y);
		}		

		public virtual bool DelayRender
		{
			get { return false; }
		}

		#region IDiagramObjectContainer Members

		public DiagramObjectCollection DiagramObjects { get { return _DiagramObjects; } }
		private DiagramObjectCollection _DiagramObjects = new DiagramObjectCollection();
		private void DiagramObjects_Inserted(object sender, CollectionChangedEventArgs e)
		{
			DiagramObject diagramObject = (DiagramObject)e.Value;
			diagramObject.Parent = this;
		}

		private void DiagramObjects_Removed(object sender, CollectionChangedEventArgs e)
		{
			DiagramObject diagramObject = (DiagramObject)e.Value;
			diagramObject.Parent = null;
		}

		#endregion

		public override void CommitObjectData()
		{
			base.CommitObjectData();

			OrderedList objects = new OrderedList(this.AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("diagram-objects", objects);

			// Children are written in collection order, and LoadObjectData adds them back in that
			// same order.
			foreach(DiagramObject obj in _DiagramObjects)
				objects.SaveEntry(new ObjectReference(obj, this.AssociatedContext.DocumentContext));
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();

			OrderedList objects = (OrderedList)AssociatedContext.GetEntry("diagram-objects");
			// With no saved list the container loads with no children. Each Add raises Inserted,
			// which sets the child's Parent.
			if(objects != null)
			{
				foreach(Saveable item in objects.Entries)
				{
					ObjectReference objRef = (ObjectReference)item;
					_DiagramObjects.Add((DiagramObject)objRef.ReferredObject);
				}
			}
		}
	}
}
