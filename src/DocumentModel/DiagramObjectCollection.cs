/*
 * Keeps an ordered list of diagram objects whose order is the drawing order: index 0 is the bottom
 * and the last index is the top, which is why hit tests scan from the end. Besides add, remove and
 * copy helpers, it answers queries by type name, by containment in a rectangle, for the topmost
 * selectable object at a point and for a resize box near a point. The one-object and index
 * reordering methods raise OrderChanged themselves. The collection overloads call the same private
 * moves with raiseEvents false and raise a single event once every move is done.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using Quaratia.Legacy.Version3_1.Collections;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
    internal class DiagramObjectCollection : CollectionWithEvents
    {
        public DiagramObjectCollection() { }
        public DiagramObjectCollection(DiagramObject[] objs)
        {
            foreach (DiagramObject obj in objs)
                Add(obj);
        }
        public DiagramObjectCollection(DiagramObject obj)
        {
            Add(obj);
        }

        /// <summary>
        /// Raised after a reorder, carrying the objects that were moved.
        /// </summary>
        public event OrderChangedEventHandler OrderChanged;

        private void OnOrderChanged(OrderChangedEventArgs e)
        {
            if (OrderChanged != null)
                OrderChanged(this, e);
        }

        public virtual int Add(DiagramObject val)
        {
            return List.Add(val);
        }
        public virtual void AddRange(DiagramObjectCollection objects)
        {
            foreach (DiagramObject obj in objects)
                Add(obj);
        }
        public virtual void AddRange(DiagramObject[] objects)
        {
            foreach (DiagramObject obj in objects)
                Add(obj);
        }
        /// <summary>
        /// Adds only objects not yet present; Contains is checked after each Add, so an object
        /// repeated in objects is added once.
        /// </summary>
        public virtual void MergeRange(DiagramObjectCollection objects)
        {
            foreach (DiagramObject obj in objects)
            {
                if (!Contains(obj))
                    Add(obj);
            }
        }
        /// <summary>
        /// Removing an object that is not present does nothing.
        /// </summary>
        public virtual void Remove(DiagramObject val)
        {
            if (List.Contains(val))
                List.Remove(val);
        }
        public virtual void RemoveRange(DiagramObjectCollection c)
        {
            foreach (DiagramObject obj in c)
                Remove(obj);
        }
        public virtual void RemoveRange(DiagramObject[] c)
        {
            foreach (DiagramObject obj in c)
                Remove(obj);
        }
        public virtual void Insert(int index, DiagramObject val)
        {
            List.Insert(index, val);
        }
        public virtual bool Contains(DiagramObject val)
        {
            return List.Contains(val);
        }
        /// <summary>
        /// The as cast yields null for an entry that is not a DiagramObject instead of throwing.
        /// </summary>
        public virtual DiagramObject this[int index]
        {
            get
            {
                return List[index] as DiagramObject;
            }
        }
        /// <summary>
        /// The new collection holds the same object references in the same order; the objects
        /// themselves are shared.
        /// </summary>
        public virtual object ShallowCopy()
        {
            DiagramObjectCollection copy = new DiagramObjectCollection();
            copy.AddRange(this);
            return copy;
        }
        public DiagramObjectCollection DeepCopy(PersistableDocument newDoc)
        {
            Hashtable oldtonew = new Hashtable();
            return DeepCopy(newDoc, oldtonew);
        }
        /// <summary>
        /// oldtonew records each original against its copy, so the caller can find any copy
        /// afterwards; passing one table to several calls gathers all their pairs in it.
        /// </summary>
        public DiagramObjectCollection DeepCopy(PersistableDocument newDoc, Hashtable oldtonew)
        {
            DiagramObjectCollection copy = new DiagramObjectCollection();
            DiagramObject newObj;
            foreach (DiagramObject obj in this)
            {
                newObj = obj.Copy(newDoc);
                copy.Add(newObj);
                oldtonew[obj] = newObj;
            }
            return copy;
        }
        /// <summary>
        /// string.Equals makes the match exact and case-sensitive.
        /// </summary>
        public DiagramObjectCollection SelectByTypeName(string typeName)
        {
            DiagramObjectCollection selected = new DiagramObjectCollection();
            foreach (DiagramObject obj in this)
            {
                if (obj.TypeName.Equals(typeName))
                    selected.Add(obj);
            }
            return selected;
        }
        public DiagramObjectCollection SelectContainedObjects(RectangleF rect)
        {
            DiagramObjectCollection selected = new DiagramObjectCollection();
            foreach (DiagramObject obj in this)
            {
                if (obj.IsInsideRectangle(rect))
                    selected.Add(obj);
            }
            return selected;
        }
        /// <summary>
        /// Scans from the top of the drawing order down, so where objects overlap the one drawn
        /// last wins; objects with CanBeSelected false are skipped, and null means nothing matched.
        /// </summary>
        public DiagramObject GetTopObjectAtPoint(PointF point)
        {
            for (int i = List.Count - 1; i >= 0; i--)
            {
                DiagramObject obj = this[i];
                if (obj.CanBeSelected && obj.IsAtPoint(point))
                    return obj;
            }
            return null;
        }
        /// <summary>
        /// Each box sits at the object's LocationInDiagram plus its Offset, and the first box
        /// within the threshold, searching objects from the top down, is returned. With an object
        /// at (10, 10), a box offset of (50, 0) and a threshold of 3, a point at (62, 10) lies 2
        /// from (60, 10) and hits. Both out values are null when nothing is close enough.
        /// </summary>
        public void GetContainedResizeBoxAt(PointF loc, Graphics gfx, out DiagramObject foundObject, out ResizeBox box)
        {
            // The threshold goes through TransformSize from world to device space using gfx, and
            // only its Width is used as the maximum distance.
            DualSize threshold = DrawingFunctions.TransformSize(CoordinateSpace.World, CoordinateSpace.Device, new DualSize(_RESIZE_RECT_THRESHOLD, 0f), gfx);
            float maxDistance = threshold.Width;
            for (int i = Count - 1; i >= 0; i--)
            {
                DiagramObject obj = this[i];
                ResizeBoxCollection boxes = obj.ResizeBoxes;
                DualPoint location = obj.LocationInDiagram;
                foreach (ResizeBox rb in boxes)
                {
                    float distance = DrawingFunctions.CalculateDistance(loc, new PointF(location.X + rb.Offset.Width, location.Y + rb.Offset.Height));
                    if (distance <= maxDistance)
                    {
                        foundObject = obj;
                        box = rb;
                        return;
                    }
                }
            }
            foundObject = null;
            box = null;
        }
        /// <summary>
        /// Takes the smallest left and top and the largest right and bottom over all objects: for
        /// (0, 0, 10, 10) and (5, 20, 10, 5) it gives (0, 0, 15, 25).
        /// </summary>
        public RectangleF BoundingRectangle
        {
            get
            {
                float left = float.MaxValue;
                float right = float.MinValue;
                float top = float.MaxValue;
                float bottom = float.MinValue;
                foreach (DiagramObject obj in this)
                {
                    if (left > obj.Rectangle.Left)
                        left = obj.Rectangle.Left;
                    if (top > obj.Rectangle.Top)
                        top = obj.Rectangle.Top;
                    if (right < obj.Rectangle.Right)
                        right = obj.Rectangle.Right;
                    if (bottom < obj.Rectangle.Bottom)
                        bottom = obj.Rectangle.Bottom;
                }
                return new RectangleF(left, top, right - left, bottom - top);
            }
        }
        public int IndexOf(DiagramObject obj)
        {
            return List.IndexOf(obj);
        }
        /// <summary>
        /// The indices follow c's order, so callers sort them before moving anything.
        /// </summary>
        public int[] GetIndiciesOfObjects(DiagramObjectCollection c)
        {
            int[] indices = new int[c.Count];
            for (int i = 0; i < indices.Length; i++)
                indices[i] = List.IndexOf(c[i]);
            return indices;
        }
        /// <summary>
        /// Each move to the front shifts the items after it down one, so i is subtracted. With A B
        /// C D E and B, D selected (1, 3): B moves, giving A C D E B; D is now at 3 - 1 = 2 and
        /// moves, giving A C E B D, with B still below D.
        /// </summary>
        public void BringToFront(DiagramObjectCollection c)
        {
            int[] indices = GetIndiciesOfObjects(c);
            Array.Sort<int>(indices);
            for (int i = 0; i < indices.Length; i++)
                BringToFront(indices[i] - i, false);
            OnOrderChanged(new OrderChangedEventArgs(c));
        }
        /// <summary>
        /// Works from the highest index down; each move to the back shifts the items before it up
        /// one, so moved is added. With A B C D E and B, D selected, D moves to give D A B C E,
        /// then B sits at 1 + 1 = 2 and moves to give B D A C E.
        /// </summary>
        public void SendToBack(DiagramObjectCollection c)
        {
            int[] indices = GetIndiciesOfObjects(c);
            Array.Sort<int>(indices);
            int moved = 0;
            for (int i = indices.Length - 1; i >= 0; i--)
            {
                SendToBack(indices[i] + moved, false);
                moved++;
            }
            OnOrderChanged(new OrderChangedEventArgs(c));
        }
        /// <summary>
        /// Runs from the lowest index up, so adjacent selected objects do not swap with each other.
        /// </summary>
        public void SendBackOneLevel(DiagramObjectCollection c)
        {
            int[] indices = GetIndiciesOfObjects(c);
            Array.Sort<int>(indices);
            for (int i = 0; i < indices.Length; i++)
                SendBackOneLevel(indices[i], false);
            OnOrderChanged(new OrderChangedEventArgs(c));
        }
        /// <summary>
        /// Each object is swapped with the one above it, from the highest index down, so adjacent
        /// selected objects do not swap with each other. Only a single event is raised, for the
        /// whole set, after all moves.
        /// </summary>
        public void BringForwardOneLevel(DiagramObjectCollection c)
        {
            int[] indices = GetIndiciesOfObjects(c);
            Array.Sort<int>(indices);
            for (int i = indices.Length - 1; i >= 0; i--)
                BringForwardOneLevel(indices[i], false);
            OnOrderChanged(new OrderChangedEventArgs(c));
        }
        public void BringToFront(DiagramObject obj)
        {
            int index = List.IndexOf(obj);
            BringToFront(index);
        }
        public void BringToFront(int index)
        {
            BringToFront(index, true);
        }
        /// <summary>
        /// Shifts every item above index down one slot and puts the object at the last index; if it
        /// is already last the list is unchanged, but the event is still raised when raiseEvents is
        /// set.
        /// </summary>
        private void BringToFront(int index, bool raiseEvents)
        {
            DiagramObject obj = this[index];
            if (index < 0)
                throw new InvalidOperationException("That object is not contained in this collection");
            if (index < Count - 1)
            {
                for (int i = index; i < Count - 1; i++)
                    List[i] = List[i + 1];
                List[Count - 1] = obj;
            }
            if (raiseEvents)
                OnOrderChanged(new OrderChangedEventArgs(new DiagramObjectCollection(obj)));
        }
        public void SendToBack(DiagramObject obj)
        {
            int index = List.IndexOf(obj);
            SendToBack(index);
        }
        public void SendToBack(int index)
        {
            SendToBack(index, true);
        }
        /// <summary>
        /// Items below index shift up one slot and the object lands at index 0; nothing moves when
        /// it is already there.
        /// </summary>
        private void SendToBack(int index, bool raiseEvents)
        {
            DiagramObject obj = this[index];
            if (index < 0)
                throw new InvalidOperationException("That object is not contained in this collection");
            if (index > 0)
            {
                for (int i = index; i > 0; i--)
                    List[i] = List[i - 1];
                List[0] = obj;
            }
            if (raiseEvents)
                OnOrderChanged(new OrderChangedEventArgs(new DiagramObjectCollection(obj)));
        }
        /// <summary>
        /// Returns the new index: one less, or 0 when the object was already at the bottom, so
        /// index 3 gives 2.
        /// </summary>
        public int SendBackOneLevel(DiagramObject obj)
        {
            int index = List.IndexOf(obj);
            SendBackOneLevel(index);
            if (index != 0)
                return index - 1;
            return 0;
        }
        public void SendBackOneLevel(int index)
        {
            SendBackOneLevel(index, true);
        }
        /// <summary>
        /// Swaps the object with the one below it; at index 0 the order stays as it is.
        /// </summary>
        private void SendBackOneLevel(int index, bool raiseEvents)
        {
            DiagramObject obj = this[index];
            if (index < 0)
                throw new InvalidOperationException("That object is not contained in this collection");
            if (index > 0)
            {
                DiagramObject below = this[index - 1];
                List[index] = below;
                List[index - 1] = obj;
            }
            if (raiseEvents)
                OnOrderChanged(new OrderChangedEventArgs(new DiagramObjectCollection(obj)));
        }
        /// <summary>
        /// Returns the new index: one more, or unchanged when already on top; in a list of 5, index
        /// 2 gives 3 and index 4 gives 4.
        /// </summary>
        public int BringForwardOneLevel(DiagramObject obj)
        {
            int index = List.IndexOf(obj);
            BringForwardOneLevel(index);
            if (index >= Count - 1)
                return index;
            return index + 1;
        }
        public void BringForwardOneLevel(int index)
        {
            BringForwardOneLevel(index, true);
        }
        private void BringForwardOneLevel(int index, bool raiseEvents)
        {
            DiagramObject obj = this[index];
            if (index < 0)
                throw new InvalidOperationException("That object is not contained in this collection");
            if (index < Count - 1)
            {
                DiagramObject above = this[index + 1];
                List[index] = above;
                List[index + 1] = obj;
            }
            if (raiseEvents)
                OnOrderChanged(new OrderChangedEventArgs(new DiagramObjectCollection(obj)));
        }

        /// <summary>
        /// Hit radius for resize boxes before GetContainedResizeBoxAt converts it.
        /// </summary>
        private static float _RESIZE_RECT_THRESHOLD = 3f;
    }
}
