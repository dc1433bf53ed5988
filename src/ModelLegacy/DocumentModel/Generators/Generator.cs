/*
 * An empty public class whose only member is a parameterless constructor.
 */
using System.Security.Cryptography;
using System.Resources;
using ModelLegacy.DocumentModel.Generators;

namespace ModelLegacy.DocumentModel.Generators {
	public class Generator {
		public Generator() {}
	}
}
