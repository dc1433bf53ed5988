/*
 * Holds a list of selectable options and a flag for whether several may be chosen at once, and
 * edits, copies, saves and loads them. GetEditor gives a modal dialog a deep copy of the options,
 * so the live list stays untouched while the user works. When the dialog accepts,
 * Editor_AcceptChanges wraps the dialog's list and flag in a ListObjectEdit and passes it to the
 * editor remembered by GetEditor, which commits or rolls it back. CommitObjectData and
 * LoadObjectData store the flag as a scalar and the options as an ordered list of object
 * references.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.Drawing;
using Quaratia.Legacy.Version3_1.DocumentModel.Saving;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;
using Quaratia.Legacy.Version3_1.DocumentModel.Edit;

namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects
{
	/// <summary>
	/// Undoable swap of a list object's whole option list and multiple-selection flag; the old
	/// values are captured at construction, so it must be built before the object is changed.
	/// </summary>
	internal class ListObjectEdit : DocumentEdit
	{
		private ListObject _EditedObject;
		private ArrayList _OldOptions, _NewOptions;
		private bool _OldMultiple, _NewMultiple;
		
		public ListObjectEdit(ListObject lo, ArrayList newOptions, bool newMultiple)
		{
			_EditedObject = lo;
			// Keeps the current list reference; this stays intact because the dialog only ever
			// edits a deep copy.
			_OldOptions = lo.Options;
			_OldMultiple = lo.Multiple;
			_NewOptions = newOptions;
			_NewMultiple = newMultiple;
		}

		public ListObject EditedObject
		{
			get
			{
				return _EditedObject;
			}
		}

		public override void Commit()
		{
			_EditedObject.Options = _NewOptions;
			_EditedObject.Multiple = _NewMultiple;
			base.Commit();
		}
		
		public override void RollBack()
		{
			_EditedObject.Options = _OldOptions;
			_EditedObject.Multiple = _OldMultiple;
			base.RollBack();
		}
	}

	internal abstract class ListObject : PlainTextObject, IEditableObject
	{
		private bool _Multiple = false;
		private ArrayList _Options = new ArrayList();
		private IDiagramEditor _DiagramEditor;

		public ListObject(PersistableDocument doc) : base(doc){}
		public ListObject(PersistableDocument doc, Guid id) : base(doc, id){}
		
		/// <summary>
		/// Copies each option into this object's own document, so the editor dialog can change
		/// options without touching the saved ones; any element that is not a SelectObject throws
		/// on the cast.
		/// </summary>
		private ArrayList DeepCopyOptions()
		{
			ArrayList newOptions = new ArrayList();
			foreach(SelectObject so in _Options)
			{
				newOptions.Add(so.Copy(this.ContainingDocument));
			}

			return newOptions;
		}

		public override object GetEditor(IDiagramEditor diagEd, out EditMode mode) 
		{
			// Remembered for Editor_AcceptChanges, so GetEditor must run before the dialog can
			// accept.
			_DiagramEditor = diagEd;
			ArrayList newoptions = this.DeepCopyOptions();
			EditorDialogs.SelectDropdownEditor editor = new DocumentModel.Objects.EditorDialogs.SelectDropdownEditor(this.ContainingDocument, newoptions, this.Multiple);
			editor.ShowMultiple = this.AllowMultiple;
			editor.AcceptChanges += new EventHandler(Editor_AcceptChanges);
			mode = EditMode.ModalDialog;
			return editor;
		}

		/// <summary>
		/// Relies on sender being the dialog built in GetEditor; its Options and Multiple become
		/// the new values of the edit.
		/// </summary>
		public void Editor_AcceptChanges(object sender, EventArgs e)
		{
			EditorDialogs.SelectDropdownEditor editor = sender as EditorDialogs.SelectDropdownEditor;
			ListObjectEdit loEdit = new ListObjectEdit(this, editor.Options, editor.Multiple);
			_DiagramEditor.ApplyEdit(loEdit);
		}

		public override bool CanEdit
		{
			get
			{
				return true;
			}
		}
		
		public virtual ArrayList Options
		{
			get
			{
				return _Options;
			}
			set
			{
				_Options = value;
			}
		}
	
		public virtual bool Multiple
		{
			get
			{
				return _Multiple;
			}
			set
			{
				_Multiple = value;
			}
		}

		public abstract bool AllowMultiple
		{
			get;
		}

		/// <summary>
		/// Filters Options in order and returns an empty array when nothing is selected.
		/// </summary>
		public SelectObject[] SelectedObjects
		{
			get
			{
				ArrayList selectedObjects = new ArrayList();
				
				foreach(SelectObject so in Options)
				{
					if(so.Selected)
					{
						selectedObjects.Add(so);
					}
				}

				return (SelectObject[])selectedObjects.ToArray(typeof(SelectObject));
			}
		}
	
		public override DiagramObject Copy(PersistableDocument newDoc) 
		{
			ListObject newListObject = (ListObject)base.Copy(newDoc);
			newListObject.Multiple = this.Multiple;
			// Replaced with a fresh list so the copy never shares option objects with the source;
			// each option is copied into newDoc.
			newListObject.Options = new ArrayList();

			SelectObject newselect;
			foreach(SelectObject oldselect in _Options)
			{
				newselect = oldselect.Copy(newDoc);
				newListObject._Options.Add(newselect);
			}

			return newListObject;
		}
        
        public override TextEditCapabilities TextEditCapabilities	 
       {
           get
           {
               return TextEditCapabilities.FontFamily | 
                      TextEditCapabilities.FontSize | 
                      TextEditCapabilities.Bold | 
                      TextEditCapabilities.Italic | 
                      TextEditCapabilities.Underline | 
                      TextEditCapabilities.FontColor | 
                      TextEditCapabilities.StyleName;
           }
        }

		public override void CommitObjectData()
		{
			base.CommitObjectData();
			AssociatedContext.SaveEntry("multiple", new Scalar(this._Multiple.ToString(), AssociatedContext.DocumentContext));
			// The ordered list is registered under "list-options" first and filled afterwards,
			// keeping option order.
			OrderedList ol = new OrderedList(AssociatedContext.DocumentContext);
			AssociatedContext.SaveEntry("list-options", ol);
			foreach(SelectObject so in _Options)
			{
				ol.SaveEntry(new ObjectReference(so, AssociatedContext.DocumentContext));
			}
		}

		public override void LoadObjectData()
		{
			base.LoadObjectData();
			// Only the exact text "False" gives false; any other stored value, including "True"
			// from bool.ToString, gives true.
			this._Multiple = ((Scalar)AssociatedContext.GetEntry("multiple")).Value.Equals("False") ? false:true;
			OrderedList ol = (OrderedList)AssociatedContext.GetEntry("list-options");
			ObjectReference soRef;

			foreach(Saveable s in ol.Entries)
			{
				soRef = (ObjectReference)s;
				// Appends to the existing list, so loading expects an object whose option list is
				// still empty.
				_Options.Add((SelectObject)soRef.ReferredObject);
			}
		}
	}
}
