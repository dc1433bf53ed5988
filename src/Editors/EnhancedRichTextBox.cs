/*
 * A rich text box that exposes its built-in undo, redo, cut, copy, paste, delete and select-all
 * through the application's edit interfaces, and reports every action as always allowed. Pasting
 * through the interface inserts only plain text with tabs expanded, then puts back what the
 * clipboard held before.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Text;


using Quaratia.Legacy.Version3_1.DocumentModel;

namespace Quaratia.Legacy.Version3_1.Editors
{
    /// <summary>
    /// Summary description for EnhancedRichTextBox.
    /// </summary>
    internal class EnhancedRichTextBox : System.Windows.Forms.RichTextBox, IHandlesOwnUndo, ISupportsEdit
    {
        #region IHandlesOwnUndo Members

        /// <summary>
        /// Explicit interface members forward to the RichTextBox methods of the same name.
        /// </summary>
        void IHandlesOwnUndo.Undo()
        {
            Undo();
        }

        void IHandlesOwnUndo.Redo()
        {
            Redo();
        }


        #endregion

        #region ISupportsEdit Members

        void ISupportsEdit.Cut()
        {
            Cut();
        }

        void ISupportsEdit.Copy()
        {
            Copy();
        }

        void ISupportsEdit.SelectAll()
        {
            SelectAll();
        }


        #region Implementation of IHandlesOwnUndo
        public event EventHandler AllowCutCopyChanged;
        public event EventHandler AllowPasteChanged;
        public event EventHandler AllowDeleteChanged;
        public event EventHandler AllowSelectAllChanged;

        protected virtual void OnAllowCutCopyChanged(EventArgs e)
        {
            if (AllowCutCopyChanged != null) AllowCutCopyChanged(this, e);
        }
        protected virtual void OnAllowPasteChanged(EventArgs e)
        {
            if (AllowPasteChanged != null) AllowPasteChanged(this, e);
        }
        protected virtual void OnAllowDeleteChanged(EventArgs e)
        {
            if (AllowDeleteChanged != null) AllowDeleteChanged(this, e);
        }
        protected virtual void OnAllowSelectAllChanged(EventArgs e)
        {
            if (AllowSelectAllChanged != null) AllowSelectAllChanged(this, e);
        }
        #endregion

        #region Implementation of IHandlesOwnUndo

        public bool AllowUndo
        {
            get { return true; }
        }

        public bool AllowRedo
        {
            get { return true; }
        }

        public bool AllowCutCopy
        {
            get { return true; }
        }

        public bool AllowDelete
        {
            get { return true; }
        }

        public bool AllowPaste
        {
            get { return true; }
        }

        public bool AllowSelectAll
        {
            get { return true; }
        }
        #endregion

        public void Delete()
        {
            // Replacing the selection with an empty string removes the selected text; with no
            // selection nothing changes.
            SelectedText = "";
        }

        void ISupportsEdit.Paste()
        {
            IDataObject iData = Clipboard.GetDataObject();
            // Only the string form of the clipboard data is read, so formatting and other formats
            // are left out.
            string text = iData == null ? null : (string)iData.GetData(typeof(string));
            if (text != null)
            {
                // Each tab becomes five spaces, and the converted text replaces the clipboard
                // contents for the paste below.
                text = text.Replace("\t", "     ");
                Clipboard.SetDataObject(text);
            }
            else
            {
                // Without text the clipboard is emptied, so the paste below inserts nothing.
                Clipboard.SetDataObject(new DataObject());
            }
            Paste(DataFormats.GetFormat(DataFormats.Text));
            // The original clipboard data object is put back afterwards, so other programs still
            // see what was copied; nothing is restored when the clipboard was empty.
            if (iData != null)
                Clipboard.SetDataObject(iData);
        }

        #endregion
    }
}
