/*
 * Declares Algorithms, an internal class whose only member is an empty constructor.
 */
namespace ModelLegacy.Collections
{
	using System.Runtime;
	using ModelLegacy;

	internal class Algorithms
	{
		public Algorithms()
		{
		}
	}
}
