/*
 * Event arguments that carry a diagram object collection. The collection is taken from ShallowCopy
 * of the one passed in when the arguments are built, and the "as" cast yields null if that result
 * is not a DiagramObjectCollection.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	using System;
	using ICSharpCode.SharpZipLib.Zip;
	using Quaratia.Legacy.Version3_1.DocumentModel;
	using Quaratia.Legacy.Version3_1.DocumentModel.Objects;
	using System.Windows.Forms;
	using Quaratia.Legacy.Version3_1.DocumentModel.Saving;

	internal class OrderChangedEventArgs : EventArgs
	{
		DiagramObjectCollection _Objects;
		public OrderChangedEventArgs(DiagramObjectCollection c)
		{
			_Objects = c.ShallowCopy() as DiagramObjectCollection;
		}

		public DiagramObjectCollection Objects
		{
			get
			{
				return _Objects;
			}
		}
	}
}
