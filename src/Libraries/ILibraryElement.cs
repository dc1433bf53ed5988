/*
 * Contract for an item held in a library: it has a settable name and icon, each with its own
 * change event, a settable parent library, and read-only drop data.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Quaratia.Legacy.Version3_1.Libraries
{
    internal interface ILibraryElement
    {
        event EventHandler Renamed;
        event EventHandler LibraryIconChanged;

        String Name { get; set; }

        Image LibraryIcon { get; set; }

        Library ParentLibrary { get; set; }

        /// <summary>
        /// Read-only data supplied as a Windows Forms IDataObject.
        /// </summary>
        IDataObject DropData { get; }     
    }
}
