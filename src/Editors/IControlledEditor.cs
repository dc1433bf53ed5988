/*
 * Contract for an editor that exposes its text-editing capabilities, raises CapabilitiesChanged
 * for them, and holds a settable TextEditController.
 */
using System;

namespace Quaratia.Legacy.Version3_1.Editors
{
    internal interface IControlledEditor
    {
        event EventHandler CapabilitiesChanged;

        TextEditCapabilities Capabilities { get;}
        TextEditController Controller { get; set; }

    }
}
