/*
 * Contract for clipboard and selection commands: cut and copy share one Allow flag, while paste,
 * delete and select all each have their own; every flag has a matching changed event, and the
 * methods Cut, Copy, Paste, SelectAll and Delete carry out the commands.
 */
using System;

namespace Quaratia.Legacy.Version3_1.Editors
{
    internal interface ISupportsEdit
    {
        event EventHandler AllowCutCopyChanged;
        event EventHandler AllowPasteChanged;
        event EventHandler AllowDeleteChanged;
        event EventHandler AllowSelectAllChanged;
    
        bool AllowCutCopy { get; }

        bool AllowPaste { get;}

        bool AllowDelete { get;}

        bool AllowSelectAll { get;}

        void Cut();

        void Copy();

        void Paste();

        void SelectAll();

        void Delete();
 }
}
