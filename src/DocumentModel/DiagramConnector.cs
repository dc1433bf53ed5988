/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel
{
	internal class DiagramConnector
	{
		public DiagramConnector()
		{
		}
	}
}
