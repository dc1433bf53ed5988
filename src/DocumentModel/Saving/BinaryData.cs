/*
 * Wraps a Stream for saving, storing and returning the same reference without reading, copying or
 * disposing it.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Saving {
	using System.IO;

	internal class BinaryData : Saveable {
		private Stream _Data;

		public BinaryData(Stream data, DocumentPersistenceContext ctx) : base(ctx) {
			_Data = data;
		}

		public Stream Data {
			get { return _Data; }
			set { _Data = value; }
		}
	}
}
