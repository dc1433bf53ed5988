/*
 * Records one undoable change to a diagram and can apply it, undo it and apply it again. The
 * constructor fixes the action kind, the diagram and the target objects. Commit captures each
 * object's invalid rectangle, runs the matching Commit method for the action, and captures the
 * rectangles again. Each Commit method stores in _RollbackInfo what its matching RollBack method
 * needs to restore the earlier state, so Commit must run before RollBack. RollBack sets
 * _WasRolledBack. Several Commit methods read that flag so that a later Commit reuses the stored
 * link, annotation or resize offsets instead of creating new ones.
 */
#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1.Tools;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Objects;

#endregion

namespace Quaratia.Legacy.Version3_1.DocumentModel.Edit {
    internal class DiagramEdit : DocumentEdit {
        /// <summary>
        /// Holds the result of GetRectangles taken at the start of Commit. It is null until Commit
        /// has run.
        /// </summary>
        private ArrayList _OldRectangles;
        private ArrayList _NewRectangles;

        /// <summary>
        /// Holds what objects.ShallowCopy() returned, not the caller's collection reference. Every
        /// Commit and RollBack method works on this collection.
        /// </summary>
        private DiagramObjectCollection _Objects;
        /// <summary>
        /// Used by Move and by Add. RollBackAdd resets it to zero.
        /// </summary>
        private SizeF _MovementOffset;

        private Diagram _Diagram;
        /// <summary>
        /// Holds collections that CommitAdd groups after adding the objects and that RollBackAdd
        /// ungroups. It starts as an empty list.
        /// </summary>
        private ArrayList _Groups;
        private Template _ActiveTemplate;

        private DiagramEditAction _Action;

        /// <summary>
        /// The shape depends on the action: most actions store a Hashtable keyed by strings, while
        /// Move and Resize key it by DiagramObject.
        /// </summary>
        private object _RollbackInfo;
        /// <summary>
        /// Set by RollBack and never cleared here, so every Commit after the first RollBack takes
        /// the replay branches.
        /// </summary>
        private bool _WasRolledBack;

        public DiagramEdit(DiagramEditAction action, Diagram d, DiagramObjectCollection objects) {
            _Action = action;
            _Diagram = d;
            // A null objects argument fails here, because ShallowCopy is called on it.
            _Objects = (DiagramObjectCollection)objects.ShallowCopy();

            _Groups = new ArrayList();
        }

        public ArrayList Groups {
            set {
                // Replaces the whole list, so it must be set before Commit for an Add edit to
                // group anything.
                _Groups = value;
            }
        }

        public DiagramObjectCollection Objects {
            get {
                return _Objects;
            }
        }

        public Diagram Diagram {
            get {
                return _Diagram;
            }
        }

        public DiagramEditAction Action {
            get {
                return _Action;
            }
        }

        public SizeF MovementOffset {
            get {
                return _MovementOffset;
            }

            set {
                _MovementOffset = value;
            }
        }

        public Template ActiveTemplate {
            get {
                return _ActiveTemplate;
            }

            set {
                _ActiveTemplate = value;
            }
        }

        public object RollbackInfo {
            get {
                return _RollbackInfo;
            }
        }

        public bool WasRolledBack {
            get {
                return _WasRolledBack;
            }
        }

        /// <summary>
        /// Uses a temporary Control only to get a Graphics object. The diagram's current transform
        /// is applied to it, so every rectangle is measured in the same space. The list follows the
        /// order of Objects. Each element must be a DualRectangle, because the
        /// ObjectRectanglesBeforeEdit and ObjectRectanglesAfterEdit properties cast them.
        /// </summary>
        public ArrayList GetRectangles() {
            Control ctrl = new Control();
            Graphics g = ctrl.CreateGraphics();
            Diagram.ApplyCurrentTransform(g);

            ArrayList ret = new ArrayList();
            foreach (DiagramObject o in Objects) {
                ret.Add(o.GetInvalidRectangle(g, true));
            }

            // The Graphics is disposed before the Control it was created from.
            g.Dispose();
            ctrl.Dispose();

            return ret;
        }

        public override void Commit() {
            // Taken before the action runs, so it holds the area the objects covered before the
            // edit.
            _OldRectangles = GetRectangles();

            switch (Action) {
                case DiagramEditAction.Resize:
                    CommitResize();
                    break;
                case DiagramEditAction.Move:
                    CommitMove();
                    break;
                case DiagramEditAction.Add:
                    CommitAdd();
                    break;
                case DiagramEditAction.Delete:
                    CommitDelete();
                    break;
                case DiagramEditAction.Group:
                    CommitGroup();
                    break;
                case DiagramEditAction.Ungroup:
                    CommitUngroup();
                    break;
                case DiagramEditAction.BringToFront:
                    CommitBringToFront();
                    break;
                case DiagramEditAction.SendToBack:
                    CommitSendToBack();
                    break;
                case DiagramEditAction.BringForward:
                    CommitBringForward();
                    break;
                case DiagramEditAction.SendBackward:
                    CommitSendBackward();
                    break;
                case DiagramEditAction.AddLink:
                    CommitAddLink();
                    break;
                case DiagramEditAction.RemoveLink:
                    CommitRemoveLink();
                    break;
                case DiagramEditAction.AddAnnotation:
                    CommitAddAnnotation();
                    break;
                case DiagramEditAction.RemoveAnnotation:
                    CommitRemoveAnnotation();
                    break;
                case DiagramEditAction.SetTemplate:
                    CommitSetTemplate();
                    break;
            }

            // Taken after the action, so callers have both the area left and the area now covered.
            // Actions that match no case still get both captures.
            _NewRectangles = GetRectangles();

            base.Commit();
        }

        public override void RollBack() {
            // Set before the dispatch. Actions that match no case only change this flag.
            _WasRolledBack = true;
            switch(Action) {
                case DiagramEditAction.Move:
                    RollBackMove();
                    break;
                case DiagramEditAction.Add:
                    RollBackAdd();
                    break;
                case DiagramEditAction.Delete:
                    RollBackDelete();
                    break;
                case DiagramEditAction.Resize:
                    RollBackResize();
                    break;
                case DiagramEditAction.Group:
                    RollBackGroup();
                    break;
                case DiagramEditAction.Ungroup:
                    RollBackUngroup();
                    break;
                case DiagramEditAction.BringToFront:
                    RollBackBringToFront();
                    break;
                case DiagramEditAction.SendToBack:
                    RollBackSendToBack();
                    break;
                case DiagramEditAction.BringForward:
                    RollBackBringForward();
                    break;
                case DiagramEditAction.SendBackward:
                    RollBackSendBackward();
                    break;
                case DiagramEditAction.AddLink:
                    RollBackAddLink();
                    break;
                case DiagramEditAction.RemoveLink:
                    RollBackRemoveLink();
                    break;
                case DiagramEditAction.AddAnnotation:
                    RollBackAddAnnotation();
                    break;
                case DiagramEditAction.RemoveAnnotation:
                    RollBackRemoveAnnotation();
                    break;
                case DiagramEditAction.SetTemplate:
                    RollBackSetTemplate();
                    break;
            }

            base.RollBack();
        }

        /// <summary>
        /// The previous template is stored under "Template" only when one exists. The new template
        /// is applied only if the document's template library still has it; otherwise a message box
        /// is shown and the diagram keeps its template. The rollback record is written in both
        /// cases.
        /// </summary>
        private void CommitSetTemplate() {
            Hashtable info = new Hashtable();
            if(Diagram.ActiveTemplate != null) {
                info["Template"] = Diagram.ActiveTemplate;
            }
            _RollbackInfo = info;
            if(((DesignDocument)Diagram.ContainingDocument).TemplateLibrary.HasTemplate(ActiveTemplate)) {
                Diagram.ActiveTemplate = ActiveTemplate;
            }
            else {
                MessageBox.Show("The template no longer exists.\r\nThis action cannot be completed.");
            }
        }

        private void RollBackSetTemplate() {
            Hashtable info = (Hashtable)_RollbackInfo;
            // A Hashtable returns null for a missing key, so a diagram that had no template is
            // reset to none.
            if(info["Template"] != null) {
                Template t = (Template)info["Template"];
                if(((DesignDocument)Diagram.ContainingDocument).TemplateLibrary.HasTemplate(t)) {
                    // The stored template is restored only if the library still has it.
                    Diagram.ActiveTemplate = t;
                }
                else {
                    MessageBox.Show("The template no longer exists.\r\nThis action cannot be completed.");
                }
            }
            else {
                Diagram.ActiveTemplate = null;
            }
        }

        public DualRectangle[] ObjectRectanglesBeforeEdit {
            get {
                // Valid only after Commit has set _OldRectangles.
                return (DualRectangle[])_OldRectangles.ToArray(typeof(DualRectangle));
            }
        }

        public DualRectangle[] ObjectRectanglesAfterEdit {
            get {
                return (DualRectangle[])_NewRectangles.ToArray(typeof(DualRectangle));
            }
        }

        /// <summary>
        /// Works only on Objects[0]. The first Commit creates a link. A Commit after RollBack
        /// re-adds the Link stored earlier, so the same link object comes back. In both cases the
        /// current editing link is recorded for the next RollBack.
        /// </summary>
        private void CommitAddLink() {
            if(_WasRolledBack) {
                Hashtable info = (Hashtable)_RollbackInfo;
                Link l = (Link)info["Link"];
                Objects[0].AddLink(l);
            }
            else {
                Objects[0].AddLink();
            }

            Hashtable ht = new Hashtable();
            ht["Link"] = Objects[0].GetEditingLink();
            _RollbackInfo = ht;
        }

        private void RollBackAddLink() {
            // Removes the link without using the stored info. The stored info is kept for a later
            // Commit.
            Objects[0].RemoveLink();
        }

        private void CommitRemoveLink() {
            Hashtable info = new Hashtable();
            // The editing link is read before RemoveLink, so the same Link object can be re-added
            // by RollBackRemoveLink.
            info["Link"] = Objects[0].GetEditingLink();
            _RollbackInfo = info;
            Objects[0].RemoveLink();
        }

        private void RollBackRemoveLink() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Link l = (Link)info["Link"];
            Objects[0].AddLink(l);
        }

        /// <summary>
        /// Same pattern as CommitAddLink: on replay the stored Annotation is attached again instead
        /// of creating a new one through Annotate.
        /// </summary>
        private void CommitAddAnnotation() {
            if(_WasRolledBack) {
                Hashtable info = (Hashtable)_RollbackInfo;
                Annotation a = (Annotation)info["Annotation"];
                Objects[0].ContainingDocument.AddAnnotation(Objects[0], a);
            }
            else {
                Objects[0].ContainingDocument.Annotate(Objects[0]);
            }

            Hashtable ht = new Hashtable();
            // Read after the annotation was added, so it is the object that RollBack removes and a
            // replay restores.
            ht["Annotation"] = Objects[0].Annotation;
            _RollbackInfo = ht;
        }

        private void RollBackAddAnnotation() {
            Objects[0].ContainingDocument.RemoveAnnotation(Objects[0]);
        }

        private void CommitRemoveAnnotation() {
            Hashtable info = new Hashtable();
            // Captured before removal, because afterwards Objects[0] may no longer expose it.
            info["Annotation"] = Objects[0].Annotation;
            _RollbackInfo = info;
            Objects[0].ContainingDocument.RemoveAnnotation(Objects[0]);
        }

        private void RollBackRemoveAnnotation() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Annotation a = (Annotation)info["Annotation"];
            Objects[0].ContainingDocument.AddAnnotation(Objects[0], a);
        }

        /// <summary>
        /// This and the other three z-order commits snapshot the whole DiagramObjects collection
        /// before reordering. Their rollbacks replace the diagram's collection with that snapshot
        /// instead of reversing the move.
        /// </summary>
        private void CommitBringToFront() {
            Hashtable info = new Hashtable();
            info["DiagramObjects"] = Diagram.DiagramObjects.ShallowCopy();
            _RollbackInfo = info;
            Diagram.DiagramObjects.BringToFront(Objects);
        }

        private void RollBackBringToFront() {
            Hashtable info = (Hashtable)_RollbackInfo;
            // Assigning the snapshot restores the exact previous order, no matter how far the
            // objects were moved.
            Diagram.DiagramObjects = (DiagramObjectCollection)info["DiagramObjects"];
        }

        private void CommitSendToBack() {
            Hashtable info = new Hashtable();
            info["DiagramObjects"] = Diagram.DiagramObjects.ShallowCopy();
            _RollbackInfo = info;
            Diagram.DiagramObjects.SendToBack(Objects);
        }

        private void RollBackSendToBack() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Diagram.DiagramObjects = (DiagramObjectCollection)info["DiagramObjects"];
        }

        private void CommitBringForward() {
            Hashtable info = new Hashtable();
            info["DiagramObjects"] = Diagram.DiagramObjects.ShallowCopy();
            _RollbackInfo = info;
            Diagram.DiagramObjects.BringForwardOneLevel(Objects);
        }

        private void RollBackBringForward() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Diagram.DiagramObjects = (DiagramObjectCollection)info["DiagramObjects"];
        }

        private void CommitSendBackward() {
            Hashtable info = new Hashtable();
            info["DiagramObjects"] = Diagram.DiagramObjects.ShallowCopy();
            _RollbackInfo = info;
            Diagram.DiagramObjects.SendBackOneLevel(Objects);
        }

        private void RollBackSendBackward() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Diagram.DiagramObjects = (DiagramObjectCollection)info["DiagramObjects"];
        }

        /// <summary>
        /// Builds a new table with the same keys and a Clone of each ArrayList value. Later changes
        /// to the diagram's lists then leave the snapshot unchanged. Every value must be an
        /// ArrayList, because the as-cast would give null and Clone would throw.
        /// </summary>
        private Hashtable CopyObjectsToGroupId() {
            Hashtable ret = new Hashtable();
            ArrayList al;
            foreach(object o in Diagram.ObjectsToGroupId.Keys) {
                al = Diagram.ObjectsToGroupId[o] as ArrayList;
                ret.Add(o, al.Clone());
            }
            return ret;
        }

        /// <summary>
        /// Same as CopyObjectsToGroupId for the reverse map, copying each DiagramObjectCollection
        /// with ShallowCopy.
        /// </summary>
        private Hashtable CopyGroupIdToObjects() {
            Hashtable ret = new Hashtable();
            DiagramObjectCollection doc;
            foreach(object o in Diagram.GroupIdToObjects.Keys) {
                doc = Diagram.GroupIdToObjects[o] as DiagramObjectCollection;
                ret.Add(o, doc.ShallowCopy());
            }
            return ret;
        }

        /// <summary>
        /// Both group maps are snapshotted before Diagram.Group changes them. RollBackGroup
        /// restores them by assignment.
        /// </summary>
        private void CommitGroup() {
            Hashtable info = new Hashtable();
            info["ObjectsToGroupId"] = CopyObjectsToGroupId();
            info["GroupIdToObjects"] = CopyGroupIdToObjects();
            _RollbackInfo = info;
            Diagram.Group(Objects);
        }

        private void RollBackGroup() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Diagram.ObjectsToGroupId = (Hashtable)info["ObjectsToGroupId"];
            Diagram.GroupIdToObjects = (Hashtable)info["GroupIdToObjects"];
        }

        /// <summary>
        /// Same snapshot as CommitGroup, taken before UnGroup.
        /// </summary>
        private void CommitUngroup() {
            Hashtable info = new Hashtable();
            info["ObjectsToGroupId"] = CopyObjectsToGroupId();
            info["GroupIdToObjects"] = CopyGroupIdToObjects();
            _RollbackInfo = info;
            Diagram.UnGroup(Objects);
        }

        private void RollBackUngroup() {
            Hashtable info = (Hashtable)_RollbackInfo;
            Diagram.ObjectsToGroupId = (Hashtable)info["ObjectsToGroupId"];
            Diagram.GroupIdToObjects = (Hashtable)info["GroupIdToObjects"];
        }

        /// <summary>
        /// Checks first that every reference-backed object's Reference is still in the library. If
        /// any is missing, it shows a message and returns before moving, adding or recording
        /// anything, so _RollbackInfo keeps its earlier value.
        /// </summary>
        private void CommitAdd() {
            ReferenceDiagramObject rdo;
            Reference r;
            foreach(DiagramObject o in Objects) {
                if(o is ReferenceDiagramObject) {
                    rdo = (ReferenceDiagramObject)o;
                    r = (Reference)(rdo.ContainedReference);
                    if(!((DesignDocument)Diagram.ContainingDocument).ReferenceLibrary.HasReference(r)) {
                        MessageBox.Show("The reference no longer exists.\r\nThis action cannot be completed.");
                        return;
                    }
                }
            }
            // Each object is shifted before it is added. For example, an object at (0,0) with
            // MovementOffset (10,5) lands at (10,5). RollBackAdd zeroes the offset, so a replayed
            // Commit moves it by (0,0) and it stays at (10,5) rather than reaching (20,10).
            foreach (DiagramObject o in Objects) {
                o.Move((DualSize)MovementOffset);
            }
            Diagram.DiagramObjects.AddRange(Objects);
            // Runs after AddRange, so the grouped objects are already in the diagram.
            foreach (DiagramObjectCollection doc in _Groups) {
                Diagram.Group(doc);
            }

            //Rollback information
            Hashtable info;
            Hashtable annotations;
            // On replay, the annotations recorded by the previous Commit are attached again before
            // the new record is built.
            if(_WasRolledBack) {
                info = (Hashtable)_RollbackInfo;
                annotations = (Hashtable)info["Annotations"];
                foreach (DiagramObject o in annotations.Keys) {
                    Diagram.ContainingDocument.AddAnnotation(o, (Annotation)annotations[o]);
                }
            }
            Hashtable ht = new Hashtable();
            // Only objects that currently have an annotation are recorded, keyed by the object
            // itself.
            foreach(DiagramObject o in Objects) {
                if(o.Annotation != null) {
                    ht[o] = o.Annotation;
                }
            }
            info = new Hashtable();
            info["Annotations"] = ht;
            _RollbackInfo = info;
        }

        private void RollBackAdd() {
            // Ungroups before removing the objects, which is the reverse of the order in
            // CommitAdd.
            foreach (DiagramObjectCollection doc in _Groups) {
                Diagram.UnGroup(doc);
            }
            Diagram.DiagramObjects.RemoveRange(Objects);
            MovementOffset = new SizeF(0, 0);
        }

        /// <summary>
        /// Records each object's annotation and both group maps before removal, so RollBackDelete
        /// can restore membership and annotations.
        /// </summary>
        private void CommitDelete() {
            Hashtable annotations = new Hashtable();
            foreach(DiagramObject o in Objects) {
                if(o.Annotation != null) {
                    annotations[o] = o.Annotation;
                }
            }
            Hashtable info = new Hashtable();
            info["Annotations"] = annotations;
            info["ObjectsToGroupId"] = CopyObjectsToGroupId();
            info["GroupIdToObjects"] = CopyGroupIdToObjects();
            _RollbackInfo = info;
            Diagram.DiagramObjects.RemoveRange(Objects);
        }

        private void RollBackDelete() {
            ReferenceDiagramObject rdo;
            Reference r;
            // Same reference check as CommitAdd. If a reference is missing, nothing is restored.
            foreach(DiagramObject o in Objects) {
                if(o is ReferenceDiagramObject) {
                    rdo = (ReferenceDiagramObject)o;
                    r = (Reference)(rdo.ContainedReference);
                    if(!((DesignDocument)Diagram.ContainingDocument).ReferenceLibrary.HasReference(r)) {
                        MessageBox.Show("The reference no longer exists.\r\nThis action cannot be completed.");
                        return;
                    }
                }
            }

            Hashtable info = (Hashtable)_RollbackInfo;
            // The objects are re-added, then the group maps are restored by assignment, then the
            // annotations are attached again.
            Diagram.DiagramObjects.AddRange(Objects);
            Diagram.ObjectsToGroupId = (Hashtable)info["ObjectsToGroupId"];
            Diagram.GroupIdToObjects = (Hashtable)info["GroupIdToObjects"];
            Hashtable annotations = (Hashtable)info["Annotations"];
            foreach(DiagramObject o in annotations.Keys) {
                Diagram.ContainingDocument.AddAnnotation(o, (Annotation)annotations[o]);
            }
        }

        /// <summary>
        /// On replay, each ResizeBox's MovementOffset is first reloaded from the stored table. For
        /// example, a box committed with (4,2) was resized back with (-4,-2) on RollBack, and is
        /// set to (4,2) again here.
        /// </summary>
        private void CommitResize() {
            if(_WasRolledBack) {
                Hashtable info = (Hashtable)_RollbackInfo;
                foreach (DiagramObject o in _Objects) {
                    Hashtable objectInfo = (Hashtable)info[o];
                    foreach (ResizeBox rb in o.ResizeBoxes) {
                        rb.MovementOffset = (DualSize)objectInfo[rb];
                    }
                }
            }

            Hashtable ht = new Hashtable();
            foreach (DiagramObject o in _Objects) {
                Hashtable h = new Hashtable();
                ht[o] = h;
                // The offsets are recorded per object and per box before Resize runs, and keyed so
                // RollBackResize can find them.
                foreach (ResizeBox rb in o.ResizeBoxes) {
                    h[rb] = rb.MovementOffset;
                }
                o.Resize();
            }
            _RollbackInfo = ht;
        }

        /// <summary>
        /// Resizes each object again, using the negation of every recorded box offset.
        /// </summary>
        private void RollBackResize() {
            Hashtable info = (Hashtable)_RollbackInfo;
            foreach(DiagramObject o in _Objects) {
                Hashtable objectInfo = (Hashtable)info[o];
                foreach(ResizeBox rb in objectInfo.Keys) {
                    DualSize d = (DualSize)objectInfo[rb];
                    d.Width = -d.Width;
                    d.Height = -d.Height;
                    rb.MovementOffset = d;
                }
                o.Resize();
            }
        }

        /// <summary>
        /// Stores the same MovementOffset for every object, then moves it. Replay needs no special
        /// branch, because MovementOffset is reused.
        /// </summary>
        private void CommitMove() {
            Hashtable info = new Hashtable();
            foreach (DiagramObject o in _Objects) {
                info[o] = MovementOffset;
                o.Move((DualSize)MovementOffset);
            }
            _RollbackInfo = info;
        }

        private void RollBackMove() {
            Hashtable info = (Hashtable)_RollbackInfo;
            // Iterates the recorded objects, not _Objects. SizeF is a value type, so negating the
            // local copy leaves the stored offset unchanged. For example, (10,-3) becomes a move
            // of (-10,3).
            foreach (DiagramObject o in info.Keys) {
                SizeF offset = (SizeF)info[o];
                offset.Width = -offset.Width;
                offset.Height = -offset.Height;
                o.Move((DualSize)offset);
            }
        }
    }
}
