/*
 * Declares a holder of diagram objects that can apply its current transform to a Graphics and
 * reports whether rendering is delayed.
 */
using System.Drawing;
using Quaratia.Legacy.Version3_1;
using Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor;

namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal interface IDiagramObjectContainer
	{
		DiagramObjectCollection DiagramObjects{get;}
		void ApplyCurrentTransform(Graphics gfx);
		bool DelayRender{get;}
	}
}
