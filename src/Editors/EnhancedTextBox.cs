/*
 * A WinForms TextBox fitted to the editor's edit-command and undo interfaces. It reports which
 * commands are available and forwards cut, copy, paste, select all and undo to the TextBox's own
 * methods. It also adds a fill color and a StringAlignment view of its text alignment. Each
 * TextAlign change is raised again as HorizontalAlignmentChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quaratia.Legacy.Version3_1.Drawing;

namespace Quaratia.Legacy.Version3_1.Editors
{
	internal class EnhancedTextBox : TextBox, IHandlesOwnUndo, ISupportsEdit
	{
		// Events
		#region Events
		public new event EventHandler HorizontalAlignmentChanged;
		public void OnHorizontalAlignmentChanged(EventArgs e)
		{
			if(HorizontalAlignmentChanged != null)
			{
				HorizontalAlignmentChanged(this, e);
			}
		}
		protected override void OnTextAlignChanged(EventArgs e)
		{
			// HorizontalAlignmentChanged listeners are told before TextAlignChanged subscribers.
			OnHorizontalAlignmentChanged(e);
			base.OnTextAlignChanged (e);
		}

		public event EventHandler AllowCutCopyChanged, AllowPasteChanged, AllowDeleteChanged, AllowSelectAllChanged;
		#endregion Events

		// Event invokers
		#region Event Invokers
		protected virtual void OnAllowCutCopyChanged (EventArgs e) {if(AllowCutCopyChanged != null) AllowCutCopyChanged(this, e);}
		protected virtual void OnAllowPasteChanged (EventArgs e) {if(AllowPasteChanged != null) AllowPasteChanged(this, e);}
		protected virtual void OnAllowDeleteChanged (EventArgs e) {if(AllowDeleteChanged != null) AllowDeleteChanged(this, e);}
		protected virtual void OnAllowSelectAllChanged (EventArgs e) {if(AllowSelectAllChanged != null) AllowSelectAllChanged(this, e);}
		#endregion Event Invokers

		// ISupportsEdit Members
		#region ISupportsEdit implementations
		// Properties
		#region Properties
		public bool AllowUndo {get{return true;}}
		/// <summary>
		/// Redo is reported as unavailable, and calling Redo throws NotImplementedException.
		/// </summary>
		public bool AllowRedo {get{return false;}}
		public bool AllowCutCopy {get{return true;}}
		public bool AllowDelete {get{return true;}}
		public bool AllowPaste {get{return true;}}
		public bool AllowSelectAll {get{return true;}}
		#endregion Properties

		// Methods
		#region Methods
		public void Delete()
		{
			// Deletes by replacing the selection with an empty string, which changes nothing when
			// no text is selected.
			SelectedText = "";
		}
		public void BeforePaste() 
		{
		}
		public void Redo()
		{
			throw new NotImplementedException("This method is not implemented");
		}
		#endregion Methods
		#endregion ISupportsEdit implementations

		// FillColor Members
		#region FillColor Impementations
		// Members
		public Color FillColor 
		{
			get{return _FillColor;}
			set
			{
				_FillColor = value;
				// FillColor keeps the value exactly as given, including Transparent, while the
				// shown BackColor uses white in place of Transparent.
				if(value != Color.Transparent)
					BackColor = value;
				else
					BackColor = Color.White;
			}
		}
		#endregion FillColor Impementations
		public StringAlignment HorizontalAlignment
		{
			get
			{
				// Both directions of the mapping between TextAlign and StringAlignment go through
				// AlignmentFunctions.
				return AlignmentFunctions.GetStringAlignment(TextAlign);
			}
			set
			{
				TextAlign = AlignmentFunctions.GetHorizontalAlignment(value);
			}
		}

		#region IHandlesOwnUndo implementations
		/// <summary>
		/// These explicit interface members call the inherited TextBox methods, so the control's
		/// built-in undo and clipboard handling does the work.
		/// </summary>
		void IHandlesOwnUndo.Undo()
		{
			Undo();
		}

		void ISupportsEdit.Cut()
		{
			base.Cut();
		}
		void ISupportsEdit.Copy()
		{
			base.Copy();
		}
		void ISupportsEdit.Paste()
		{
			base.Paste();
		}
		void ISupportsEdit.SelectAll()
		{
			base.SelectAll();
		}
		#endregion IHandlesOwnUndo implementations

		public EnhancedTextBox()
		{
		}
		// Private members
		#region Private members
		private Color _FillColor;
		#endregion Private members
	}
}
